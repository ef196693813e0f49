/*
 * Runs the statement unchanged. Statement setup is skipped, execution goes straight to
 * ExecuteUnderlying, and the result is returned without being wrapped.
 */
using EvdeFen.Sql;

namespace MongoDbProvider
{
    internal sealed class PassThroughCommand : SelectCommand3
    {
        protected internal override void InitializeStatement()
        {
            // nothing
        }

        protected internal override IResultSet OpenResultSet()
        {
            var data = ExecuteUnderlying();

            return data;
        }

        protected internal override IResultSet WrapResultSet(IResultSet resultSet)
        {
            var result = resultSet;

            return result;
        }
    }
}
