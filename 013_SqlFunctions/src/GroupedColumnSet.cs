/*
 * Extends the column set with group iteration. Items that implement IGroupMember make the set
 * aggregate, and the largest ER() value among them sets how many groups exist. TakeNextGroup acts
 * as a cursor over those groups and keeps its position in groupIndex between calls: restart true
 * starts again from group 0, and each later call with false yields the next usable group until it
 * returns null. A non-aggregate set yields itself once, on a restart call. ApplyGroupingSource
 * walks the cursors of an options source and calls into the source for each cursor that holds a
 * member whose Ei() is true.
 */
using System.Runtime.CompilerServices;
using System.Collections;
using System.Collections.Generic;

namespace SqlFunctions
{
    /// <summary> 
    /// Column set that can hold group members and steps through their groups one at a time.
    /// </summary> 
    internal class GroupedColumnSet : ColumnSet, IRowListCursor
    { 
        #region Fields
        /// <summary>
        /// Set by AddItem for IGroupMember items and by ReplaceChild for WindowFunctionBase
        /// children, and never cleared; IsAggregate answers from it.
        /// </summary>
        private bool hasGroupMembers;  
        /// <summary>
        /// Highest ER() seen so far, so members reporting 2, 5, then 3 leave it at 5; ReplaceChild
        /// does not update it.
        /// </summary>
        private int groupCount = 0;
        /// <summary>
        /// Index of the next group TakeNextGroup will try.
        /// </summary>
        private int groupIndex = 0;

        #endregion 

        #region Constructors

        public GroupedColumnSet( bool primary, string name, ITreeNode parent, int[] weights, int[] factors ) 
        : base( name, parent, primary, weights, factors ) {} 

        protected GroupedColumnSet( string name, ITreeNode parent ) : base ( name, parent ) {}

        /// <summary>
        /// The item is added to the list before it is inspected, so a member is stored even when
        /// its count does not raise groupCount.
        /// </summary>
        public override void AddItem(IComparableItem item) 
        {   
            base.AddItem(item); 
            IGroupMember member; 
            int count = 0; 
            bool isMember = item is IGroupMember;
            if(isMember) {
                hasGroupMembers = true; 
                member = (IGroupMember)item;
                count = member.ER(); 
                isMember = this.groupCount < count; 
                if(isMember) {
                   this.groupCount = count;
               }
            }
        } 
        #endregion  

        #region Methods

        public override void ReplaceChild(ISegment oldChild, ISegment newChild) 
        { 
            base.ReplaceChild(oldChild, newChild); 
            hasGroupMembers = hasGroupMembers || newChild is WindowFunctionBase;
        }  

        public override bool IsAggregate() 
        { 
           bool result = hasGroupMembers;
           return(result); 
        }

        /// <summary>
        /// Skips groups in which a member reports Ei() true. With groupCount 3 and group 0 skipped,
        /// a restart call builds group 0, discards it and returns group 1, leaving groupIndex at 2
        /// so the next call tries group 2. groupIndex advances on success as well.
        /// </summary>
        public IRowListCursor TakeNextGroup(bool restart) 
        {   
            bool multiple; 
            GroupedColumnSet target, current; 
            IComparableItem item, value;
            IGroupMember member;
            IRowListCursor result;
            bool flag = IsAggregate();
            if( !flag ) {
                result = restart ? this : null;
            } else { 
                if(restart) {
                    groupIndex = 0; 
                }
           
                flag = groupIndex >= groupCount;
                if(flag)
                    result = null; 
                else {
                    // With more than one group, one new set is created per call and cleared before
                    // each attempt. It is filled with EM(groupIndex) for members and with other
                    // items unchanged. With exactly one group, this set itself is returned and
                    // nothing is copied.
                    multiple = groupCount > 1; 
                    target = multiple ? ColumnSet.CreateGrouped( IsPrimary(), GetName2(), GetParent(), GetWeights(), CountItems() ) : this;  
                    do {  
                        current = target; 
                        if( multiple ) {
                            current.Clear();
                        }
                        SourceEnumerator<IComparableItem> enumerator = GetTypedEnumerator();
                        try
                        { 
                            while(enumerator.MoveNext())
                            { 
                                item = enumerator.Current; value = item;
                                if( item is IGroupMember ) {
                                    member = (IGroupMember)item; value = member.EM(groupIndex);
                                    if( member.Ei() ) {
                                        // A skipped group ends the item walk; the loop retries
                                        // only while groups remain, so a skipped last group yields
                                        // null.
                                        current = null;
                                        break; 
                                    }
                                }
                                if( multiple ) 
                                {
                                    current.AddItem( value ); 
                                }
                            } 
                        } finally { if( enumerator != null ) enumerator.Dispose(); } 
                        groupIndex++; flag = groupIndex < groupCount && current == null ; 
                    }  while (flag); 
                    result = current;
                } 
            }
            return result;
        }

        /// <summary>
        /// Runs only when source is non-null and the set is aggregate. For each cursor from
        /// source.EH(), the first item that is an IGroupMember with Ei() true triggers one call of
        /// Eu on source.Hj(cursor), and the walk moves on to the next cursor.
        /// </summary>
        public override void ApplyGroupingSource(IApplyOptions source) 
        { 
            IRowListCursor cursor; 
            IComparableItem item; 
            bool flag;
            flag = source != null && IsAggregate();
            if(flag) {
                System.Collections.Generic.IEnumerator<IRowListCursor> cursors = source.EH().GetEnumerator();
                try
                {
                    while(cursors.MoveNext())
                    {
                        cursor = cursors.Current;
                        System.Collections.Generic.IEnumerator<IComparableItem> items = cursor.GetEnumerator();
                        try
                        {
                            while(items.MoveNext())
                            {
                                item = items.Current;
                                flag = item is IGroupMember && ((IGroupMember)item).Ei();
                                if(flag)
                                {
                                    source.Hj(cursor).Eu(); 
                                    break;
                                }
                            }
                        }
                        finally { if( items != null ) items.Dispose(); }
                    }
                }
                finally { if( cursors != null ) cursors.Dispose(); }
            }
        } 
        #endregion
    }
}
