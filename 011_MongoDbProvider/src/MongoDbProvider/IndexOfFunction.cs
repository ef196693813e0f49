/*
 * Evaluates INDEXOF. Unless T is true for either of the first two arguments, they become strings
 * and go to the shared finder's hI, along with a third string when more arguments are present.
 * GetValueAsInt then converts hI's string answer, with -1 as its second argument.
 */
using EvdeFen.Sql;
namespace MongoDbProvider
{
    internal class IndexOfFunction : SqlFunctionBase
    {
        private static IndexFinder finder = new IndexFinder();

        public IndexOfFunction() : base("INDEXOF", 11, 2, 3) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] passedArgs)
        {
            u(passedArgs);
            if (T(passedArgs[0]) || T(passedArgs[1]))
            {
                return null;
            }

            string pos;
            // Any count other than two reads passedArgs[2], and that third argument is not passed
            // to T before conversion.
            if (passedArgs.Length == 2)
            {
                pos = finder.hI(
                    SqlFunctionBase.r.GetValueAsString(passedArgs[0], null),
                    SqlFunctionBase.r.GetValueAsString(passedArgs[1], null)
                );
            }
            else
            {
                pos = finder.hI(
                    SqlFunctionBase.r.GetValueAsString(passedArgs[0], null),
                    SqlFunctionBase.r.GetValueAsString(passedArgs[1], null),
                    SqlFunctionBase.r.GetValueAsString(passedArgs[2], null)
                );
            }

            return SqlFunctionBase.r.GetValueAsInt(pos, -1);
        }
    }
}
