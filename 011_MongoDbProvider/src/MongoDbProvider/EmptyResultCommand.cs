/*
 * Returns an empty result without executing anything. Statement setup is skipped, and a result
 * with no columns and no row values is built against the parsed statement.
 */
using EvdeFen.Sql;

namespace MongoDbProvider
{
    internal sealed class EmptyResultCommand : QueryExecutor2
    {
        protected internal override void InitializeStatement()
        {
            // nothing
        }

        protected internal override IResultSet OpenResultSet()
        {
            var result = new ResultSetBuilder(this.Context, null).a(new ColumnInfo[0], new RowValues()).T(new FormulaBuilder(), (MetadataResolverBase)null, Parser.GetStatement(), true).k();
            return result;
        }
    }
}
