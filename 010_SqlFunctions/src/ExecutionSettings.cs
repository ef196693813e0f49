/*
 * Holds execution options for a model: partial-result support, decomposition, a page limit,
 * allowed join types and a capped maximum page size. Subclasses change the first four through
 * protected setters, while ExecutionModel sets the page size during construction. Allowed join
 * types start as INNER and RIGHT, and the shared Default instance is a NullExecutionSettings.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
  internal abstract class ExecutionSettings
  {
    private bool partialSupport = false;
    private int maxPageSize = 150000;
    private bool decomposed = false;
    private int pageLimit = 0;
    private RecordList<JoinType> allowedJoinTypes = new RecordList<JoinType>();
    public static ExecutionSettings Default = new NullExecutionSettings();

    public ExecutionSettings()
    {
      allowedJoinTypes.Add(JoinType.INNER);
      allowedJoinTypes.Add(JoinType.RIGHT);
    }

    protected virtual void SetPartialSupport(bool a)
    {
      partialSupport = a;
    }

    protected virtual void ConfigureExecution(bool a, int f, RecordList<JoinType> g)
    {
      decomposed = a;
      // Non-positive limits become 0; a null join list keeps the current one.
      pageLimit = (f > 0) ? f : 0;
      bool i = g == null;
      if (!i)
      {
        allowedJoinTypes = g;
      }
    }

    public bool SupportsPartialResults()
    {
      bool a = partialSupport;
      return a;
    }

    public bool IsDecomposed()
    {
      bool a = decomposed;
      return a;
    }

    public int GetPageLimit()
    {
      int a = pageLimit;
      return a;
    }

    public RecordList<JoinType> GetAllowedJoinTypes()
    {
      RecordList<JoinType> a = allowedJoinTypes;
      return a;
    }

    /// <summary>
    /// Only values from 1 to 149999 replace the maximum; 0, negatives and anything from 150000 up
    /// leave it unchanged.
    /// </summary>
    public void SetMaxPageSize(int a)
    {
      bool f = (a <= 0) || !(a < 150000);
      if (!f)
      {
        maxPageSize = a;
      }
    }

    public int GetMaxPageSize()
    {
      int a = maxPageSize;
      return a;
    }
  }
}
