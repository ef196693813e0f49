namespace SqlFunctions{
    /// <summary>
    /// store each element of the event queue
    /// </summary>
    internal sealed class QueuedEvent{

        /// <summary>
        /// Entry holding the data to be asynchronously executed.
        /// </summary>
        public AttributeItem Data;

        /// <summary>
        /// Entry holding the names list for the data to be asynchronously executed.
        /// </summary>
        public AttributeItem Options;

        /// <summary>
        /// Entry holding the type list for the data to be asynchronously executed.
        /// </summary>
        public AttributeItem Extra;

        /// <summary>
        /// Entry holding the options for the script to be asynchronously executed.
        /// </summary>
        public IRowHandler Origin;

        /// <summary>
        /// Entry holding the name of the script to be asynchronously executed.
        /// </summary>
        public string EventName="";


        /// <summary>
        /// Entry holding the type resolver passed with the event.
        /// </summary>
        public ITypeResolver Handler=null;


        /// <summary>
        /// An event holds all relevant information for a later asynchronous execution.
        /// </summary>
        public QueuedEvent(string event_name,AttributeItem event_vars,IRowHandler event_opstrings, AttributeItem event_varsnames, AttributeItem event_typelist){

            // the item containing the data
            this.Data=event_vars;

            // the name of the script as string
            this.EventName=event_name;

            // the eventual options
            this.Origin=event_opstrings;

            // the eventual names
            this.Options=event_varsnames;

            // the eventual types
            this.Extra=event_typelist;
        }

        /// <summary>
        /// An event holds all relevant information for a later asynchronous execution.
        /// 
        /// @param event_name the name of the script
        /// @param event_vars the item containing the data
        /// @param event_opstrings the eventual options
        /// @param event_varsnames the eventual item containing all the names used in the object
        /// @param event_typelist the eventual item containing the types used in the object
        /// @param event_o the type resolver
        /// </summary>
        public QueuedEvent(string event_name,AttributeItem event_vars,IRowHandler event_opstrings, AttributeItem event_varsnames, AttributeItem event_typelist, ITypeResolver event_o){

            // the item containing the data
            this.Data=event_vars;

            // the name of the script as string
            this.EventName=event_name;

            // the eventual options
            this.Origin=event_opstrings;

            // the eventual names
            this.Options=event_varsnames;

            // the eventual types
            this.Extra=event_typelist;

            // Only this constructor sets Handler; the five-argument one leaves it null.
            this.Handler=event_o;
        }

    }
}
