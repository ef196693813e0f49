/*
 * Holds a data type name and its factor array as passed to the constructor; the getters return the
 * same references, null included, with no copying or checks.
 */
namespace EvdeFen.Sql
{
    public class DataTypeDefinition
    {
        private string _dataType;
        private string[] _factors;
        public DataTypeDefinition(string dataType, string[] factors)
        {
            this._dataType = dataType;
            this._factors = factors;
        }
        public string GetDataType()
        {
            string dataType = this._dataType;
            return dataType;
        }
        public string[] GetFactors()
        {
            string[] factors = this._factors;
            return factors;
        }
    }
}
