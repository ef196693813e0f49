/*
 * Base for every normalization step. It holds the NormalizationOptions value a rule implements and
 * the metadata it works against. Process is the single entry point, and it runs the subclass's
 * Apply only after its IsApplicable accepts the statement.
 */
namespace SqlFunctions
{
    internal abstract class NormalizationRule {
        /// <summary>
        /// Set once in the constructor; StatementNormalizer's trace prints it through GetOption.
        /// </summary>
        protected internal readonly EvdeFen.Sql.NormalizationOptions Option;

        protected internal readonly EvdeFen.Sql.IDataMetadata Metadata;

        protected internal abstract void Apply(EvdeFen.Sql.SqlStatement statement);

        protected internal abstract bool IsApplicable(EvdeFen.Sql.SqlStatement statement);

        protected internal NormalizationRule(EvdeFen.Sql.NormalizationOptions option,EvdeFen.Sql.IDataMetadata metadata) {
            Option=option;
            this.Metadata=metadata;
        }

        public void Process(EvdeFen.Sql.SqlStatement statement) {
            if(this.IsApplicable(statement)) {
                this.Apply(statement);
            }
        }

        /// <summary>
        /// Example: an update statement returns false at once. A query with an empty column list,
        /// or with GetTable() null, also returns false. Most rules use this check as their whole
        /// gate.
        /// </summary>
        protected internal static bool HasColumnsAndTable(EvdeFen.Sql.SqlStatement statement) {
            if(!(statement is EvdeFen.Sql.SqlQueryStatement)) {
                return false;
            }
            bool hasColumns=statement.GetColumns().Size()!=0;
            bool hasTable=statement.GetTable()!=null;
            return hasColumns&&hasTable;
        }

        public EvdeFen.Sql.NormalizationOptions GetOption() {
            return Option;
        }
    }
}
