/*
 * Bounds of a window frame: unbounded, the current row, or an offset number of rows.
 */
namespace EvdeFen.Sql
{
    public enum WinFrameOptionType
    {
         UNBOUNDED_PRECEDING,
         UNBOUNDED_FOLLOWING,
         CURRENT_ROW,
         PRECEDING,
         FOLLOWING
    }
}
