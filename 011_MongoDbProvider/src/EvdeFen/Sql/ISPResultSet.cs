/*
 * Reads output parameters and the return value, each converted to a requested data type code.
 */
namespace EvdeFen.Sql
{
    public interface ISPResultSet
    {
        SpParameterInfo[] GetOutputParameters();
        object GetOutputValue(string parameterName, int dataType);
        object GetReturnValue(int dataType);
    }
}
