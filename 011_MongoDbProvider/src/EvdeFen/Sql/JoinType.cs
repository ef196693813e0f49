/*
 * Join kinds; LEFT has value zero, so a default JoinType is LEFT, not NONE.
 */
namespace EvdeFen.Sql
{
    public enum JoinType
    {
        LEFT,
        RIGHT,
        FULL,
        INNER,
        CROSS,
        NATURAL,
        COMMA,
        LEFT_SEMI,
        LEFT_ANTI,
        NONE
    }
}
