/*
 * Packs a list of exceptions into one DetailedException: the caller's message becomes the main
 * text, and the messages of the listed exceptions, one per line, become the details.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal sealed class AggregateSqlException : DetailedException
    {
        /// <summary>
        /// Messages come from Utilities.GetExceptionMessage in list order, and Utilities.NewLine is
        /// passed to the builder before a message only when builder.B() is positive.
        /// </summary>
        private static  string BuildDetails(System.Collections.Generic.IList<System.Exception> exceptions)
        {
            TextBuilder builder = new TextBuilder();
            System.Exception exception;
            string result;
            System.Collections.Generic.IEnumerator<System.Exception> enumerator = exceptions.GetEnumerator();
            try 
            {
                for (; enumerator.MoveNext(); )
                {
                    exception = enumerator.Current;
                    if (builder.B() > 0)
                    {
                        builder.uS(Utilities.NewLine);
                    }
                    builder.uS(Utilities.GetExceptionMessage(exception));
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    enumerator.Dispose();
                }
            }
            result = builder.ToString();
            return result;
        }

        public AggregateSqlException(string message, System.Collections.Generic.IList<System.Exception> exceptions) : base(message, BuildDetails(exceptions))
        {
        }

    }

}
