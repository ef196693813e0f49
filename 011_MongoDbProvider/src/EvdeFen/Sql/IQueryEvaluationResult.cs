namespace EvdeFen.Sql
{
    /// <summary>
    /// The CanExecute method of the IQueryEvaluation interface return the objects that implement this interface.
    /// To get the full support detail, call GetUnsupportedOperations() or GetUnsupportedElements().
    /// </summary>
    public interface IQueryEvaluationResult
    {
        ResultInfo GetResultInfo();

        /// <summary>
        /// This is the query the source can actually run, which may differ from the one passed in.
        /// </summary>
        SQLQuery GetExecutableQuery();

        global::MongoDbProvider.ItemList<object> GetUnsupportedElements();

        /// <summary>
        /// Unsupported items are grouped by OperationRank, such as Where, Join or OrderBy.
        /// </summary>
        global::MongoDbProvider.TypedHashtable<OperationRank, global::MongoDbProvider.ItemList<object>> GetUnsupportedOperations();

        global::MongoDbProvider.TypedHashtable<object, object> GetExecutionTips();

    }
}
