/*
 * Defines a column set, an ordered list of expressions that acts as a single row value, plus two
 * thin subclasses. The constructors store weights and factors that may be null or short. Resolve
 * pads them with ones to one entry per item, then resolves each child. CompareWith later indexes
 * both arrays by position, so Resolve, or SetWeightsAndFactors with long enough arrays, must run
 * before any comparison. GetValueFrom and ResolveChildren never change this set: each builds a
 * fresh GroupedColumnSet through CreateGrouped, carrying over the name and arrays but no parent,
 * and fills it with each item's per-row value. IsGrouped, IsOrdered and IsAggregate ask the
 * parent, and most scalar accessors return fixed values.
 */
using System;
using System.Runtime.CompilerServices;

namespace SqlFunctions
{
    /// <summary>
    /// A list of expressions handled as one value, with per-column weights and
    /// factors used when two sets are compared.
    /// </summary>
    internal abstract class ColumnSet : ExpressionList, ISegment, ITreeNode, IValueHolder, IRowList
    {  
        #region Fields

        /// <summary>
        /// Enclosing node; grouping, ordering and aggregate questions are forwarded to it, and a
        /// null parent answers false to them.
        /// </summary>
        private ITreeNode parent; 
        /// <summary>
        /// When true, CompareWith treats two sets whose shared prefix compares equal as equal, even
        /// if their lengths differ.
        /// </summary>
        private bool primary;
        private string name;
        /// <summary>
        /// Per-position multipliers applied to a nonzero item difference in CompareWith; null or
        /// short until Resolve pads it.
        /// </summary>
        private int[] weights; 
        /// <summary>
        /// Extra per-position multipliers that CompareWith applies only when either compared item
        /// is null or empty; padded like weights.
        /// </summary>
        private int[] factors; 
        /// <summary>
        /// Stays -1 until SetOutputIndex assigns a position.
        /// </summary>
        private int outputIndex = -1;
        #endregion

        #region Constructors

        /// <summary>
        /// Used by the evaluation methods and by GroupedColumnSet to build result sets that share
        /// this set's name, flag and arrays; the constructor stores the array references as passed.
        /// </summary>
        public static GroupedColumnSet CreateGrouped(bool primary, string name, ITreeNode parent, int[] weights, int[] factors) 
        {  
            GroupedColumnSet result;
            result = new GroupedColumnSet(primary, name, parent, weights, factors);
            return(result); 
        }  

        /// <summary>
        /// Each instance takes the next value of the static instanceCounter and hands it to the
        /// base list constructor.
        /// </summary>
        protected ColumnSet(string name, ITreeNode parent, bool primary, int[] weights, int[] factors)
        :base( instanceCounter++ ) 
        { 
            this.parent = parent;
            this.primary = primary; 
            this.name = name;  
            this.weights = weights; 
            this.factors = factors;  
        } 

        /// <summary>
        /// Builds a non-primary set with no weights or factors; Resolve later turns both into
        /// all-ones arrays.
        /// </summary>
        protected ColumnSet(string name, ITreeNode parent) : this(name, parent, false, null, null) {} 

        /// <summary>
        /// Returns an array with at least one entry per item. A null or shorter array is copied
        /// into a new one and the rest filled with 1, while an array already long enough is
        /// returned as the same instance. With 4 items, {3, 2} becomes {3, 2, 1, 1} and null
        /// becomes {1, 1, 1, 1}; with 2 items, {3, 2, 5} comes back unchanged.
        /// </summary>
        private int[] PadWithOnes(int[] values) 
        { // arg can be null
            int[] padded;
            int index;
            int[] result;
            // The cast selects the base list's item count; this class's own protected CountItems
            // returns the factors array instead.
            if( values == null || values.Length < ((ItemList<IComparableItem>)this).CountItems() )
            { 
                padded = new int[((ItemList<IComparableItem>)this).CountItems()] ;
                
                index = 0 ;
                if( values != null ) 
                {
                    for(; index < values.Length; index++ )
                    {
                        padded[index] = values[index];
                    } 
                }
                for(; index < padded.Length; index++ )
                {
                    padded[index] = 1;
                }
                result = padded;
            }
            else
            {
                result = values;
            }
            return result;
        }
        #endregion

        #region Methods

        protected bool IsPrimary() 
        { 
           bool result = this.primary; 
           return result;
        }

        protected int[] GetWeights() 
        { 
           int[] result = weights; return result;
        }

        /// <summary>
        /// Returns the factors array as stored, which is null or unpadded before Resolve;
        /// TakeNextGroup passes it on as the factors of each group set.
        /// </summary>
        protected int[] CountItems() 
        { 
           int[] result = factors; return result;
        }

        /// <summary>
        /// Ignores the value; the set's contents change only through its items.
        /// </summary>
        public void SetValue(object value)
        {
        }
        
        /// <summary>
        /// True when any child reports that it references target; a null target or a set with no
        /// children gives false. The children come from GetChildren, so a copy is walked rather
        /// than the live list.
        /// </summary>
        public bool ReferencesExpression(object target)
        {
            ISegment child;
            if(target == null) 
                return false;
            SourceEnumerator<ISegment> enumerator = this.GetChildren().GetTypedEnumerator();
            try
            { while(enumerator.MoveNext()){ child = enumerator.Current; if(((IValueHolder)child).ReferencesExpression(target)){ return true; } }
            } finally { if( enumerator != null ) enumerator.Dispose(); }    
            return false;
        } 
        
        /// <summary>
        /// True as soon as any child references one element of targets; null or empty targets give
        /// false.
        /// </summary>
        public bool ReferencesAny(ItemList<object> targets)
        { 
            object target;
            if(targets == null)
                return false;
            SourceEnumerator<object> enumerator = targets.GetTypedEnumerator();
            try
            { while(enumerator.MoveNext()){ target = enumerator.Current; if(this.ReferencesExpression(target)){ return true; } }
            } finally { if( enumerator != null ) enumerator.Dispose(); }    
            return false;
        }

        public ITreeNode GetParent()
        { 
           ITreeNode result = parent; 
           return result;
        }
        
        /// <summary>
        /// A null oldChild appends newChild. Otherwise oldChild is found by reference identity,
        /// removed, and newChild inserted at the same index. The method then returns at once, so
        /// the enumerator is never advanced over the changed list. If oldChild is absent, nothing
        /// changes.
        /// </summary>
        public virtual void ReplaceChild(ISegment oldChild, ISegment newChild)  
        {  
            int index; 
            IComparableItem item; 
            if(oldChild == null)
            { 
                this.Add(newChild); 
            }
            else
            { 
                index = 0;
                SourceEnumerator<IComparableItem> enumerator = GetTypedEnumerator(); 
                try
                { while(enumerator.MoveNext()){ item = enumerator.Current; if((object)item == (object)oldChild){ Remove(oldChild); this.InsertAt(index, newChild); return; } index++; } 
                } finally { if( enumerator != null ) enumerator.Dispose(); } 
            } 
        }  
        
        /// <summary>
        /// True only if every item has an expression; an empty set gives true.
        /// </summary>
        public bool HasExpression()
        { 
            IComparableItem item;
            SourceEnumerator<IComparableItem> enumerator = GetTypedEnumerator(); 
            try
            { while(enumerator.MoveNext()){ item = enumerator.Current; if(!((ITreeNode)item).HasExpression()){ return false; } } 
            } finally { if( enumerator != null ) enumerator.Dispose(); }    
            return true;
        }  
        
        /// <summary>
        /// These four answers are fixed: a column set is never flattened, correlated, derived or
        /// literal.
        /// </summary>
        public bool IsFlattened() 
        { 
            bool result = false; 
            return(result); 
        }  
        
        public bool IsCorrelated()
        { 
            bool result = false; 
            return(result); 
        }  
        
        public bool IsDerived() 
        { 
            bool result = false; 
            return(result);
        }  
        
        public bool IsLiteral()
        { 
            bool result = false; 
            return(result);
        }  
        
        /// <summary>
        /// Grouping and ordering are taken from the parent; a set without a parent answers false.
        /// </summary>
        public bool IsGrouped() 
        { 
            bool result = GetParent() != null && GetParent().IsGrouped(); 
            return(result);
        }  
        
        public bool IsOrdered() 
        { 
            bool result = GetParent() != null && GetParent().IsOrdered(); 
            return(result);
        }  
        
        /// <summary>
        /// In this class aggregation also comes from the parent; GroupedColumnSet overrides this to
        /// answer from its own items instead.
        /// </summary>
        public virtual bool IsAggregate() 
        { 
            bool result = GetParent() != null && GetParent().IsAggregate(); 
            return(result); 
        }  
        
        public virtual void ApplyOptions(IApplyOptions options){}
        
        /// <summary>
        /// Padding must happen here, before any CompareWith call, because CompareWith reads
        /// weights[index] and factors[index] for every position it reaches. Each item is then
        /// resolved in order with the same executor.
        /// </summary>
        public void Resolve(IQueryExecutor executor)  
        { 
            IComparableItem item;
            weights = PadWithOnes(weights); 
            factors = PadWithOnes(factors); 
            SourceEnumerator<IComparableItem> enumerator = GetTypedEnumerator(); 
            try
            { while(enumerator.MoveNext()){ item = enumerator.Current; ((ISegment)item).Resolve(executor); } 
            } finally { if( enumerator != null ) enumerator.Dispose(); } 
        } 
        
        /// <summary>
        /// Evaluates each item against row and collects the values, in item order, into a new
        /// parentless set with the same primary flag, name and arrays.
        /// </summary>
        public IComparableItem GetValueFrom(IRowCollection row)  
        { 
            // The result is a GroupedColumnSet, so its AddItem also records any group members
            // among the values.
            IRowList values = CreateGrouped(this.primary, name, null, weights, factors); 
            IComparableItem item, value, result;
            SourceEnumerator<IComparableItem> enumerator = GetTypedEnumerator();
            try
            { while(enumerator.MoveNext()){ item = enumerator.Current; value = ((ITreeNode)item).GetValueFrom(row); values.AddItem(value); } 
            } finally { if( enumerator != null ) enumerator.Dispose(); } 
            result = values; 
            return(result);
        }  
        
        /// <summary>
        /// Returns the set itself; per-item row values come from ResolveChildren.
        /// </summary>
        public IComparableItem GetRowValue(IRowCollection row) 
        { 
            IComparableItem result = this; 
            return(result); 
        }  
        
        public IComparableItem ResolveChildren(IRowCollection row) 
        { 
            // Unlike GetValueFrom, the result is always non-primary and is filled with each item's
            // GetRowValue rather than GetValueFrom.
            IRowList values = CreateGrouped(false, name, null, weights, factors); 
            IComparableItem item, result; 
            SourceEnumerator<IComparableItem> enumerator = GetTypedEnumerator(); 
            try
            { while(enumerator.MoveNext()){ item = enumerator.Current; values.AddItem(((ITreeNode)item).GetRowValue(row)); } 
            }finally{ if(enumerator != null) enumerator.Dispose(); } 
            result = values;  
            return(result);
        }  
        
        public void SetRawValue(object value)  
        { 
        } 
        
        public void SetTag(object tag)  
        { 
        }  
        
        /// <summary>
        /// True when every item is empty, so a set with no items is also empty; stops at the first
        /// non-empty item.
        /// </summary>
        public bool IsEmpty()
        { 
            IComparableItem item;
            SourceEnumerator<IComparableItem> enumerator = GetTypedEnumerator(); 
            try
            { while(enumerator.MoveNext()){ item = enumerator.Current; if(!item.IsEmpty()) { return false; } } 
            }finally { if(enumerator != null) enumerator.Dispose(); } 
            return true;
        }  
        
        /// <summary>
        /// Orders by the difference of hash codes: a set with hash 10 against one with hash 4 gives
        /// 6, and a null other gives Int32.MaxValue.
        /// </summary>
        public int CompareValue(IComparableItem other) 
        { 
            int hash = GetHashCode();
            int result = other == null ? Int32.MaxValue : hash - other.GetHashCode();
            return(result); 
        } 

        /// <summary>
        /// Compares position by position and returns the first nonzero item difference, scaled by
        /// weights at that index and, if either item is null or empty, also by factors. A
        /// difference of 3 at index 1 with weights[1] = 2 gives 6; if the right item there is empty
        /// and factors[1] = -1, it gives -6. A null other gives Int32.MaxValue, and the same
        /// instance gives 0.
        /// </summary>
        public int CompareWith(IRowList other)
        { 
            int index;
            IComparableItem left, right;
            int difference, result;
            if(other == null)
            { 
                result = Int32.MaxValue; 
            } 
            else if(this == other)
            { result = 0; }
            else
            { 
                for(index = 0; index < ((ItemList<IComparableItem>)this).CountItems() && index < other.GetCount(); index++)
                {
                    // The loop stops at the end of the shorter set, so GetItem(index) stays in
                    // range on both sides.
                    left = GetItem(index); right = other.GetItem(index);
                    difference = left.CompareValue(right);
                    if(difference != 0) 
                    { 
                        difference *= weights[index]; 
                        if( !(right != null && !right.IsEmpty() && left != null && !left.IsEmpty()) ) 
                        {
                            difference *= factors[index];
                        }
                        return difference;
                    } 
                } 
                // All shared positions were equal. A primary set then reports 0 whatever the
                // lengths; otherwise the longer set is greater, so 3 items against 2 gives 1.
                result = this.primary ? 0 : GetCount() - other.GetCount(); 
            }
            return result;
        }

        public int GetOrdinal()
        { 
            int result = Arithmetic.AP.t.h(); return(result); 
        }  
        
        public int GetDataType2()
        { 
            int result = -99;
            return(result);
        }  
        
        /// <summary>
        /// Returns a new list holding the items cast to ISegment, so changing it does not touch
        /// this set; every item must be an ISegment.
        /// </summary>
        public ItemList<ISegment> GetChildren() 
        { 
            ItemList<ISegment> children = new ItemList<ISegment>(); 
            IComparableItem item; 
            ItemList<ISegment> result; 
            SourceEnumerator<IComparableItem> enumerator = GetTypedEnumerator(); 
            try
            { while(enumerator.MoveNext()){ item = enumerator.Current; children.Add((ISegment)item); } 
            } finally { if( enumerator != null ) enumerator.Dispose(); } 
            result = children; 
            return(result); 
        }  
        
        public string GetDisplayName() 
        { 
            string result = null; 
            return(result); 
        }  
        
        public string GetTableAlias() 
        { 
            string result = null; 
            return(result); 
        }  
        
        public int GetOutputIndex() 
        { 
            int result = outputIndex; 
            return(result); 
        }  
        
        public void SetOutputIndex(int index)
        { 
            outputIndex = index; 
        }
        
        /// <summary>
        /// Position is not stored: this call does nothing, and GetPosition always returns
        /// Int32.MaxValue.
        /// </summary>
        public void SetPosition(int position)
        {
        } 
        
        public int GetPosition() 
        { 
            int result = Int32.MaxValue; 
            return(result); 
        } 

        /// <summary>
        /// An index inside the item range delegates to that item, passing ordinal and index 0. Any
        /// other index, such as -1, describes the whole set from its name and item count, with an
        /// empty alias because GetTableAlias returns null here.
        /// </summary>
        public EvdeFen.Sql.ColumnInfo CreateColumnInfo(int ordinal, int index) 
        {
            string alias;
            EvdeFen.Sql.ColumnInfo info;
            if(index < 0 || index >= ((ItemList<IComparableItem>)this).CountItems()) 
            { 
                alias = GetTableAlias();
                if(alias==null) 
                    alias = "";
                info = new EvdeFen.Sql.MetaInfo(ordinal, "", "", alias, alias, GetName2(), GetDisplayName(), 13, 0, ((ItemList<IComparableItem>)this).CountItems(), 0, 0,
                                  false, false, false, true, true, false, false, null, null, null); 
            }
            else 
            {
               info = ((ISegment)GetItem(index)).CreateColumnInfo(ordinal, 0);
            }
            return(info); 
        }

        #region Table Name / Alias Methods

        public string GetName2()
        { 
            string result = name; 
            return(result); 
        }  

        /// <summary>
        /// Flattens the branch arrays of all children into one array, in child order.
        /// </summary>
        public ITreeNode[] GetBranches()
        { 
            ItemList<ITreeNode> branches = new ItemList<ITreeNode>();
            ITreeNode child;
            ITreeNode[] childBranches, result;
            SourceEnumerator<ISegment> enumerator = GetChildren().GetTypedEnumerator();
            int index;
            try
            { while(enumerator.MoveNext()){ child = enumerator.Current; childBranches = child.GetBranches(); for(index = 0; index < childBranches.Length; index++){ branches.Add( childBranches[index] ); } } 
            } finally { if( enumerator != null ) enumerator.Dispose(); } 
            result = branches.ToArrayOf(typeof(ITreeNode));
            return(result); 
        }  

        /// <summary>
        /// Names are compared first, ignoring case, so sets with different names are never
        /// equivalent; only matching names reach the structural check in
        /// ExpressionBase.AreEquivalent.
        /// </summary>
        public bool IsEquivalentTo(ITreeNode other) 
        { 
            bool result;
            if(!Utilities.EqualsIgnoreCase(GetName2(), other.GetName2())) 
            { result = false; } 
            else
            { 
                result = ExpressionBase.AreEquivalent(this, other);
            }
            return(result);
        }
        #endregion 

        public void SetValue(IComparableItem value) 
        {} 

        public IComparableItem GetBaseValue()
        { 
            IComparableItem result = null; 
            return(result); 
        }  

        public bool IsPseudo()
        { 
            bool result = false; 
            return(result); 
        }  

        public bool HasDeferredValue()
        { 
            bool result = false; 
            return(result); 
        }  

        /// <summary>
        /// Stores both arrays as given, without padding, so they need one entry per item, or a
        /// later Resolve, before CompareWith uses them.
        /// </summary>
        public void SetWeightsAndFactors(int[] weights, int[] factors) 
        {  
            this.weights = weights;  
            this.factors = factors; 
        } 

        /// <summary>
        /// Does nothing here; GroupedColumnSet overrides it.
        /// </summary>
        public virtual void ApplyGroupingSource(IApplyOptions source) 
        { 
        }
        #endregion
        /// <summary>
        /// Shared by all column sets and increased once per construction.
        /// </summary>
        private static int instanceCounter = 0;
    }

    /// <summary>
    /// Column set that adds only the public static FunctionMarker string.
    /// </summary>
    internal sealed class FunctionValueSet : ColumnSet
    { 
        public FunctionValueSet( string name,  ITreeNode parent ) : base( name,  parent ) { }
        public static string FunctionMarker = "VALUEOFFUNC";
    }

    /// <summary>
    /// Column set with only the name-and-parent constructor; it is non-primary and starts without
    /// weights or factors.
    /// </summary>
    internal sealed class PlainColumnSet : ColumnSet
    { 
        public PlainColumnSet(string name, ITreeNode parent) : base(name, parent) { } 
    }
}
