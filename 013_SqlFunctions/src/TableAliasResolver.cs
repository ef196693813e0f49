/*
 * Runs one pass over each query statement and skips the others. Both sides of a union are
 * processed first, and nested tables go through a NestedTableVisitor with the shared errors list
 * and metadata. The statement is then passed to ColumnRewriter.A.
 */
namespace SqlFunctions
{
    internal sealed class TableAliasResolver : StatementProcessor {

        public TableAliasResolver(StatementProcessor parent, System.Collections.Generic.IList<System.Exception> errors) : base(parent, errors) {
        }

        public override void ProcessStatement(EvdeFen.Sql.SqlStatement statement, EvdeFen.Sql.IDataMetadata metadata) {
            if (!(statement is EvdeFen.Sql.SqlQueryStatement)) {
                return;
            }

            if (statement is EvdeFen.Sql.SqlSelectUnionStatement) {
                ProcessStatement(((EvdeFen.Sql.SqlSelectUnionStatement) statement).GetLeft(), metadata);
                ProcessStatement(((EvdeFen.Sql.SqlSelectUnionStatement) statement).GetRight(), metadata);
            }

            NestedTableVisitor visitor = new NestedTableVisitor(this, errors, metadata);
            statement.Accept(visitor);

            EvdeFen.Sql.NormalizationOptionBuilder normalizationOptionBuilder = new EvdeFen.Sql.NormalizationOptionBuilder();
            // The built options set only ResolveTableAlias, and the call below receives null in
            // place of the metadata.
            normalizationOptionBuilder.Config(EvdeFen.Sql.NormalizationOptions.ResolveTableAlias, true);
            ColumnRewriter.A(normalizationOptionBuilder.Build(), statement, (EvdeFen.Sql.IDataMetadata) null);
        }
    }
}
