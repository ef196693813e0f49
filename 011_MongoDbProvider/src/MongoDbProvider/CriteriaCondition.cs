/*
 * Turns one SQL comparison into both an in-memory row test and filter text for a query.
 * CriteriaCondition picks a ComparisonEvaluator subclass from the operator when it is constructed,
 * passes it the command context and both operands in Visit, and routes CompareValues and Evaluate
 * through it, so LIKE evaluation needs Visit to have run first. BuildSql renders the condition as
 * a FilterGroup: it first tries value-list rewrites for subselect and literal IN conditions, then
 * substitutes constants from an ExpressionSet and aliases from a ColumnAliasMap. TypedHashtable,
 * SortedMap and their subclasses are typed wrappers over Hashtable and SortedDictionary.
 * ColumnValueCache keys values by lowercased table alias and column, and ColumnAliasMap matches
 * columns by name.
 */
using System ;
using EvdeFen.Sql ;
using System.Collections.Generic ;
using System.Collections ;

using System.Text.RegularExpressions ;
using System.Text ;

namespace MongoDbProvider
{
	/// <summary>
	/// Hashtable with typed accessors. Entries are stored untyped and cast back to TKey or TValue
	/// on the way out, so a value of another type stored through the base indexer only fails when a
	/// typed accessor reads it.
	/// </summary>
	public class TypedHashtable<TKey, TValue>: Hashtable
	{
		public TypedHashtable(){}


		/// <summary>
		/// Casts whatever the Hashtable indexer yields. For a missing key that is null, which comes
		/// back as null for reference types and throws when TValue is a value type.
		/// </summary>
		public TValue Get( TKey key)
		{
			TValue result =	(TValue)this[ key]	;
			return result	;
		}

		/// <summary>
		/// Inserts or overwrites the entry and returns the value it displaced. That is
		/// default(TValue) when the key was absent or held null; for example Replace("a", 2) after
		/// Replace("a", 1) returns 1.
		/// </summary>
		public TValue Replace( TKey key, TValue value)
		{
			object previous	=	this[ key]	;
			this[ key]	=	value	;
			TValue old ;
			old	=	previous	==	null	?	default(TValue)	:	(TValue)previous	;
			TValue result ;
			result	=	old	;
			return result	;
		}

		/// <summary>
		/// Removes the key and returns its former value, mapping absence to default(TValue) as
		/// Replace does; removing a missing key changes nothing.
		/// </summary>
		public TValue Extract( TKey key)
		{
			object previous	=	this[ key]	;
			this.Remove( key)	;
			TValue old ;
			old	=	previous	==	null	?	default(TValue)	:	(TValue)previous	;
			TValue result ;
			result	=	old	;
			return result	;
		}

		public int CountEntries()
		{
			int count	=	this.Count	;
			return count	;
		}


		/// <summary>
		/// Wraps a snapshot of the keys: the ArrayList constructor copies them, so later changes to
		/// the table do not show up in the returned KeyList.
		/// </summary>
		public IHolder GetKeyCollection()
		{
			ArrayList	keys	=	new   ArrayList
				( this.Keys)	;
			IHolder holder ;
			holder	=	new KeyList
				( keys)	;
			IHolder result ;
			result	=	holder	;
			return result	;
		}


		/// <summary>
		/// Copies into a new List and casts each entry, so a key of the wrong type throws
		/// InvalidCastException here rather than when it was inserted; GetValueList does the same
		/// for values.
		/// </summary>
		public ICollection< TKey> GetKeyList()
		{
			List< TKey> list
				=	new List< TKey>() ;
			foreach( object key in
				this.Keys )
			{
				list.Add( (TKey)key)	;
			}
			ICollection< TKey> result ;
			result	=	list	;
			return result	;
		}

		public ICollection< TValue> GetValueList()
		{
			List< TValue> list
				=	new List< TValue>() ;
			foreach( object value in
				this.Values )
			{
				list.Add( (TValue) value ) ;
			}
			ICollection< TValue> result ;
			result	=	list	;
			return result	;
		}


		/// <summary>
		/// Copies every entry into a fresh table. The objects themselves are shared, not
		/// duplicated, and the copy is always a plain TypedHashtable, so cloning a ColumnValueCache
		/// returns the base type.
		/// </summary>
		public override object Clone()
		{
			TypedHashtable< TKey, TValue> result =
				new TypedHashtable< TKey, TValue>() ;
			System.Collections.IDictionaryEnumerator entries
				=	this.GetEnumerator()	;
			while( entries.MoveNext())
			{
				result.Add( entries.Key, entries.Value)	;
			}
			return	result	;
		}
	}

	/// <summary>
	/// Caches SqlValue results per column, keyed case-insensitively by table alias and column name;
	/// Find and Store take syncLock around their lookups and writes.
	/// </summary>
	internal class ColumnValueCache: TypedHashtable< string, SqlValue>
	{
		/// <summary>
		/// Static, so one lock is shared by every ColumnValueCache instance rather than one lock
		/// per cache.
		/// </summary>
		private static object syncLock = new object ()	;

		/// <summary>
		/// Lowercasing makes lookups ignore case: alias "T1" with MN() "Amount" gives the key
		/// "t1-&gt;amount", and so do "t1" with "AMOUNT".
		/// </summary>
		private static string BuildKey( IColumnNode column )
		{
			string key	= column.GetTableAlias () + "->" + column.MN()  ;
			string lowered	= key.ToLower ()	;
			return	lowered	;
		}

		/// <summary>
		/// Returns null both for a null column and for a column with no entry, so callers cannot
		/// tell these cases from a stored null value.
		/// </summary>
		public SqlValue Find( IColumnNode column)
		{
			SqlValue result ;
			lock( syncLock )
			{
				if( column == null )
				{
					return null	;
				}
				string key	= BuildKey ( column )	;
				result =
					ContainsKey( key) ?
					Get( key) :
					null	;
			}
			return result	;
		}

		/// <summary>
		/// A null column is ignored; otherwise the value replaces any earlier one for the same
		/// alias and column key.
		/// </summary>
		public void Store( IColumnNode column, SqlValue value)
		{
			lock( syncLock )
			{
				if( column == null )
				{
					return	;
				}
				string key	= BuildKey( column )	;
				this.Replace( key, value)	;
			}
		}

		public bool HasEntries()
		{
			bool result	=	CountEntries() > 0	;
			return	result	;
		}
	}

	/// <summary>
	/// One comparison between the operands g() and O() of the criteria oy(). The same object tests
	/// rows in memory through its evaluator and emits filter text through BuildSql.
	/// </summary>
	internal class CriteriaCondition : CriteriaExpressionBase, IColumnNode, ICollectionBase
	{
		/// <summary>
		/// Operator read from the criteria; it drives the evaluator choice as well as the IN and
		/// null-check tests.
		/// </summary>
		private ComparisonType comparisonType	;
		/// <summary>
		/// Chosen once in the constructor and given its context in Visit.
		/// </summary>
		private CriteriaCondition.ComparisonEvaluator   evaluator ;
		/// <summary>
		/// A non-null join disables the skip in Visit and is the only source of GetTableAlias.
		/// </summary>
		private SqlJoin  join ;
		/// <summary>
		/// Combined with the base class flag in IsNegated.
		/// </summary>
		private bool     negated ;
		/// <summary>
		/// True for operators that compare against a value. It stays false for IS, IS NOT,
		/// subselect conditions and unlisted operators, and it gates constant and alias rewriting
		/// in BuildSql.
		/// </summary>
		private bool     needsValue = false ;

		/// <summary>
		/// The subselect test runs first, so a SqlConditionInSelect criteria gets
		/// InSubqueryEvaluator whatever its operator. EQUAL and CONTAINS share EqualEvaluator, and
		/// any operator not listed falls to DefaultEvaluator.
		/// </summary>
		public CriteriaCondition( SqlCriteria  criteria,
				    IColumnNode     column,
				    SqlJoin join,
				    bool    negated ):
			base( criteria.GetOperatorAsString(),
				  column,
				  criteria	)
		{
			comparisonType	= criteria.GetOperator ()	;
			this.join	= join			;
			this.negated	= negated			;

			ComparisonType op = comparisonType	;

			if( IsConditionInSelect())
			{
				evaluator	= new  InSubqueryEvaluator()	;
			}
			else
			if( op.Equals(
					ComparisonType.EQUAL ) ||

				op.Equals(
					ComparisonType.CONTAINS	)
				)
			{
				evaluator	=	new EqualEvaluator()	;
				needsValue = true		;
			}
			else
			if( op.Equals(
					ComparisonType.BIGGER))
			{
				evaluator	= new GreaterThanEvaluator()	;
				needsValue = true		;
			}
			else
			if( op.Equals(
					ComparisonType.BIGGER_EQUAL))
			{
				evaluator	= new GreaterOrEqualEvaluator()	;
				needsValue = true		;
			}
			else
			if( op.Equals(
					ComparisonType.SMALLER ))
			{
				evaluator	=	new LessThanEvaluator()	;
				needsValue = true		;
			}
			else
			if( op.Equals(ComparisonType.SMALLER_EQUAL) )
			{
				evaluator	=	new LessOrEqualEvaluator()	;
				needsValue = true		;
			}
			else
			if( op.Equals(ComparisonType.NOT_EQUAL))
			{
				evaluator	= new NotEqualEvaluator()	;
				needsValue = true		;
			}
			else
			if( op.Equals(ComparisonType.IS) )
			{
				evaluator	= new IsNullEvaluator()	;
			}
			else
			if( op.Equals(ComparisonType.IS_NOT) )
			{
				evaluator	= new IsNotNullEvaluator()	;
			}
			else
			if( op.Equals(ComparisonType.LIKE) )
			{
				evaluator	= new LikeEvaluator()	;
				needsValue = true		;
			}
			else
			if( op.Equals(ComparisonType.IN) )
			{
				evaluator	= new InEvaluator()	;
				needsValue = true		;
			}
			else
			if( op.Equals(ComparisonType.NOT_IN) )
			{
				evaluator	= new NotInEvaluator()	;
				needsValue = true		;
			}
			else
			{
				evaluator	= new DefaultEvaluator()	;
			}
		}

		public bool NeedsValue()
		{
			bool result	=	needsValue	;
			return	result	;
		}

		public override SqlJoin GetJoin()
		{
			SqlJoin	result	=	join	;
			return result	;
		}


		public ComparisonType GetComparisonType()
		{
			ComparisonType result	= comparisonType ;
			return result ;
		}

		/// <summary>
		/// Tests the criteria type, not the operator, so it holds for any operator on a
		/// SqlConditionInSelect.
		/// </summary>
		public bool IsConditionInSelect()
		{
			bool result	=	oy() is SqlConditionInSelect ;
			return result	;
		}

		public bool IsInOperator()
		{
			bool result	=	comparisonType == ComparisonType.IN	;
			return result	;
		}

		/// <summary>
		/// True for IS and IS NOT only; BuildSql uses it to withdraw the handled flag for tables
		/// missing from context.dI().
		/// </summary>
		public bool IsNullCheck()
		{
			bool result	=	comparisonType	==	ComparisonType.IS	||
				            comparisonType	==	ComparisonType.IS_NOT	;
			return result	;
		}

		/// <summary>
		/// Order matters: base.Visit runs first, then the evaluator is initialized with the builder
		/// context and both operands. LikeEvaluator compiles its pattern here, so its Match depends
		/// on Visit having run.
		/// </summary>
		public override void Visit( IRowSetBuilder builder)
		{
			base.Visit( builder )	;

			evaluator.Initialize( builder.Ct(), g(), O())	;

			bool skip ;

			// A condition whose operand answers CX() is marked Skipped only when it is neither
			// joined nor negated; a join or a negation keeps it live.
			skip		=	(g().CX() || O().CX())	&&
						!HasJoin() && !IsNegated()			;

			if( skip )
			{
				Mt( MatchState.Skipped )	;
			}
		}

		/// <summary>
		/// Every operator claims to be evaluable; DefaultEvaluator still answers MatchState.C for
		/// unlisted ones.
		/// </summary>
		public override bool CanEvaluate()
		{
			bool result	= true		 		;
			return result	;
		}

		public override bool IsNegated()
		{
			bool result	= base.IsNegated() || negated 	;
			return result ;
		}

		public override bool HasJoin()
		{
			bool result	= join	!= null || base.HasJoin() ;
			return result ;
		}

		/// <summary>
		/// Null when there is no join or the join has no table; otherwise the alias of the join's
		/// table.
		/// </summary>
		public override string GetTableAlias()
		{
				string result	=
					join == null                   ?
					null			            :
					join.GetTable()== null         ?
					null :
					join.GetTable().GetAlias() ;
				return result ;
		}

		/// <summary>
		/// Tries the specialised paths first (subselect rows, literal IN lists) and falls back to
		/// rendering the criteria itself. State ends as null when handled, true when not, and false
		/// on the IN (NULL) fallback or when constant substitution yields null.
		/// </summary>
		internal FilterGroup BuildSql( QueryScope     scope,
						bool    handled,
					    SqlTable table,
					    ColumnAliasMap aliases,
					    ExpressionSet constants,
					    ICommandContext context	)
		{
			// A null check counts as handled only for tables listed in context.dI(); for any other
			// table it is rendered as unhandled.
			if( handled == true &&
				IsNullCheck()       &&
				!context.dI().Contains(table)	)
			{
				handled = false ;
			}

			// Starting state is null if handled, true otherwise; later branches may overwrite both
			// handled and state.
			bool?    state = handled == true? (bool?)null:true ;

			if( IsConditionInSelect())
			{
				IJoinNode left	= g()	;
				IJoinNode right	= O()	;

				// Column IN (subquery) case, which applies only when the left column's table alias
				// matches table under NameComparer.u.
				if( (right is ISubqueryTable) &&
					(left is ISqlColumnNode)   )
				{
					if( NameComparer.u( ((ISqlColumnNode)left).oe().
						GetAlias(), table.GetAlias()))
					{
						// When the condition is already handled and scope.T() holds, it is only
						// marked Skipped and then falls through to the generic rendering below.
						if( handled && scope.T())
						{
							Mt( MatchState.Skipped )	;
						}
						else
						if( MV(
							scope.J(
							OperationRank.Where)) == false)
						{
							// Taking this branch makes the condition handled with state null,
							// unless the subquery supplies no IN text.
							handled	= true	 ;
							state =	null	;

							SqlExpression[] columns =
							new SqlExpression[] {
								((SqlCriteria)oy()).GetLeft()
							}	;

							Object reference	=	scope.B(oy())		;

							// With a QueryReference answering H(), the subquery rows become
							// explicit value-list criteria. An empty row set makes
							// BuildValueListCriteria return null, and the code then falls through
							// to the subquery's own IN text.
							if( (reference is QueryReference) &&
								((QueryReference)reference).H())
							{
								ItemList< ItemList< SqlExpression> > rows
									= ( (ISubqueryTable)right ).w()		;

								FilterGroup group =
									BuildValueListCriteria( (QueryReference)reference,
										columns,
										rows,
										handled,
										state)				;
								if( group != null)
								{
									return	group				;
								}
							}

							string inClause
								=	((ISubqueryTable)right).n()	;
							// Without IN text the filter becomes the literal IN (NULL) with state
							// false.
							if( inClause == null)
							{
								state = false ;
								inClause = "IN (NULL)"	;
							}

							StringBuilder builder
								=	new StringBuilder() ;
							// The text is the rendered left expression, a space, then the IN
							// clause, e.g. the column followed by "IN (NULL)".
							builder.Append( SqlBuilder.CreateBuilder().BuildExpr(columns [0]));
							builder.Append( " ").Append( inClause)	;
							return new  FilterGroup(	handled,
												builder.ToString(),
												state, null)	;
						}
					}
				}
				else
				if( (right is IValueListSource) &&
					(right is ISubqueryTable) &&
					(left is ValueListSource)   )
				{
					// Tuple form: the left side supplies columns for this table through F(table).
					// A null result or an empty row set skips this path and leaves the generic
					// rendering.
					SqlExpression[] columns =
						((ValueListSource)left).F( table)	;

					if( columns != null )
					{
						ItemList< ItemList< SqlExpression> > rows
							= ((ISubqueryTable)right).w()	;
						// A fresh QueryReference built with -1 is used instead of the scope
						// lookup; its F() and p() decide batching.
						FilterGroup group =
							BuildValueListCriteria( new QueryReference( QueryReference.ly.jk,-1),
								columns, rows, handled, state)	;
						if( group != null)
						{
							return	group	;
						}
					}
				}
			}
			else
			{
				// Literal IN list: each expression on the right becomes a one-element row, so "x
				// IN (1, 2, 3)" yields three rows, each matched against the single column x.
				if( IsInOperator())
				{
					Object reference	=	scope.B( oy()) ;
					if( (reference is QueryReference) &&
						((QueryReference)reference).H())
					{
						SqlExpression rightExpr =
							((SqlCriteria)oy()).GetRight() ;

						if (rightExpr is SqlExpressionList )
						{

							SqlExpression left =
								( (SqlCriteria)oy()).GetLeft()	;
							SqlExpression[] columns =
							new SqlExpression[] { left }	;

							SqlExpression[] values
							= ( (SqlExpressionList) rightExpr ).GetExprList ()	;

							ItemList< ItemList< SqlExpression> > rows
								= new ItemList< ItemList< SqlExpression> >	() ;

							foreach ( SqlExpression value in values )
							{
								ItemList< SqlExpression>
								row	=	new ItemList< SqlExpression>()	;

								row.Add ( value )	;
								rows.Add ( row)	;
							}

							FilterGroup group =
								BuildValueListCriteria( (QueryReference) reference,
									columns, rows, handled, state)	;
							if( group != null)
							{
								return	group	;
							}
						}
					}
				}
			}

			// Generic path: for an unhandled value comparison, constants are substituted first,
			// then column aliases are applied. Any rewrite marks the condition handled, with state
			// false when substitution produced null.
			SqlCriteria criteria	= (SqlCriteria)oy()	;
			if( handled == false &&
				NeedsValue()				   )
			{
				criteria	=	SubstituteConstants( criteria, constants )	;
				criteria	=	ApplyAliases( criteria, aliases )	;
				// A result distinct from oy() means a rewrite happened; getting the unchanged
				// object back leaves handled false.
				if( criteria != oy() )
				{
					handled	= true	;
					state =	criteria != null?
						(bool?)null :
						false	;
				}
			}

			return new  FilterGroup(	handled,
								SqlBuilder.CreateBuilder().BuildCriteria( criteria ),
								state, BuildColumnMapping( aliases, context ) ) ;
		}

		/// <summary>
		/// An operand is replaced by its constant when its node is in constants and is an
		/// ISubqueryOperand. The value comes from MP(null) and is wrapped in a SqlValueExpression
		/// built from MQ() and Md().
		/// </summary>
		private SqlCriteria SubstituteConstants( SqlCriteria criteria, ExpressionSet constants )
		{
			SqlExpression leftExpr = criteria.GetLeft() ;
			SqlExpression rightExpr  = criteria.GetRight() ;
			ComparisonType op	=	criteria.GetOperator() ;
			IJoinNode       left = g() ;
			if( constants.Contains ((IColumnNode)left) && left is ISubqueryOperand)
			{
				IObjectNode value = ((IColumnNode)left).MP( null )	;
				if( value.MA())
				{
					// If either substituted value answers MA(), the whole rewrite is abandoned and
					// null is returned.
					return null	;
				}

				leftExpr	= new  SqlValueExpression (
						new  SqlValue(value.MQ(),
						              value.Md(),null))	;
				// Clearing criteria signals that a new SqlCriteria must be built from the possibly
				// replaced sides. For example, substituting only the left gives new
				// SqlCriteria(valueExpr, op, original right).
				criteria = null ;
			}

			IJoinNode right	=	O()		;
			if( constants.Contains ( (IColumnNode)right) && right is ISubqueryOperand)
			{
				IObjectNode value = ((IColumnNode)right).MP( null ) ;
				if( value.MA())
				{
					return null	;
				}
				rightExpr	=	new  SqlValueExpression(
						new SqlValue(value.MQ(), value.Md(),
						             null))	;
				criteria = null	;
			}

			// Returns the original object when nothing was substituted, which lets BuildSql detect
			// a rewrite by comparing with oy().
			SqlCriteria result	=	criteria != null ? criteria :
				new SqlCriteria( leftExpr, op, rightExpr ) ;
			return result ;
		}

		/// <summary>
		/// Both sides must map: if MapColumn returns null for either side, the criteria is returned
		/// unchanged, and a null or empty map skips mapping entirely.
		/// </summary>
		private SqlCriteria ApplyAliases( SqlCriteria criteria,
			                   ColumnAliasMap aliases	)
		{
			if( criteria == null )
			{
				return null ;
			}
			if( aliases == null || aliases.Size() == 0 )
			{
				return criteria ;
			}

			SqlExpression leftExpr = MapColumn( g(),
				criteria.GetLeft() ,
				aliases )	;
			if( leftExpr == null )
			{
				return	criteria	;
			}

			SqlExpression rightExpr	 = MapColumn( O(),
				criteria.GetRight(),
				aliases	 )	;
			if( rightExpr == null) {
				return	criteria	;
			}
			return new SqlCriteria( leftExpr,
					criteria.GetOperator(), rightExpr	)	;
		}

		/// <summary>
		/// Returns null for non-column nodes and unmapped columns, and the original expression for
		/// a node answering MI(). Otherwise it returns a SqlGeneralColumn built from the mapped
		/// entry's oe() and oK(), so a mapped column compared with an MI() node rewrites only the
		/// column side.
		/// </summary>
		private SqlExpression MapColumn( IJoinNode node,
					             SqlExpression expression,
					             ColumnAliasMap aliases		)
		{
			if( ! (node is ISqlColumnNode	)	)
			{
				return null		;
			}
			if( ( (IColumnNode)node).MI())
			{
				return expression		;
			}

			ISqlColumnNode column = (ISqlColumnNode)node		;

			if( !aliases.ContainsKey( column ))
			{
				return null		;
			}

			ISqlColumnNode alias	= aliases.Lookup( column )	;

			return new  SqlGeneralColumn (alias.oe(),
			                              alias.oK()	)	;
		}

		/// <summary>
		/// Builds one IN criteria whose left side is the column list and whose right side holds one
		/// SqlExpressionList per row, then appends it as a single FilterCriteria carrying handled
		/// and state.
		/// </summary>
		private void AddInCriteria( ItemList< FilterCriteria>   filters,
						ItemList< ItemList< SqlExpression> > rows,
						SqlExpression[] columns,
						bool            handled,
						bool? state	)
		{
			SqlExpressionList[] lists =
				new  SqlExpressionList[rows.MW() ]	;

			for( int i = 0;
				i < rows.MW() ;
				i++							 )
			{
				ItemList< SqlExpression>
					row = rows.sV( i )	;
				SqlExpression[] values =
				row.H( typeof( SqlExpression))   	;
				lists [ i ]	=	new  SqlExpressionList
				( values )			;
			}

			SqlExpressionList valueList	=
				new  SqlExpressionList( lists	)	;
			SqlExpressionList columnList	=
				new  SqlExpressionList(columns ) ;

			SqlCriteria inCriteria	=	new  SqlCriteria(
					(SqlExpression)columnList,
					ComparisonType.IN,
					(SqlExpression)valueList ) ;

			filters.Add (

				new FilterCriteria(
					handled,
					SqlBuilder.CreateBuilder().
					BuildCriteria( inCriteria ),
					state,
					true,
					null	) ) ;
		}

		/// <summary>
		/// Returns null for a null or empty row set so callers fall back. Otherwise reference.F()
		/// selects batched IN filters or one AND-chained equality filter per row.
		/// </summary>
		private FilterGroup BuildValueListCriteria( QueryReference        reference,
					   SqlExpression[] columns,
					   ItemList< ItemList< SqlExpression> >  rows,
					   bool           handled,
					   bool? state	)
		{
			if( rows == null || rows.MW() == 0 )
			{
				return null ;
			}

			ItemList< FilterCriteria> filters = new  ItemList< FilterCriteria>() ;


			// Rows accumulate in batch; whenever batch.MW() equals reference.p(), the batch is
			// flushed as one IN filter and cleared.
			if( reference.F())
			{
				ItemList< ItemList< SqlExpression> >
					batch	=	new  ItemList< ItemList< SqlExpression> >() ;
				using( ItemEnumerator< ItemList< SqlExpression> > rowEnumerator = rows.c())
				{
					while( rowEnumerator.MoveNext())
					{
						batch.Add ( rowEnumerator.Current)	;
						if( batch.MW() == reference.p())
						{
							AddInCriteria( filters, batch, columns, handled, state)	;
							batch.Clear ()			;
						}
					}
				}

				// Flushes the rows left after the last full batch as a final filter so they are
				// not dropped.
				if( batch.MW() > 0 )
				{
					AddInCriteria( filters, batch, columns, handled, state)	;
				}
			}
			else
			{
				// Per-row form: column k is paired with row.sV(k), e.g. columns [a, b] give a
				// EQUAL sV(0) AND b EQUAL sV(1). The loop follows row.MW(), so columns must have
				// at least that many entries.
				using( ItemEnumerator< ItemList< SqlExpression> > rowEnumerator = rows.c())
				{
					while( rowEnumerator.MoveNext())
					{
						ItemList< SqlExpression> row = rowEnumerator.Current ;
						SqlExpression      value = row.sV( 0 )  ;
						SqlExpression column = columns [ 0 ]  ;

						SqlConditionNode condition
							= new  SqlCriteria(
							      column, ComparisonType.EQUAL, value) ;
						for( int k = 1;
								 k < row.MW() ; k++)
						{
							value = row.sV( k )	;
							column = columns [ k ]	;

							SqlCriteria equality =
								new  SqlCriteria(
								column, ComparisonType.EQUAL, value ) ;
							condition	=
								new SqlCondition(
									condition,
									SqlLogicalOperator.And,
									equality  )	;
						}

						filters.Add( new  FilterCriteria( handled,
										SqlBuilder.CreateBuilder().
										BuildCriteria( condition ), state,
										true, null )) ;
					}
				}

			}

			return new FilterGroup( filters )  ;
		}

		/// <summary>
		/// Produces a mapping only when context.dV().H() holds and both operands are column nodes,
		/// one of which answers MI() and is not a wildcard. That operand becomes the sort key value
		/// and the other becomes the mapped column.
		/// </summary>
		private ColumnMapping BuildColumnMapping( ColumnAliasMap aliases, ICommandContext context)
		{
			if( context.dV().H() == false)
			{
				return null	;
			}

			ISqlColumnNode valueNode = null	;
			ISqlColumnNode columnNode = null	;

			if( (g() is ISqlColumnNode) &&
				(O() is ISqlColumnNode))
			{
				ISqlColumnNode leftColumn	= (ISqlColumnNode)g()	;
				ISqlColumnNode rightColumn	= (ISqlColumnNode)O()	;

				// The right side is tested first, so when both sides qualify the right one is
				// taken as the value.
				if( ((IColumnNode)rightColumn).MI() &&
					!(rightColumn is IWildcardColumn) )
				{
					columnNode = leftColumn	;
					valueNode = rightColumn	;
				}
				else
				if( ((IColumnNode)leftColumn).MI() &&
					!(leftColumn is IWildcardColumn) )
				{
					columnNode = rightColumn	;
					valueNode = leftColumn	;
				}
			}

			if( valueNode != null )
			{
				OrderByItem item =
					new  OrderByItem( new  ColumnSource2( valueNode ), comparisonType, SortDirection.Ascending)	;
				SortKeyList keys	=	new  SortKeyList()							;
				keys.Add( item )										;

				// The column side is swapped for its alias when the map has one; the value side is
				// kept as it is.
				if( aliases != null && aliases.ContainsKey(columnNode))
				{
					columnNode	= aliases.Lookup( columnNode )	;
				}

				return new  ColumnMapping(
							new  ColumnSource2( columnNode ),
							keys )  ;
			}
			else
			{
				return	null	;
			}
		}

		/// <summary>
		/// Both overrides route to the evaluator chosen in the constructor.
		/// </summary>
		protected override IObjectNode CompareValues( IObjectNode left, IObjectNode right )
		{
			IObjectNode result	=	evaluator.Evaluate( left, right )	;
			return	result	;
		}

		protected override IObjectNode Evaluate( IObjectNode left, IObjectNode right )
		{
			IObjectNode result	=	CompareValues( left, right )	;
			return	result	;
		}

		/// <summary>
		/// Used by ToRegexPattern to turn escaped brackets and caret back into regex syntax.
		/// </summary>
		static char EscapeChar	= '\\'	;
		/// <summary>
		/// Regex metacharacters to escape in LIKE text. Backslash is not in the set, so escapes
		/// such as \% reach ReplaceWildcard unchanged.
		/// </summary>
		static Regex SpecialChars =
			new Regex( "[\\{\\}\\(\\)\\[\\]\\.\\+\\*\\?\\^\\$\\|]")	;

		/// <summary>
		/// Evaluate answers MatchState.C when HasNullOperand is true, which by default means either
		/// operand answers MA(); otherwise it defers to the subclass Match. Subclasses override
		/// HasNullOperand to change which operands trigger that shortcut.
		/// </summary>
		abstract class ComparisonEvaluator
		{
			abstract protected MatchState Match( IObjectNode left, IObjectNode right )	;

			protected virtual bool HasNullOperand( IObjectNode left, IObjectNode right )
			{
				bool result	=
					left.MA() || right.MA ()	;
				return	result	;
			}

			public FillMode Evaluate( IObjectNode left, IObjectNode right)
			{
				FillMode result	;

				if( HasNullOperand (left, right ))
				{
					result	=	MatchState.C	;
				}
				else
				{
					result	=	Match ( left, right)	;
				}

				return	result	;
			}

			/// <summary>
			/// The only public route to OnInitialize, which does nothing unless overridden, as
			/// LikeEvaluator does.
			/// </summary>
			public void Initialize( ICommandContext  context,
						   IJoinNode  left,
						   IJoinNode  right	)
			{
				OnInitialize ( context, left, right)	;
			}

			public virtual void OnInitialize( ICommandContext  context,
							IJoinNode  left,
							IJoinNode  right	 )
			{
			}

		}

		/// <summary>
		/// Ordered comparisons all use Mj and return MatchState.Skipped when the relation holds,
		/// MatchState.m otherwise. For example, Mj returning 1 makes this class answer Skipped and
		/// LessThanEvaluator answer m.
		/// </summary>
		sealed class GreaterThanEvaluator : ComparisonEvaluator
		{
			protected override MatchState Match( IObjectNode left, IObjectNode right)
			{
				MatchState result	=
				left.Mj(right) > 0  ?
				MatchState.Skipped :
				MatchState.m	;
				return	result	;
			}
		}

		sealed class GreaterOrEqualEvaluator : ComparisonEvaluator
		{
			protected override MatchState Match( IObjectNode left, IObjectNode right)
			{
				MatchState result	=
				left.Mj( right) >= 0  ?
				MatchState.Skipped :
				MatchState.m	;
				return	result	;
			}
		}

		class EqualEvaluator : ComparisonEvaluator
		{
			protected override MatchState Match( IObjectNode left, IObjectNode right)
			{
				MatchState result	=
				left.Mj(right) == 0 ?
				MatchState.Skipped :
				MatchState.m	;
				return	result	;
			}
		}

		/// <summary>
		/// Inverse of EqualEvaluator: Mj equal to 0 gives m, anything else Skipped.
		/// </summary>
		class NotEqualEvaluator : ComparisonEvaluator
		{
			protected override MatchState Match( IObjectNode left, IObjectNode right)
			{
				MatchState result	=
				left.Mj(right) == 0 ?
				MatchState.m :
				MatchState.Skipped	;
				return	result	;
			}
		}

		sealed class LessThanEvaluator : ComparisonEvaluator
		{
			protected override MatchState Match( IObjectNode left, IObjectNode right)
			{
				MatchState result	=
				left.Mj(right) < 0 ?
				MatchState.Skipped :
				MatchState.m	;
				return	result	;
			}
		}

		sealed class LessOrEqualEvaluator : ComparisonEvaluator
		{
			protected override MatchState Match( IObjectNode left, IObjectNode right)
			{
				MatchState result	=
				left.Mj(right) <= 0 ?
				MatchState.Skipped :
				MatchState.m	;
				return	result	;
			}
		}

		/// <summary>
		/// Turns off the MA() shortcut so IS comparisons always go through EqualEvaluator.Match.
		/// </summary>
		sealed class IsNullEvaluator : EqualEvaluator
		{
			protected override bool HasNullOperand( IObjectNode left, IObjectNode right)
			{
				bool    result  = false	;
				return	result	;
			}
		}

		/// <summary>
		/// Turns off the MA() shortcut so IS NOT comparisons always go through
		/// NotEqualEvaluator.Match.
		/// </summary>
		sealed class IsNotNullEvaluator: NotEqualEvaluator
		{
			protected override bool HasNullOperand( IObjectNode left, IObjectNode right)
			{
				bool    result  = false	;
				return	result	;
			}
		}

		sealed class LikeEvaluator : ComparisonEvaluator
		{
			/// <summary>
			/// Compiles the pattern once per Visit from the right operand's Md() text. It throws
			/// when the right operand does not answer MI() or answers MA().
			/// </summary>
			public override void OnInitialize( ICommandContext  context,
							 IJoinNode  left,
							 IJoinNode  right	 )
			{
				if( ! ((IColumnNode)right).MI() ||
					   right.MA()   )
				{
					throw new Exception( "Absent LIKE pattern" ) ;
				}

				string likeText = right.Md().ToString()	;
				string regexText	= ToRegexPattern ( likeText )         	;

				// Matching ignores case and lets . cross newlines; ToRegexPattern anchors both
				// ends so the whole value must match.
				pattern = new Regex( regexText,
							RegexOptions.IgnoreCase |
							RegexOptions.Singleline )	;
			}

			/// <summary>
			/// Only the left operand is checked because the right one was already validated when
			/// the pattern was built.
			/// </summary>
			protected override bool HasNullOperand( IObjectNode left, IObjectNode right)
			{
				bool result = left.MA ()	;
				return	result	;
			}

			protected override MatchState Match( IObjectNode left, IObjectNode right ) {

				MatchState result =

					pattern.IsMatch( left.Md().ToString() ) ?
					MatchState.Skipped :
					MatchState.m	;
				return result	;
			}

			private string EscapeRegex( string text )
			{
				string result	= SpecialChars.Replace( text, "\\$0" )	;
				return result	;
			}

			/// <summary>
			/// Replaces the wildcard everywhere except after a backslash. There the backslash is
			/// dropped and the wildcard kept as a literal, and the method recurses on the text
			/// after each escaped occurrence.
			/// </summary>
			private string ReplaceWildcard( string text, string wildcard, string replacement)
			{
				int index = text.IndexOf ("\\" + wildcard) ;

				if( index >= 0)
				{
					string prefix	= text.Substring ( 0, index)	;
					string rest	=
					ReplaceWildcard ( text.Substring( index + 2), wildcard, replacement)	;

					return	prefix.Replace ( wildcard, replacement) + wildcard + rest	;
				}
				else
				{
					return text.Replace ( wildcard, replacement)	;
				}
			}

			/// <summary>
			/// Steps run in order: escape metacharacters, map % to .* and _ to ., then undo the
			/// escaping of [, ] and ^ so bracket classes work. For example, 50\%% becomes ^50%.*$
			/// and [ab]_ becomes ^[ab].$.
			/// </summary>
			private string ToRegexPattern( string text)
			{
				text	= EscapeRegex( text)	;
				text	= ReplaceWildcard ( text, "%", ".*")	;
				text	= ReplaceWildcard ( text, "_", "."  )	;

				text	= text.Replace ( EscapeChar + "[", "[")	;
				text	= text.Replace ( EscapeChar + "]", "]")	;
				text	= text.Replace ( EscapeChar + "^", "^")	;

				string result = "^" + text + "$"	;
				return	result	;
			}

			private  Regex pattern ;
		}

		/// <summary>
		/// HasNullOperand is off, so Match always runs: m when left answers MA() or is absent from
		/// the right set, Skipped when it is present.
		/// </summary>
		class InEvaluator : ComparisonEvaluator
		{
			protected override bool HasNullOperand(
					IObjectNode left, IObjectNode right )
			{
				bool result	=	false	;
				return	result	;
			}

			/// <summary>
			/// The right operand must be a KeyedRow or nothing matches. A KeyedRow on the left is
			/// compared as a whole via Co; a single value is checked item by item until one gives
			/// Mj of 0.
			/// </summary>
			virtual protected bool ContainsValue(
					IObjectNode left, IObjectNode right )
			{
				if(!(right is KeyedRow))
				{
					return false	;
				}

				if( left is KeyedRow )
				{
					return	((KeyedRow)left).Co( (KeyedRow)right) == 0	;
				}

				using( ItemEnumerator< IObjectNode> items =
					((KeyedRow)right).c() )
				{
					while( items.MoveNext())
					{
						if( items.Current.Mj(left) == 0 )
						{
							return	true	;
						}
					}
				}

				return	false	;
			}

			protected override MatchState Match( IObjectNode left, IObjectNode right)
			{
				MatchState result	=
				left.MA() || !ContainsValue( left, right )?
					MatchState.m :
					MatchState.Skipped	;
				return	result	;
			}
		}

		/// <summary>
		/// Keeps the IN matching of InEvaluator, but only a right operand answering MA()
		/// short-circuits to MatchState.C, and membership is delegated to IInSetTest.@do.
		/// </summary>
		sealed class InSubqueryEvaluator : InEvaluator
		{
			protected override bool HasNullOperand( IObjectNode left,
				IObjectNode right)
			{
				bool result	= right.MA ()	;
				return	result	;
			}

			protected override bool ContainsValue( IObjectNode left,
				IObjectNode right)
			{
				bool result	= ((IInSetTest)right).@do( left )		;
				return	result	;
			}
		}

		/// <summary>
		/// Reverses membership but keeps a left answering MA() at m, so such a left gives m for
		/// both IN and NOT IN.
		/// </summary>
		sealed class NotInEvaluator : InEvaluator
		{
			protected override MatchState Match( IObjectNode left, IObjectNode right)
			{
				MatchState result	=
					  left.MA() || ContainsValue( left, right ) ?
					  MatchState.m : MatchState.Skipped ;
				return	result					;
			}
		}

		/// <summary>
		/// Fallback for unlisted operators; it answers MatchState.C whatever the operands are.
		/// </summary>
		sealed class DefaultEvaluator : ComparisonEvaluator
		{
			protected override MatchState Match( IObjectNode left, IObjectNode right) {

				MatchState result	= MatchState.C	;
				return	result	;
			}
		}

	}

	/// <summary>
	/// SortedDictionary with insert-or-overwrite and lookup helpers; ordering and key equality come
	/// from the comparer given to the constructor.
	/// </summary>
	internal class SortedMap<TKey, TValue> : SortedDictionary<TKey, TValue>
	{
		public SortedMap() { }
		public SortedMap( IComparer<TKey> comparer ) : base( comparer ) { }

		/// <summary>
		/// Remove then Add acts as insert-or-overwrite. Remove on a missing key does nothing, so
		/// Add never meets a duplicate.
		/// </summary>
		public void Replace( TKey key, TValue value )
		{
			this.Remove( key ) ;
			this.Add( key, value ) ;
		}

		/// <summary>
		/// Uses the indexer, so a missing key throws KeyNotFoundException; MapColumn and
		/// BuildColumnMapping check ContainsKey first.
		/// </summary>
		public TValue Lookup( TKey key )
		{
			TValue result = this[ key ] ;
			return result ;
		}

		public int Size()
		{
			int result = Keys.Count ;
			return result ;
		}

	}

	internal class ComparableSortedMap<TKey, TValue> : SortedMap<TKey, TValue>
	{
		public ComparableSortedMap() { }
		public ComparableSortedMap( IComparer<TKey> comparer ) : base( comparer ) { }
	}

	/// <summary>
	/// Maps a column to the column that replaces it. Through ColumnComparer, distinct column
	/// objects with matching oK() and table alias act as the same key.
	/// </summary>
	internal class ColumnAliasMap : ComparableSortedMap<ISqlColumnNode, ISqlColumnNode>
	{
		public ColumnAliasMap() : base( DefaultComparer ) { }

		static ColumnComparer DefaultComparer = new ColumnComparer() ;
		public sealed class ColumnComparer : IComparer< ISqlColumnNode>
		{
			public int Compare( ISqlColumnNode x, ISqlColumnNode y)
			{
				if( ((IColumnNode)x).MI () || ((IColumnNode)y).MI())
				{
					return -1 ;
				}

				// Names decide the order: oK() first, then the table alias from oe(), both
				// compared by NameComparer.x.
				int result	= NameComparer.x( x.oK (),	y.oK ())	;
				if( result != 0)
				{
					return	result	;
				}


				result	= NameComparer.x( x.oe().GetAlias(), y.oe().GetAlias())	;
				return	result	;
			}
		}
	}

	/// <summary>
	/// Operand nodes treated as constants; SubstituteConstants replaces any operand found here with
	/// its value.
	/// </summary>
	internal class ExpressionSet : HashSet< IColumnNode>
	{
	}

	internal class AssertHelper
	{
		public static void Assert( bool condition )
		{
			AssertMessage( condition, "Assertion" )	;
		}

		public static void AssertMessage( bool condition,
							  string message )
		{
		}

	}
}
