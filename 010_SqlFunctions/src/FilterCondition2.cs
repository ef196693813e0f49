/*
 * An exception type that also carries a column, a value, a comparison, a text and two integer
 * positions, each reached through plain getters and setters. CopyFrom moves these details from one
 * instance to another and leaves the code and message given to the constructor untouched.
 */
namespace SqlFunctions
{
    internal class FilterCondition2 : LogException
    {
        private string column = "";
        private string value = "";
        /// <summary>
        /// If nothing is set, comparison is EQUALS and both position and offset are -1.
        /// </summary>
        private string comparison = "EQUALS";
        private string text = "";
        private int position = -1;
        private int offset = -1;

        public FilterCondition2( string message ) : base( "", message )
        {
        }

        public FilterCondition2( string code, string message ) : base( code, message )
        {
        }

        public void SetPosition( int newPosition )
        {
            position = newPosition;
        }

        public int GetPosition()
        {
            int result;

            result = position;

            return result;
        }

        public void SetOffset( int newOffset )
        {
            offset = newOffset;
        }

        /// <summary>
        /// Returns offset. Because it is declared with new, it is reached only through a
        /// FilterCondition2 reference, never through a LogException one.
        /// </summary>
        public new int GetFullMessage()
        {
            int result;

            result = offset;

            return result;
        }

        public void SetColumn( string newColumn )
        {
            column = newColumn;
        }

        public string GetColumn()
        {
            string result;

            result = column;

            return result;
        }

        public void SetValue( string newValue )
        {
            value = newValue;
        }

        public string GetValue()
        {
            string result;

            result = value;

            return result;
        }

        public void SetComparison( string newComparison )
        {
            comparison = newComparison;
        }

        public string GetComparison()
        {
            string result;

            result = comparison;

            return result;
        }

        public string GetText()
        {
            string result;

            result = text;

            return result;
        }

        /// <summary>
        /// text has no setter, so it is assigned directly; a null other throws before anything is
        /// copied.
        /// </summary>
        public void CopyFrom( FilterCondition2 other )
        {
            this.SetPosition( other.GetPosition() );
            this.SetOffset( other.GetFullMessage() );
            this.SetColumn( other.GetColumn() );
            this.SetValue( other.GetValue() );
            this.SetComparison( other.GetComparison() );
            this.text = other.GetText();
        }
    }
}
