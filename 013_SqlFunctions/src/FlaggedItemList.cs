/*
 * An expression list that also carries a flag and the cursor that owns it; the flag is fixed at
 * construction and afterwards can only be cleared, never set again.
 */
namespace SqlFunctions
{
    internal class FlaggedItemList : ExpressionList, IEntry
    {
        private bool flagged;
        private IRowListCursor owner;

        public FlaggedItemList(int capacity, bool flagged, IRowListCursor ownerFieldRef) : base(capacity)
        {
            this.flagged = flagged;
            owner = ownerFieldRef;
        }

        public bool IsFlagged()
        {
            bool result = flagged;
            return result;
        }

        public void ClearFlag()
        {
            flagged = false;
        }

        public IRowListCursor GetOwner()
        {
            IRowListCursor result = owner;
            return result;
        }
    }

}
