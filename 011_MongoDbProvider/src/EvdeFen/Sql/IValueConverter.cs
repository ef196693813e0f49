/*
 * Converts untyped values to fixed .NET types. Each converter takes a second argument named for
 * the null case, which the caller supplies as the fallback. GetValueAsObject targets a data type
 * code and scale instead of a fixed type.
 */
namespace EvdeFen.Sql
{
    public interface IValueConverter
    {
        string GetValueAsString(object objVal, string nullValue);

        long GetValueAsLong(object objVal, long nullVal);

        int GetValueAsInt(object objVal, int nullVal);

        short GetValueAsShort(object objVal, short nullVal);

        byte GetValueAsByte(object objVal, byte nullVal);

        bool GetValueAsBoolean(object objVal, bool nullVal);

        double GetValueAsDouble(object objVal, double nullVal);

        float GetValueAsFloat(object objVal, float nullVal);

        decimal GetValueAsDecimal(object objVal, decimal nullVal);

        /// <summary>
        /// The date-time result uses the provider's own DateTimeValue type rather than
        /// System.DateTime.
        /// </summary>
        global::MongoDbProvider.DateTimeValue GetValueAsMIRORELDateTime(object objVal, global::MongoDbProvider.DateTimeValue nullVal);

        object GetValueAsObject(object objVal, int dataType, int scale, object nullValue);
    }
}
