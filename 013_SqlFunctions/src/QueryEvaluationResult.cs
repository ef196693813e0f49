/*
 * Holds the verdict of a query capability check and can only make it worse. It starts from a given
 * ResultInfo, and UpdateResultInfo lets the verdict fall from Complete to Partial to None but
 * never rise again. The setters and getters carry the unsupported elements and operations that the
 * evaluator attaches alongside the verdict.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
internal sealed class QueryEvaluationResult : IQueryEvaluationResult
{
  private ResultInfo resultInfo;
  private ItemList<object> unsupportedElements;
  private TypedHashtable<OperationRank, ItemList<object>> unsupportedOperations;
  public QueryEvaluationResult(ResultInfo info)
  {
    resultInfo = info;
  }

  /// <summary>
  /// A Partial update is ignored while the current verdict is None. A Complete update is ignored
  /// while it is None or Partial. Any other value, such as None, is always stored. For example, the
  /// sequence Complete, Partial, Complete ends as Partial.
  /// </summary>
  public void UpdateResultInfo(ResultInfo info)
  {
    if (info == ResultInfo.Partial)
    {
      if (resultInfo == ResultInfo.None)
      {
        return;
      }
    }
    else if (info == ResultInfo.Complete)
    {
      if (resultInfo == ResultInfo.None || resultInfo == ResultInfo.Partial)
      {
        return;
      }
    }

    resultInfo = info;
  }

  public void SetUnsupportedElements(ItemList<object> elements)
  {
    unsupportedElements = elements;
  }

  public void SetUnsupportedOperations(TypedHashtable<OperationRank, ItemList<object>> operations)
  {
    unsupportedOperations = operations;
  }

  public ResultInfo GetResultInfo()
  {
    ResultInfo info = resultInfo;
    return info;
  }

  public SQLQuery GetExecutableQuery()
  {
    SQLQuery query = null;
    return query;
  }

  public ItemList<object> GetUnsupportedElements()
  {
    ItemList<object> elements = unsupportedElements;
    return elements;
  }

  public TypedHashtable<OperationRank, ItemList<object>> GetUnsupportedOperations()
  {
    TypedHashtable<OperationRank, ItemList<object>> operations = unsupportedOperations;
    return operations;
  }
}
}
