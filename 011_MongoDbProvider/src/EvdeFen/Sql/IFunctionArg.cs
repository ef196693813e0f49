/*
 * Gives a function argument's column binding and its constant SqlValue binding.
 */
namespace EvdeFen.Sql
{
    public interface IFunctionArg
    {
        ColumnInfo GetDynamicBinding();

        SqlValue GetStaticBinding();
    }
}
