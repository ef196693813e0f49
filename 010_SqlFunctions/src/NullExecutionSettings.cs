/*
 * Settings variant whose protected setters do nothing, so its options keep their initial values.
 */
namespace SqlFunctions
{
  internal sealed class NullExecutionSettings : ExecutionSettings
  {
    protected override void SetPartialSupport(bool a)
    {
    }

    protected override void ConfigureExecution(bool a, int f, RecordList<EvdeFen.Sql.JoinType> g)
    {
    }
  }
}
