/*
 * Returns the one-based position of a search key within a string, for LOCATE, handing the search
 * to a shared StringIndexer; null in either of the first two arguments gives null.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class Locate : ScalarFunctionBase
    {
        /// <summary>
        /// One instance is shared by all calls.
        /// </summary>
        private static StringIndexer Indexer = new StringIndexer();
        public Locate() : base("LOCATE", 11, 2, 3)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args)
        {
            ValidateArgumentCount(args);

            if (IsNullValue(args[0]) || IsNullValue(args[1]))
            {
                return null;
            }

            var searchKey = ScalarFunctionBase.Converter.GetValueAsString(args[0], null);
            var searchString = ScalarFunctionBase.Converter.GetValueAsString(args[1], null);

            string value;

            if (args.Length == 2)
            {
                value =
                    Indexer.Find(searchString, new string[] {searchKey});
            }
            else
            {
                // The optional one-based start is made zero-based and passed to Find as text, so a
                // start of 3 is sent as "2".
                var startIndex = ScalarFunctionBase.Converter.GetValueAsInt(args[2], 0) - 1;
                value = Indexer.Find(searchString,
                    new string[] {searchKey, startIndex + ""});
            }

            // Find's text result is read as an int with -1 as the fallback and then raised by one,
            // so -1 or an unreadable value gives 0.
            return ScalarFunctionBase.Converter.GetValueAsInt(value, -1) + 1;
        }
    }
}
