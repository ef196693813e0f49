/*
 * Gives computed columns a shared shape: child segments live in one lazily built list, subclasses
 * supply the column metadata and two evaluation routines, and the base maps the tree hooks onto
 * them, with BuildCombinedOperand calling EvaluateAll and GetRowValue calling EvaluateNullable.
 * Resolve must run before metadata is read for the subclass's column info to be used.
 */
namespace SqlFunctions
{
    internal abstract class FormulaColumnBase : ScalarColumn
    {
        /// <summary>
        /// Created on the first GetChildren call, so it is never null once any member has read it;
        /// ReplaceChild and the subclasses all work on this same list.
        /// </summary>
        private ItemList<ISegment> children = null;
        /// <summary>
        /// Set by Resolve from the subclass's CreateColumnInfo; while it is null, CreateColumnInfo2
        /// falls back to BuildColumnInfo on each call and does not store that result.
        /// </summary>
        private EvdeFen.Sql.ColumnInfo columnInfo = null;

        internal FormulaColumnBase(EvdeFen.Sql.SqlFormulaColumn formulaColumn , string queryAlias , ITreeNode refCarrier)
            : base( queryAlias , refCarrier )
        {
            SetValue( formulaColumn );
        }

        protected abstract EvdeFen.Sql.ColumnInfo CreateColumnInfo( IQueryExecutor provider );

        protected abstract IComparableItem EvaluateAll( IRowCollection runContext );

        protected abstract IComparableItem EvaluateNullable( IRowCollection runContext );

        protected override EvdeFen.Sql.ColumnInfo CreateColumnInfo2( int pos , int colIndex )
        {
            EvdeFen.Sql.ColumnInfo retval = ( this.columnInfo != null ) ? this.columnInfo : BuildColumnInfo( pos );
            return retval;
        }

        public override void ReplaceChild( ISegment o1 , ISegment o2 )
        {
            ItemList<ISegment> outNodes = GetChildren();

            // A null o1 appends o2; otherwise o2 takes the slot of the first child that is the
            // same object as o1 (reference comparison), and if none is, the list stays unchanged.
            if( o1 == null )
            {
                outNodes.Add( o2 );
            }
            else
            {
                for( int i = 0 ; i < outNodes.CountItems() ; ++i )
                {
                    ISegment outNode = outNodes.GetItem( i );
                    if( outNode == o1 )
                    {
                        outNodes.SetItem( i , o2 );
                        break;
                    }
                }
            }
        }

        public override ItemList<ISegment> GetChildren()
        {
            if( this.children == null )
            {
                this.children = new ItemList<ISegment>();
            }
            ItemList<ISegment> retval = this.children;
            return retval;
        }

        /// <summary>
        /// True only when every child reports an expression, so an empty child list yields true.
        /// </summary>
        public override bool HasExpression()
        {
            foreach( ITreeNode refNode in GetChildren() )
            {
                if( !refNode.HasExpression() )
                {
                    return false;
                }
            }
            return true;
        }

        public override void Resolve( IQueryExecutor provider )
        {
            this.columnInfo = CreateColumnInfo( provider );
        }

        protected override IComparableItem BuildCombinedOperand( IRowCollection runContext )
        {
            IComparableItem retval = EvaluateAll( runContext );
            return retval;
        }

        public override IComparableItem GetRowValue( IRowCollection runContext )
        {
            IComparableItem retval = EvaluateNullable( runContext );
            return retval;
        }
    }
}
