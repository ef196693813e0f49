/*
 * Sets a range from integer start and end values.
 */
using SqlFunctions;

namespace SqlFunctions
{
    internal interface IRangeSetter
    {
        void SetRange(int start, int end);
    }
}
