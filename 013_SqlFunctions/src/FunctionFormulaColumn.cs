/*
 * Computes a column by calling a function over the values of its child segments. CreateColumnInfo,
 * reached through Resolve, resolves each child and turns every branch into an argument that
 * carries either a fixed value or column metadata. The function's Prepare step then decides the
 * result: a dynamic binding supplies the column metadata directly, while a static binding fixes a
 * constant result and the column type. Both evaluation routines return that constant when it is
 * set and otherwise call the function once per row, so Resolve has to run before evaluation.
 */
using System;

using EvdeFen.Sql;

namespace SqlFunctions
{
    internal sealed class FunctionFormulaColumn : FormulaColumnBase
    {
        /// <summary>
        /// Sentinel type that resultType holds until CreateColumnInfo runs; it is also the column
        /// type when the static binding carries no value.
        /// </summary>
        private const int UnknownDataType = -99;

        private EvdeFen.Sql.IFunction function = null;
        /// <summary>
        /// Non-null only after CreateColumnInfo took the static-binding path; from then on both
        /// evaluation routines return it and never call the function per row.
        /// </summary>
        private IComparableItem constantResult = null;

        private int resultType = UnknownDataType;

        public FunctionFormulaColumn( EvdeFen.Sql.SqlFormulaColumn sqlCol , string queryAlias , ITreeNode refCarrier , EvdeFen.Sql.IFunction func )
            : base( sqlCol , queryAlias , refCarrier )
        {
            this.function = func;
        }

        protected override EvdeFen.Sql.ColumnInfo CreateColumnInfo( IQueryExecutor provider )
        {
            // One argument slot per child; the loop adds one for every branch of every child, so
            // the array grows when a child exposes more than one branch.
            EvdeFen.Sql.IFunctionArg[] args = new EvdeFen.Sql.IFunctionArg[GetChildren().CountItems()];

            int argsIndex = 0;

            foreach( ISegment outNode in GetChildren() )
            {
                outNode.Resolve( provider );
                int colIndex = 0;

                foreach( ITreeNode refNode in outNode.GetBranches() )
                {
                    EvdeFen.Sql.ColumnInfo refColInfo = null;
                    EvdeFen.Sql.SqlValue refValue = null;

                    if( ( refNode is IColumnNode ) )
                    {
                        EvdeFen.Sql.SqlExpression refExpr = ( ( IColumnNode )refNode ).GetLeftExpression();

                        // A branch whose left expression can be evaluated now is passed as a fixed
                        // value; otherwise, below, it is passed as column metadata from
                        // CreateColumnInfo with position -1 and its index within this child, so
                        // each argument carries exactly one of the two.
                        if ( ( refExpr != null ) && refExpr.IsEvaluatable() )
                        {
                            refValue = refExpr.Evaluate();
                        }
                    }

                    if( refValue == null )
                    {
                        refColInfo = refNode.CreateColumnInfo( -1 , colIndex );
                    }

                    ++colIndex;

                    if( argsIndex == args.Length )
                        Array.Resize( ref args , argsIndex + 1 );
                    args[argsIndex++] = new FunctionArgument( refColInfo , refValue );
                }
            }

            EvdeFen.Sql.IFunctionArg dynFunc = function.Prepare( args );
            EvdeFen.Sql.ColumnInfo colInfo;

			if( dynFunc.GetDynamicBinding() != null )
			{
				colInfo = dynFunc.GetDynamicBinding();
			}
			else
			{
                EvdeFen.Sql.SqlValue statFunc = dynFunc.GetStaticBinding();
                int dataType = UnknownDataType;

                // With no static value the column still becomes constant, yielding
                // ConstantOperand.Null, and its metadata uses UnknownDataType.
                if ( statFunc != null )
			    {
				    dataType = statFunc.GetDataType();
                    constantResult = ExpressionNodeBase.ToValue( statFunc , statFunc.GetValueAsString( "<null>" ) , dataType );
                }
			    else
			    {
                    constantResult = ConstantOperand.Null;
                }

                colInfo = new EvdeFen.Sql.MetaInfo( -1 , "" , "" , "" , "" , GetName2() , this.GetDisplayName() , dataType , 0 , SchemaDefinitions.DefaultSize( dataType ) , 0 , 0 , false , false , false , true , true , false , false , null , null , null );
            }

            // Read from whichever metadata was chosen, so that per-row results are tagged with the
            // same type the column reports.
            resultType = colInfo.GetDataType();
            return colInfo;
        }

        protected override IComparableItem EvaluateAll( IRowCollection runContext )
        {
            IComparableItem retval = null;

            if( constantResult != null )
            {
                retval = constantResult;
            }
            else
            {
                ItemList<Object> argList = new ItemList<Object>();

                foreach( ISegment refNode in GetChildren() )
                {
                    IComparableItem refValue = ( ( ITreeNode )refNode ).GetValueFrom( runContext );
                    Object o = refValue.GetItem();

                    // DateTime arguments are wrapped in FlexibleDateTime and adjusted by the time
                    // mode for the child's data type before the function sees them.
                    if( ( o != null ) && ( o is DateTime ) )
                    {
                        o = new FlexibleDateTime( ( DateTime )o );
						QueryExecutionContext.ApplyTimeMode( ( FlexibleDateTime )o , refValue.GetDataType2() );
                    }

                    argList.Add( o );
                }

                Object retObj = function.Evaluate( argList.ToArrayOf( typeof( Object ) ) );
                retval = new LiteralValue( retObj , resultType );
            }

            return retval;
        }

        protected override IComparableItem EvaluateNullable( IRowCollection runContext )
        {
            IComparableItem retval = null;

            if( constantResult != null )
            {
                retval = constantResult;
            }
            else
            {
                ItemList<Object> argList = new ItemList<Object>();

                foreach( ISegment refNode in GetChildren() )
                {
                    IComparableItem refValue = ( ( ITreeNode )refNode ).GetRowValue( runContext );

                    // Unlike EvaluateAll, a child with no row value contributes a null argument,
                    // so the argument array keeps one slot per child, in child order.
                    if ( refValue != null )
                    {
                        Object o = refValue.GetItem();

                        if( ( o != null ) && ( o is DateTime ) )
                        {
                            o = new FlexibleDateTime( ( DateTime )o );
							QueryExecutionContext.ApplyTimeMode( ( FlexibleDateTime )o , refValue.GetDataType2() );
                        }

                        argList.Add( o );
                    }
					else
					{
                        argList.Add( null );
					}
                }

                Object retObj = function.Evaluate( argList.ToArrayOf( typeof( Object ) ) );
                retval = new LiteralValue( retObj , resultType );
            }

            return retval;
        }
    }
}
