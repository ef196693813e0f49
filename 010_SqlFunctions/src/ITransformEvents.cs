/*
 * Column and row transform hooks that share TransformEventArgs.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal interface ITransformEvents
    {
        void TransformColumns(TransformEventArgs args);

        void TransformRows(TransformEventArgs args);
    }
}
