/*
 * Value holder that remembers a proposed type code, -99 when none is given, and reports it through
 * GetScale.
 */
namespace SqlFunctions
{
    internal class ValueWrapper : ValueOperations, ColumnDescriptor
    {
        public ValueWrapper(object startValue)
            : this(startValue, -99)
        {
        }
        public ValueWrapper(object startValue, int proposedType)
            : base(startValue)
        {
            type = proposedType;
        }
        public override int GetScale() { return type; }
        private int type;
    }
}
