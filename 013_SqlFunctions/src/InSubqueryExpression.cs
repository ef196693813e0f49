/*
 * Evaluates an IN subquery. The subquery must yield exactly one column; its non-null values are
 * gathered into a DistinctValueSet, and BuildInList turns that set into an IN (...) list of quoted
 * literals. DistinctValueSet is a sorted map used as a set; for type code 16 its keys are compared
 * by their formatted text. It also implements IComparableItem, so ReadValue can return the whole
 * set as one item.
 */
using System;
using System.Data;
using System.Collections.Generic;

using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class InSubqueryExpression : SubQueryNodeBase
	{
		internal InSubqueryExpression
		(
			SqlSubQueryExpression subQuery,
			string alias,
			ITreeNode parent,
			bool flag,
			IDataSession session,
			IDataConnection connection
		)
		: base( subQuery, alias, parent, flag, session, connection, true )
		{
		}

		protected override ExpressionNodeBase CloneWithSubQuery
		(
			SqlSubQueryExpression subQuery,
			string alias,
			ITreeNode parent,
			bool flag,
			IDataSession session,
			IDataConnection connection
		)
		{
			ExpressionNodeBase clone = new InSubqueryExpression( subQuery, alias, parent, flag, session, connection );
			
			return clone;
		}
		
		/// <summary>
		/// Accepts the result only when it has exactly one column; the row count is not checked
		/// here.
		/// </summary>
		protected override bool HasRows( IResultSet resultSet )
		{
			bool singleColumn = resultSet.GetColumnCount() == 1;
			
			return singleColumn;
		}
		
		protected override IComparableItem ReadValue( IResultSet resultSet )
		{
			ColumnInfo[] columns = resultSet.GetMetadata();

			// Type code 16 switches the set to compare by formatted text; each literal still
			// carries the column's own type.
			int dataType = columns[0].GetDataType();
			
			bool isString = dataType == 16;
			
			DistinctValueSet values = new DistinctValueSet( isString );

			IComparableItem result;

			while ( resultSet.Next() )
			{
				object value = resultSet.GetValue( 0 );

				// Null values are dropped, and repeated values are kept once.
				if ( value != null )
				{
					values.AddUnique( new LiteralValue( value, dataType ) );
				}
			}
			
			result = values;
			
			return result;
		}
		
		public string BuildInList()
		{
			// The cast relies on RunSubQuery returning the set built by ReadValue.
			DistinctValueSet values = (DistinctValueSet) RunSubQuery();

			if ( values.GetCount() == 0 )
			{
				return null;
			}
			
			TextBuilder builder = new TextBuilder();

			builder.Append( "IN (" );

			bool hasItems = false;
			
			// Keys come in the comparer's sort order. Empty items are skipped, and if every item
			// is empty, null is returned instead of an empty IN ().
			foreach ( IComparableItem item in values.Keys )
			{
				if ( item.IsEmpty() )
				{
					continue;
				}

				if ( hasItems )
				{
					builder.Append( ", " );
				}

				// Values are formatted with the secondary converter and single-quoted, with
				// embedded single quotes doubled. Example: formatted values a and b'c give IN
				// ('a', 'b''c').
				string literal = QueryExecutionContext.GetConverter( false ).FormatValue( item.GetItem() );

				builder.Append( "'" ).Append( literal == null ? null : literal.Replace( "'", "''" ) ).Append( "'" );

				hasItems = true;
			}

			if ( !hasItems )
			{
				return null;
			}

			builder.Append( ")" );

			return builder.ToString();
		}
	}
	
	#region DistinctValueSet class
	/// <summary>
	/// Distinct values kept as keys of a sorted map, all sharing one placeholder value. As an
	/// IComparableItem it returns fixed results: no item, no-op setters, compare 0, ordinal Other
	/// and data type -99.
	/// </summary>
	internal sealed class DistinctValueSet : ComparableSortedMap<IComparableItem, object>, IComparableItem
	{
		private bool normalizeStrings;
		private static object Placeholder = new object();
		
		public DistinctValueSet( bool normalizeStrings ) : base( new ValueComparer() )
		{
			this.normalizeStrings = normalizeStrings;
		}

		/// <summary>
		/// With normalization on, non-empty items are stored as a literal of their formatted text,
		/// so two values that format the same are kept once.
		/// </summary>
		public void AddUnique( IComparableItem item )
		{
			bool exists = ContainsConverted( item );
			
			if ( !exists )
			{
				if ( normalizeStrings && !item.IsEmpty() )
				{
					item = new LiteralValue( (object) QueryExecutionContext.GetConverter( false ).FormatValue( item.GetItem() ) );
				}
				Put( item, Placeholder );
			}
		}
		
		public bool ContainsConverted( IComparableItem item )
		{
			bool exists;
			
			// Applies the same conversion as AddUnique, so lookups compare like with like.
			bool keepItem = !normalizeStrings || item.IsEmpty();
			
			if ( !keepItem )
			{
				item = new LiteralValue( (object) QueryExecutionContext.GetConverter( false ).FormatValue( item.GetItem() ) );
			}
			
			exists = ContainsKey( item );
			
			return exists;
		}
		
		public object GetItem()
		{
			object result = null;

			return result;
		}

		public void SetRawValue( object value )
		{
		}
		
		public void SetTag( object tag )
		{
		}
		
		/// <summary>
		/// Empty here means the set holds no entries.
		/// </summary>
		public bool IsEmpty()
		{
			bool empty = GetCount() == 0;

			return empty;
		}
		
		public int CompareValue( IComparableItem other )
		{
			int result = 0;

			return result;
		}
		
		public int GetOrdinal()
		{
			int ordinal = Arithmetic.OrdinalKind.Other.ToOrdinal();

			return ordinal;
		}
		
		public int GetDataType2()
		{
			int dataType = -99;

			return dataType;
		}

		public sealed class ValueComparer : IComparer<IComparableItem>
		{
			public int Compare( IComparableItem a, IComparableItem b )
			{
				// Empty items sort before all others and equal each other; otherwise the items'
				// own CompareValue decides.
				int result = a.IsEmpty() ? ( b.IsEmpty() ? 0 : -int.MaxValue ) : ( b.IsEmpty() ? int.MaxValue : a.CompareValue( b ) );
				
				return result;
			}
		}
	}
	#endregion
}
