/*
 * Base for every normalization stage. A stage holds its option and the metadata, and Apply runs
 * Transform only when ShouldApply accepts the statement.
 */
namespace MongoDbProvider {
    using EvdeFen.Sql;

    internal abstract class NormalizerBase
    {
        /// <summary>
        /// Option identifies the stage. ImplicitJoinNormalizer reads it to choose a join type.
        /// </summary>
        protected internal readonly NormalizationOptions Option;
        protected internal readonly IDataMetadata Metadata;

        protected internal abstract void Transform(SqlStatement statement);
        protected internal abstract bool ShouldApply(SqlStatement statement);

        protected internal NormalizerBase(NormalizationOptions normalizationOptions, IDataMetadata metadata)
        {
            Option = normalizationOptions;
            Metadata = metadata;
        }

        /// <summary>
        /// This is the entry point used by Normalizer. A false gate leaves the statement untouched.
        /// </summary>
        public void Apply(SqlStatement statement)
        {
            bool isTarget = ShouldApply(statement);
            if (!isTarget)
            {
                return;
            }
            Transform(statement);
        }

        /// <summary>
        /// Returns true only for a SqlQueryStatement that has at least one column and a non-null
        /// main table. Any other statement type, an empty column list or a missing table gives
        /// false.
        /// </summary>
        protected internal static bool IsWellFormedQuery(SqlStatement statement)
        {
            bool isTarget;
            switch (statement is SqlQueryStatement)
            {
                case true:
                    isTarget = true;
                    if (((SqlQueryStatement)statement).GetColumns().Size() == 0)
                    {
                        isTarget = false;
                    }
                    SqlTable table = ((SqlQueryStatement)statement).GetTable();
                    if (table == null)
                    {
                        isTarget = false;
                    }
                    return isTarget;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Normalizer uses this for the labels in its debug output.
        /// </summary>
        public NormalizationOptions GetOption()
        {
            NormalizationOptions normalizationOptions = Option;
            return normalizationOptions;
        }
    }
}
