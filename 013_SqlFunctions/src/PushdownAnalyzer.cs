/*
 * Sorts the parts of a SQL statement that a backend reported it cannot evaluate, then chooses how
 * the statement is run. Analyze files each unsupported element under the operation rank it needs,
 * found by searching the statement's clauses with FindReference, copies select-list and HAVING
 * items to lower ranks where required, and records the lowest rank present as highestRank. Methods
 * such as CanApplyLimit and IsWhereBlocked read that rank and table through GetSupport. Resolve
 * tries two specific rewriters first and then a builder picked from highestRank, so Analyze must
 * be called before it.
 */
using System;
using System.Data;

using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class PushdownAnalyzer
	{
		private SqlStatement statement = null;

		/// <summary>
		/// Starts at Full and is only ever lowered, by UpdateHighestRank, so repeated Analyze calls
		/// keep the lowest rank seen.
		/// </summary>
		private EvdeFen.Sql.OperationRank highestRank = EvdeFen.Sql.OperationRank.Full;
		/// <summary>
		/// Maps each rank to the statement elements that need it; a rank key with an empty list
		/// still counts for UpdateHighestRank and GetSupport.
		/// </summary>
		private TypedHashtable<EvdeFen.Sql.OperationRank , ItemList<Object>> unsupportedOps = new TypedHashtable<EvdeFen.Sql.OperationRank , ItemList<Object>>();
		private EvdeFen.Sql.ResultInfo resultInfo = EvdeFen.Sql.ResultInfo.None;

		/// <summary>
		/// True when the evaluation result supplied its own table of unsupported operations, even
		/// if that table is empty.
		/// </summary>
		private bool hasUnsupported = false;

		public PushdownAnalyzer( SqlStatement stmt )
		{
			statement = stmt;
		}

		internal void Analyze( EvdeFen.Sql.IQueryEvaluationResult queryEval , bool emptyOk )
		{
			unsupportedOps = queryEval.GetUnsupportedOperations();

			ItemList<Object> nsEvalItems = queryEval.GetUnsupportedElements();
			resultInfo = queryEval.GetResultInfo();

			// determine if the query can be wholly or partially evaluated

			hasUnsupported = ( unsupportedOps != null );

			// Without a reported table an empty one is made; a result of None, or Partial with no
			// unsupported elements, forces the WHERE marker below, while any other result records
			// an empty Offset entry so that the Offset rank is still present.
			if ( !hasUnsupported )
			{
				unsupportedOps = new TypedHashtable<EvdeFen.Sql.OperationRank , ItemList<Object>>();

				if ( ( resultInfo == EvdeFen.Sql.ResultInfo.None ) || ( ( resultInfo == EvdeFen.Sql.ResultInfo.Partial ) && ( nsEvalItems == null ) ) )
				{
					emptyOk = true;
				}
				else
				{
					unsupportedOps.SetItem( EvdeFen.Sql.OperationRank.Offset , new ItemList<Object>() );
				}
			}

			// The WHERE marker is added only when no Where entry exists yet, so a Where list taken
			// from the evaluation result is kept as it came.
			if ( emptyOk && !unsupportedOps.ContainsKey( EvdeFen.Sql.OperationRank.Where ) )
			{
				ItemList<Object> wcNsList = new ItemList<Object>();
				wcNsList.Add( QueryCapabilityEvaluator.WhereMarker );

				unsupportedOps.SetItem( EvdeFen.Sql.OperationRank.Where , wcNsList );
			}

			AddUnsupportedItems( nsEvalItems );

			// Select-list and HAVING items are rechecked only for a reported table; any item whose
			// required rank compares lower is also added under that rank, without being removed
			// from its original list.
			if ( hasUnsupported )
			{
				ReassignItems( EvdeFen.Sql.OperationRank.SelectListItem );
				ReassignItems( EvdeFen.Sql.OperationRank.Having );
			}

			// use the minimum rank

			UpdateHighestRank();
		}

		private void AddUnsupportedItems( ItemList<Object> nsEvalList )
		{
			if ( nsEvalList == null )
			{
				return;
			}

			foreach( Object nsEvalItem in nsEvalList )
			{
				EvdeFen.Sql.OperationRank reqRank = GetRequiredRank( nsEvalItem );
				AddUnsupported( nsEvalItem , reqRank );
			}
		}

		/// <summary>
		/// Appends to the rank's list, creating and storing the list on first use, so an item added
		/// twice appears twice.
		/// </summary>
		protected void AddUnsupported( Object nsEvalItem , EvdeFen.Sql.OperationRank reqRank )
		{
			ItemList<Object> itemList = GetRankItems( reqRank );

			if ( itemList == null )
			{
				itemList = new ItemList<Object>();
				unsupportedOps.SetItem( reqRank , itemList );
			}

			itemList.Add( nsEvalItem );
		}

		/// <summary>
		/// Finds the key that compares lowest, starting from Full so an empty table leaves
		/// highestRank unchanged, then lowers highestRank to that key only if it compares lower.
		/// </summary>
		private void UpdateHighestRank()
		{
			EvdeFen.Sql.OperationRank minMaxRank = EvdeFen.Sql.OperationRank.Full;

			foreach( EvdeFen.Sql.OperationRank curRank in unsupportedOps.GetKeys() )
			{
				if ( minMaxRank.CompareTo( curRank ) > 0 )
				{
					minMaxRank = curRank;
				}
			}

			if ( this.highestRank.CompareTo( minMaxRank ) > 0 )
			{
				this.highestRank = minMaxRank;
			}
		}

		/// <summary>
		/// Checks the statement in a fixed order and returns on the first hit: WHERE criteria,
		/// HAVING, subquery kinds, joins and join conditions, operation expressions, select-list
		/// columns, order specs, then LIMIT, OFFSET, ORDER BY and GROUP BY of a select and LIMIT,
		/// OFFSET and ORDER BY of a union. So an element used both in WHERE and in the select list
		/// maps to Where, and anything unmatched maps to None.
		/// </summary>
		private EvdeFen.Sql.OperationRank GetRequiredRank( Object o )
		{
			if ( o == QueryCapabilityEvaluator.WhereMarker )
			{
				return EvdeFen.Sql.OperationRank.Where; // this _cannot_ be represented on the remote end at all
			}

			if ( FindReference( statement.GetCriteria() , o ) != ReferenceMatch.None )
			{
				return EvdeFen.Sql.OperationRank.Where;
			}

			ReferenceMatch match;

			if ( statement is EvdeFen.Sql.SqlSelectStatement )
			{
				// A direct HAVING match needs Having; a match on or inside an aggregate call falls
				// back to Where.
				match = FindReference( ( EvdeFen.Sql.SqlExpression )( ( EvdeFen.Sql.SqlSelectStatement )statement ).GetHavingClause() , o );

				if ( match != ReferenceMatch.None )
				{
					return ( match == ReferenceMatch.Direct ) ? EvdeFen.Sql.OperationRank.Having : EvdeFen.Sql.OperationRank.Where;
				}
			}

			if ( ( o is EvdeFen.Sql.SqlSubQueryExpression ) || ( o is EvdeFen.Sql.SqlConditionExists ) || ( o is EvdeFen.Sql.SqlConditionInSelect ) )
			{
				return EvdeFen.Sql.OperationRank.SubSelect;
			}

			if ( o is EvdeFen.Sql.SqlJoin )
			{
				return EvdeFen.Sql.OperationRank.Join;
			}

			EvdeFen.Sql.SqlTable table = statement.GetTable();
			EvdeFen.Sql.SqlJoin join = table.GetJoin();

			// Follows the join chain table by table, since each joined table can hold the next
			// join.
			while ( join != null )
			{
				table = join.GetTable();

				if ( FindReference( ( EvdeFen.Sql.SqlExpression )join.GetCondition() , o ) != ReferenceMatch.None )
				{
					return EvdeFen.Sql.OperationRank.Join;
				}

				join = table.GetJoin();
			}

			// Operation expressions not found in WHERE, HAVING or a join condition map to None
			// before the select list is searched.
			if ( o is EvdeFen.Sql.SqlOperationExpression )
			{
				return EvdeFen.Sql.OperationRank.None;
			}

			if ( o is EvdeFen.Sql.SqlExpression )
			{
				foreach( EvdeFen.Sql.SqlExpression colExpr in statement.GetColumns() )
				{
					match = FindReference( colExpr , o );

					if ( match != ReferenceMatch.None )
					{
						return ( match == ReferenceMatch.Direct ) ? EvdeFen.Sql.OperationRank.SelectListItem : EvdeFen.Sql.OperationRank.Where;
					}
				}
			}

			if ( o is EvdeFen.Sql.SqlOrderSpec )
			{
				return EvdeFen.Sql.OperationRank.OrderBy;
			}

			if ( statement is EvdeFen.Sql.SqlSelectStatement )
			{
				// LIMIT and OFFSET are matched by object identity, not by searching inside the
				// expression.
				if ( ( ( EvdeFen.Sql.SqlSelectStatement )statement ).GetLimitExpr() == o )
				{
					return EvdeFen.Sql.OperationRank.Limit;
				}

				if ( ( ( EvdeFen.Sql.SqlSelectStatement )statement ).GetOffsetExpr() == o )
				{
					return EvdeFen.Sql.OperationRank.Offset;
				}

				match = FindInOrderBy( ( ( EvdeFen.Sql.SqlSelectStatement )statement ).GetOrderBy() , o );

				if ( match != ReferenceMatch.None )
				{
					return ( match == ReferenceMatch.Direct ) ? EvdeFen.Sql.OperationRank.OrderBy : EvdeFen.Sql.OperationRank.Where;
				}

				EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> groupBy = ( ( EvdeFen.Sql.SqlSelectStatement )statement ).GetGroupBy();

				if ( groupBy != null )
				{
					foreach( EvdeFen.Sql.SqlExpression grpExpr in groupBy )
					{
						if ( FindReference( grpExpr , o ) != ReferenceMatch.None )
						{
							return EvdeFen.Sql.OperationRank.Grouping;
						}
					}
				}
			}

			if ( statement is EvdeFen.Sql.SqlSelectUnionStatement )
			{
				if ( ( ( EvdeFen.Sql.SqlSelectUnionStatement )statement ).GetLimitExpr() == o )
				{
					return EvdeFen.Sql.OperationRank.Limit;
				}

				if ( ( ( EvdeFen.Sql.SqlSelectUnionStatement )statement ).GetOffsetExpr() == o )
				{
					return EvdeFen.Sql.OperationRank.Offset;
				}

				match = FindInOrderBy( ( ( EvdeFen.Sql.SqlSelectUnionStatement )statement ).GetOrderBy() , o );

				if ( match != ReferenceMatch.None )
				{
					return ( match == ReferenceMatch.Direct ) ? EvdeFen.Sql.OperationRank.OrderBy : EvdeFen.Sql.OperationRank.Where;
				}
			}

			return EvdeFen.Sql.OperationRank.None;
		}

		/// <summary>
		/// Walks the list stored for opRank; items copied to a lower rank go into other lists, so
		/// the list being enumerated is not changed.
		/// </summary>
		private void ReassignItems( EvdeFen.Sql.OperationRank opRank )
		{
			ItemList<Object> itemList = unsupportedOps.GetItem( opRank );

			if ( itemList == null )
			{
				return;
			}

			foreach( Object item in itemList )
			{
				EvdeFen.Sql.OperationRank reqRank = GetRequiredRank( item );

				if ( opRank.CompareTo( reqRank ) > 0 )
				{
					AddUnsupported( item , reqRank );
				}
			}
		}

		private ReferenceMatch FindInOrderBy( EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlOrderSpec> orderBy , Object o )
		{
			if ( orderBy != null )
			{
				foreach( EvdeFen.Sql.SqlOrderSpec oS in orderBy )
				{
					ReferenceMatch match = FindReference( oS.GetExpr() , o );

					if ( match != ReferenceMatch.None )
					{
						return match;
					}
				}
			}

			return ReferenceMatch.None;
		}

		private MockableQueryRunner TryRewrite( QueryRewriterBase providerRef , IDataSession refNode )
		{
			MockableQueryRunner retval = providerRef.Rewrite( refNode );
			return retval;
		}

		private void Release( MockableQueryRunner func )
		{
		}

		/// <summary>
		/// Ranks that compare below highestRank get Full and those above get None. At highestRank
		/// itself a non-empty list gives Partial, except for Limit and Offset, which, like a
		/// missing or empty list, give None.
		/// </summary>
		private OperationSupport GetSupport( EvdeFen.Sql.OperationRank rank )
		{
			OperationSupport retval;

			if ( this.highestRank.CompareTo( rank ) == 0 )
			{
				ItemList<Object> refNodes = GetRankItems( rank );
				if ( refNodes == null )
				{
					retval = OperationSupport.None;
				}
				else if ( ( refNodes.CountItems() > 0 ) && ( rank != EvdeFen.Sql.OperationRank.Limit ) && ( rank != EvdeFen.Sql.OperationRank.Offset ) )
				{
					retval = OperationSupport.Partial;
				}
				else
				{
					retval = OperationSupport.None;
				}
			}
			else
			{
				retval = ( this.highestRank.CompareTo( rank ) > 0 ) ? OperationSupport.Full : OperationSupport.None;
			}

			return retval;
		}

		/// <summary>
		/// Searches an expression tree for the very object o, descending through conditions,
		/// criteria, NOT, formula-column parameters and operation operands, left side first. A hit
		/// on a formula column whose name is an aggregate function, or anywhere inside its
		/// parameters, reports Aggregate; other hits report Direct. Other node kinds yield None
		/// unless they are o itself.
		/// </summary>
		public static ReferenceMatch FindReference( EvdeFen.Sql.SqlExpression root , Object o )
		{
			if ( root == null )
			{
				return ReferenceMatch.None;
			}

			if ( o == ( object )root )
			{
				bool hasSelParams = ( ( root is EvdeFen.Sql.SqlFormulaColumn ) && SelectTranslator.IsAggregateFunction( ( ( EvdeFen.Sql.SqlFormulaColumn )root ).GetColumnName() ) );

				return hasSelParams ? ReferenceMatch.Aggregate : ReferenceMatch.Direct;
			}

			if ( root is EvdeFen.Sql.SqlCondition )
			{
				EvdeFen.Sql.SqlCondition refCond = ( EvdeFen.Sql.SqlCondition )root;
				ReferenceMatch match = FindReference( refCond.GetLeft() , o );

				return ( match != ReferenceMatch.None ) ? match : FindReference( refCond.GetRight() , o );
			}

			if ( root is EvdeFen.Sql.SqlCriteria )
			{
				EvdeFen.Sql.SqlCriteria refCrit = ( EvdeFen.Sql.SqlCriteria )root;
				ReferenceMatch match = FindReference( refCrit.GetLeft() , o );

				return ( match != ReferenceMatch.None ) ? match : FindReference( refCrit.GetRight() , o );
			}

			if ( root is EvdeFen.Sql.SqlConditionNot )
			{
				return FindReference( ( ( EvdeFen.Sql.SqlConditionNot )root ).GetCondition() , o );
			}

			if ( root is EvdeFen.Sql.SqlFormulaColumn )
			{
				EvdeFen.Sql.SqlFormulaColumn formCol = ( EvdeFen.Sql.SqlFormulaColumn )root;
				bool hasSelParams = SelectTranslator.IsAggregateFunction( formCol.GetColumnName() );

				foreach( EvdeFen.Sql.SqlExpression valueExpr in formCol.GetParameters() )
				{
					ReferenceMatch match = FindReference( valueExpr , o );

					if ( match != ReferenceMatch.None )
					{
						return hasSelParams ? ReferenceMatch.Aggregate : match;
					}
				}
			}
			else if ( root is EvdeFen.Sql.SqlOperationExpression )
			{
				EvdeFen.Sql.SqlOperationExpression refOp = ( EvdeFen.Sql.SqlOperationExpression )root;
				ReferenceMatch match = FindReference( refOp.GetLeft() , o );

				if ( match != ReferenceMatch.None )
				{
					return match;
				}

				ReferenceMatch opVal = FindReference( refOp.GetRight() , o );

				if ( opVal != ReferenceMatch.None )
				{
					return opVal;
				}
			}

			return ReferenceMatch.None;
		}

		public bool HasUnsupportedOperations()
		{
			bool retval = this.hasUnsupported;
			return retval;
		}

		/// <summary>
		/// With no reported table, LIMIT applies only when nothing is filed under Limit, the result
		/// info is Partial and colPosition is zero or less; otherwise it needs Full support from
		/// GetSupport.
		/// </summary>
		public bool CanApplyLimit( int colPosition )
		{
			bool retval;

			if ( ! this.hasUnsupported )
			{
				ItemList<Object> limNsItems = GetRankItems( EvdeFen.Sql.OperationRank.Limit );
				bool wholeWithNsItems = ( limNsItems == null ) || ( limNsItems.CountItems() == 0 );
				retval = ( wholeWithNsItems && ( resultInfo == EvdeFen.Sql.ResultInfo.Partial ) && ( colPosition <= 0 ) );
			}
			else
			{
				retval = ( GetSupport( EvdeFen.Sql.OperationRank.Limit ) == OperationSupport.Full );
			}

			return retval;
		}

		/// <summary>
		/// Returns true when GetSupport reports Full for Offset, that is, when highestRank compares
		/// above Offset.
		/// </summary>
		public bool IsOffsetBlocked()
		{
			bool retval = ( GetSupport( EvdeFen.Sql.OperationRank.Offset ) == OperationSupport.Full );
			return retval;
		}

		public bool IsOrderByBlocked()
		{
			// True for both Partial and Full support.
			bool retval = !( GetSupport( EvdeFen.Sql.OperationRank.OrderBy ) == OperationSupport.None );
			return retval;
		}

		public bool IsWhereBlocked()
		{
			bool retval = !( GetSupport( EvdeFen.Sql.OperationRank.Where ) == OperationSupport.None );
			return retval;
		}

		/// <summary>
		/// Returns null, not an empty list, for a rank with no entry.
		/// </summary>
		public ItemList<Object> GetRankItems( EvdeFen.Sql.OperationRank rank )
		{
			ItemList<Object> retval = unsupportedOps.ContainsKey( rank ) ? unsupportedOps.GetItem( rank ) : null;
			return retval;
		}

		public EvdeFen.Sql.ResultInfo GetResultInfo()
		{
			EvdeFen.Sql.ResultInfo retval = resultInfo;
			return retval;
		}

		public EvdeFen.Sql.SqlStatement GetStatement()
		{
			EvdeFen.Sql.SqlStatement retval = statement;
			return retval;
		}

		public EvdeFen.Sql.OperationRank GetHighestRank()
		{
			EvdeFen.Sql.OperationRank retval = highestRank;
			return retval;
		}

		/// <summary>
		/// Tries the aggregate-subquery rewriter, then the window-function rewriter, and executes
		/// the first runner either returns with the given parameters and page number. Only if both
		/// decline and Analyze found unsupported operations is a statement builder chosen from
		/// highestRank and handed to a delegating rewriter; null means no rewrite applied.
		/// </summary>
		public EvdeFen.Sql.IResultSet Resolve( EvdeFen.Sql.SqlQueryStatement stmt , EvdeFen.Sql.QueryParameterCollection paramCollection , int pageNumber , IDataSession indexNode , EvdeFen.Sql.IDataConnection dbProvider )
		{
			MockableQueryRunner testFunc = null;

			try
			{
				EvdeFen.Sql.IFunctionResolver fR = dbProvider.GetFunctionResolver( stmt );

				QueryRewriterBase providerRef = new AggregateSubqueryRewriter( stmt , fR );
				testFunc = TryRewrite( providerRef , indexNode );

				if ( testFunc != null )
				{
					return testFunc.Execute( paramCollection , pageNumber );
				}

				providerRef = new WindowFunctionRewriter( stmt , fR );
				testFunc = TryRewrite( providerRef , indexNode );

				if ( testFunc != null )
				{
					return testFunc.Execute( paramCollection , pageNumber );
				}

				if ( !HasUnsupportedOperations() )
				{
					return null;
				}

				QueryStatementBuilder stmtRef = QueryStatementBuilder.CreateBuilder( this );
				providerRef = new DelegatingQueryRewriter( stmtRef , stmt , fR );
				testFunc = TryRewrite( providerRef , indexNode );

				if ( testFunc != null )
				{
					return testFunc.Execute( paramCollection , pageNumber );
				}

				return null;
			}
			finally
			{
				Release( testFunc );
			}
		}

		public enum OperationSupport
		{
			None ,
			Partial ,
			Full
		}

		/// <summary>
		/// Aggregate marks a hit on or inside an aggregate function call, which GetRequiredRank
		/// treats as needing Where.
		/// </summary>
		public enum ReferenceMatch
		{
			None ,
			Direct ,
			Aggregate
		}
	}
}
