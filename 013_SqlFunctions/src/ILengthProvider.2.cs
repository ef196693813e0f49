/*
 * Declares a single method that returns a length as a long.
 */
using EvdeFen.Sql;
using SqlFunctions;

namespace SqlFunctions
{
    internal interface ILengthProvider
    {
        long GetLength();
    }
}
