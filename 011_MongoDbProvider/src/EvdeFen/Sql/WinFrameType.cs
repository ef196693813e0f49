/*
 * Window frame unit: ROWS counts rows, while RANGE uses ranges of values.
 */
namespace EvdeFen.Sql
{
    public enum WinFrameType
    {
         ROWS,
         RANGE
    }
}
