/*
 * Exposes three log channels, info, error and warning, to scripts as the _log item. Writing to a
 * channel stores the text as its last message and sends it to the context's ErrorLogger. Reading a
 * channel returns that stored text. CreateView returns this same instance, so every view shares
 * the stored messages.
 */
using System;
using SqlFunctions;

namespace SqlFunctions
{
    // CLASS: LogProvider            Created On: 9.03.03
    //
    //  HACKS: A special SpecialItem implemenation to retrive data from the 'log'
    //         object, accessible from the MIRORELScript
    internal sealed class LogProvider:SqlFunctions.SpecialItem
    {
        //  Constants
        public static string ProviderName    = "_log";

        //  member variables
        internal    SqlFunctions.ErrorLogger     logger    = null;
        internal    SqlFunctions.RequestContext     context    = null;
        internal    string          infoMessage    = "";
        internal    string          errorMessage    = "";
        internal    string          warningMessage    = "";

        //  constructor
        public LogProvider(    SqlFunctions.RequestContext requestContext):base()
        {
            ItemKind       = ProviderName;
            this.context  = requestContext;
        }

        public  override SqlFunctions.MirorelItem    CreateView(    string  name,
        bool    flag)
        {
            return this;
        }

        public  override    string  ResolveAttr(    string  name,
        bool    flag)
        {
            // An unknown name gives null; a channel that was never written gives the empty string
            // it started with.
            string result    =null;

            if(name.ToLower().Equals("info"))
            {
                result        = infoMessage;
            }
            else if(name.ToLower().Equals("error"))
            {
                result        = errorMessage;
            }
            else if(name.ToLower().Equals("warning"))
            {
                result        = warningMessage;
            }
            return result;
        }

        public  override    void    SetAttr(    string      name,
        string      value)
        {
            // The logger is taken from the context on the first write and kept. While it stays
            // null, writes are dropped and the stored messages do not change.
            if(logger==null)
                logger    = this.context.S;

            if(logger!=null)
            {
                // Channel names are matched case-insensitively; any other name is ignored without
                // error.
                if(name.ToLower().Equals("info"))
                {
                    infoMessage    = value;
                    logger.Write(this.context.bol.u,"info",value);
                }
                else if(name.ToLower().Equals("error"))
                {
                    errorMessage    = value;
                    logger.Write(this.context.bol.u,"error",value);
                }
                else if(name.ToLower().Equals("warning"))
                {
                    warningMessage    = value;
                    logger.Write(this.context.bol.u,"warning",value);
                }
            }
        }

        public  override SqlFunctions.ObjectList ResolveAllValues(    string  pattern,
        bool    flag)
        {
            SqlFunctions.ObjectList names     = new SqlFunctions.ObjectList();

            // The list is fixed and ignores pattern and flag; it is already in alphabetical order.
            names.Add("error");
            names.Add("info");
            names.Add("warning");

            return names;
        }
    }
}
