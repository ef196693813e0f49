namespace EvdeFen.Sql
{
    /// <summary>
    /// ATTENTION:
    /// Do not implement this interface, internal use only.
    /// </summary>
    public interface ITableMatch
    {
         /// <summary>
         /// Each member receives the table together with its TablePartType.
         /// </summary>
         SqlTable Create(SqlTable t, TablePartType type);
         bool Accept(SqlTable t, TablePartType type);
         bool Unwind(SqlTable t, TablePartType type);
    }
}
