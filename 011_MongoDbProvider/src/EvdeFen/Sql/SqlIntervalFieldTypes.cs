/*
 * Interval units, ordered from YEAR down to MICROSECOND in decreasing size.
 */
namespace EvdeFen.Sql
{
    public enum SqlIntervalFieldTypes
    {
        YEAR,
        MONTH,
        DAY,
        HOUR,
        MINUTE,
        SECOND,
        MICROSECOND
    }
}
