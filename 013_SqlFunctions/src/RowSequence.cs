/*
 * Buffers rows either in plain list order or, when key columns are given, in a KeyIndex that
 * groups rows by a key built from them. In list mode NextRow returns rows in insertion order. In
 * keyed mode RewindTo picks the bucket whose key matches a given source row, and NextRow then
 * returns that bucket's rows. TryAddRow stores a row and reports whether the count is still below
 * capacity. KeyIndex converts key values across row and source column types so keys from both
 * sides can meet by hash code.
 */
using EvdeFen.Sql;
using System.Collections.Generic;

namespace SqlFunctions
{
	internal class RowSequence : ItemList<IRowCollection>
	{
		/// <summary>
		/// List-mode read position; keyed mode keeps its cursor in the current bucket instead.
		/// </summary>
		private int position = 0;
		/// <summary>
		/// Row count at which TryAddRow reports full; SetCapacity ignores values &lt;= 0.
		/// </summary>
		private int capacity = 1;
		private IRowPager pager = null;
		
		public RowSequence( ComparableSortedMap<IColumnNode, FlaggedList> keyColumns, ColumnInfo[] rowColumns, ColumnInfo[] sourceColumns )
		{
			// Null or empty key columns leave pager null, which selects list mode.
			bool noKeys = keyColumns == null || keyColumns.GetCount() <= 0;
			
			if ( !noKeys )
			{
				pager = new KeyIndex( keyColumns, rowColumns, sourceColumns );
			}
		}
		
		/// <summary>
		/// In keyed mode, selects the bucket matching row, or none. Position is reset in both
		/// modes, so list reads restart from the first row.
		/// </summary>
		public void RewindTo( IRowCollection row )
		{
			bool hasPager = pager != null;
			
			if ( hasPager )
			{
				pager.Remove( row );
			}
			
			position = 0;
		}
		
		public IRowCollection NextRow()
		{
			IRowCollection row;
			
			bool hasPager = pager != null;
			
			if ( hasPager )
			{
				row = pager.GetPage();
			}
			else if ( position + 1 <= CountItems() )
			{
				row = GetItem( position++ );
			}
			else
			{
				row = null;
			}
			
			return row;
		}

		/// <summary>
		/// Example: with capacity 3, after the third add the count is 3, which is not below 3, so
		/// false signals full. A null row is not stored and also returns false.
		/// </summary>
		public bool TryAddRow( IRowCollection row )
		{
			bool hasRoom;
			
			if ( row == null )
			{
				hasRoom = false;
			}
			else if ( pager != null )
			{
				pager.Add( row );
				
				hasRoom = pager.GetCount() < capacity;
			}
			else
			{
				Add( row );
				
				hasRoom = CountItems() < capacity;
			}
			
			return hasRoom;
		}

		public void SetCapacity( int value )
		{
			bool invalid = value <= 0;
			
			if ( !invalid )
			{
				capacity = value;
			}
		}
		
		public int GetCount()
		{
			int count = pager != null ? pager.GetCount() : CountItems();
			
			return count;
		}
		
		public override void Clear()
		{
			bool hasPager = pager != null;
			
			if ( hasPager )
			{
				// Pager buckets are cleared before the list's own items.
				pager.Clear2();
			}
			
			base.Clear();
		}
		
		#region KeyedRowBucket class
		/// <summary>
		/// row as value
		/// </summary>
		private sealed class KeyedRowBucket : ExpressionList, IKeyBucket
		{
			/// <summary>
			/// Starts at 0, not -1, so ResetCursor must run before the first MoveNextRow for row 0
			/// to be returned.
			/// </summary>
			private int cursor;
			/// <summary>
			/// Rows sharing this bucket's key; the key values themselves live in the base
			/// ExpressionList through AddValue.
			/// </summary>
			private ItemList<IRowCollection> rows = new ItemList<IRowCollection>();
			
			public KeyedRowBucket( int size ) : base( size )
			{
			}
			
			public void ResetCursor()
			{
				cursor = -1;
			}
			
			public IRowCollection MoveNextRow()
			{
				++cursor;
				
				IRowCollection row;
				
				bool inRange = cursor < rows.CountItems();
				
				if ( inRange )
				{
					row = rows.GetItem( cursor );
				}
				else
				{
					row = null;
				}
				
				return row;
			}
			
			public void AddRow( IRowCollection row )
			{
				rows.Add( row );
			}
			
			public void AddValue( IComparableItem value )
			{
				AddItem( value );
			}
			
			public override int GetHashCode()
			{
				int hash = base.GetHashCode();
				
				return hash;
			}
		}
		#endregion
		
		#region KeyIndex class
		/// <summary>
		/// Rows bucketed by the hash code of their key. Buckets are found by hash alone, and a
		/// bucket's stored key values are those of the first row that created it.
		/// </summary>
		private sealed class KeyIndex : TypedHashtable<int, IKeyBucket>, IRowPager
		{
			private ItemList<IColumnNode> keys;
			private ComparableSortedMap<IColumnNode, FlaggedList> keyColumns;
			private IKeyBucket currentBucket;
			
			private int[] rowOrdinals;
			private int[] rowTypes;
			private int[] sourceOrdinals;
			private int[] sourceTypes;
			
			/// <summary>
			/// Total rows added across all buckets, not the number of buckets.
			/// </summary>
			private int count = 0;
			
			public KeyIndex( ComparableSortedMap<IColumnNode, FlaggedList> keyColumns, ColumnInfo[] rowColumns, ColumnInfo[] sourceColumns )
			{
				ItemList<IColumnNode> keyList = new ItemList<IColumnNode>();
				
				foreach ( IColumnNode key in keyColumns.Keys )
				{
					keyList.Add( key );
				}
				
				keys = keyList;
				
				this.keyColumns = keyColumns;
				
				InitializeConversions( rowColumns, sourceColumns );
			}
			
			private void InitializeConversions( ColumnInfo[] rowColumns, ColumnInfo[] sourceColumns )
			{
				// Template rows hold one default value per column type, so key nodes can be
				// evaluated to learn each key value's ordinal and type.
				IRowCollection sourceTemplate = CreateTemplateRow( sourceColumns );
				
				IRowCollection rowTemplate = CreateTemplateRow( rowColumns );
				
				// The conversion arrays are still null here, so these keys are built without
				// conversion.
				IKeyBucket sourceKey = BuildSourceKey( sourceTemplate );
				
				IKeyBucket rowKey = BuildRowKey( rowTemplate );
				
				// The total number of source nodes across all key lists must equal the number of
				// keys.
				Assertions.Require( sourceKey.Count == rowKey.Count );
				
				int size = sourceKey.Count;
				
				rowOrdinals = new int[size];
				rowTypes = new int[size];
				sourceOrdinals = new int[size];
				sourceTypes = new int[size];
				
				for ( int index = 0; index < size; index++ )
				{
					IComparableItem sourceValue = sourceKey.GetItem( index );
					
					sourceOrdinals[index] = sourceValue.GetOrdinal();
					sourceTypes[index] = sourceValue.GetDataType2();
					
					IComparableItem rowValue = rowKey.GetItem( index );
					
					rowOrdinals[index] = rowValue.GetOrdinal();
					rowTypes[index] = rowValue.GetDataType2();
				}
			}
			
			private IRowCollection CreateTemplateRow( ColumnInfo[] columns )
			{
				IRowCollection row = new ExpressionList( 0 );
				
				foreach ( ColumnInfo column in columns )
				{
					IComparableItem value = Arithmetic.CreateForType( column.GetDataType() );
					
					row.AddItem( value );
				}
				
				IRowCollection result = row;
				
				return result;
			}
			
			private IKeyBucket BuildSourceKey( IRowCollection row )
			{
				KeyedRowBucket bucket = new KeyedRowBucket( 0 );
				int index = 0;
				
				foreach ( IColumnNode key in keys )
				{
					ItemList<ITreeNode> nodes = keyColumns.GetValue( key );
					
					foreach ( ITreeNode node in nodes )
					{
						IComparableItem value = node.GetValueFrom( row );
						
						// Source-side key values are converted to the row side's ordinal and type,
						// with every node of every key flattened in map order.
						if ( rowOrdinals != null )
						{
							value = Arithmetic.ConvertTo( value, rowOrdinals[index], rowTypes[index] );
							index++;
						}
						
						bucket.AddValue( value );
					}
				}
				
				IKeyBucket result = bucket;
				
				return result;
			}
			
			private IKeyBucket BuildRowKey( IRowCollection row )
			{
				KeyedRowBucket bucket = new KeyedRowBucket( 0 );
				int index = 0;
				
				foreach ( ITreeNode key in keys )
				{
					IComparableItem value = key.GetValueFrom( row );
					if ( sourceOrdinals != null )
					{
						// Row-side key values are converted to the source side's ordinal and type,
						// one per key.
						value = Arithmetic.ConvertTo( value, sourceOrdinals[index], sourceTypes[index] );
						index++;
					}
					
					bucket.AddValue( value );
				}
				
				IKeyBucket result = bucket;
				
				return result;
			}
			
			/// <summary>
			/// Indexes a row by its row-side key, reusing the bucket stored for an existing hash or
			/// storing the new one.
			/// </summary>
			public void Add( IRowCollection row )
			{
				IKeyBucket bucket = BuildRowKey( row );
				
				int hash = bucket.GetHashCode();
				
				bool exists = ContainsKey( hash );
				
				if ( !exists )
				{
					SetItem( hash, bucket );
				}
				else
				{
					bucket = GetItem( hash );
				}
				
				bucket.AddRow( row );
				
				count++;
			}
			
			/// <summary>
			/// Selects and rewinds the bucket for row's source-side key; no bucket is chosen when
			/// the index is empty or the hash is absent.
			/// </summary>
			public void Remove( IRowCollection row )
			{
				bool hasRows = GetCount() != 0;
				
				if ( !hasRows )
				{
					currentBucket = null;
					return;
				}
				
				IKeyBucket bucket = BuildSourceKey( row );
				
				int hash = bucket.GetHashCode();
				
				bool exists = ContainsKey( hash );
				
				if ( exists )
				{
					currentBucket = GetItem( hash );
					currentBucket.ResetCursor();
				}
				else
				{
					currentBucket = null;
				}
			}

			/// <summary>
			/// Returns the current bucket's next row, or null when there is no bucket or its rows
			/// are exhausted.
			/// </summary>
			public IRowCollection GetPage()
			{
				IRowCollection row;
				
				bool hasBucket = currentBucket != null;
				
				if ( !hasBucket )
				{
					row = null;
				}
				else
				{
					row = currentBucket.MoveNextRow();
				}

				return row;
			}

			public void Clear2()
			{
				foreach ( IKeyBucket bucket in Values )
				{
					bucket.Clear();
				}
				
				Clear();
				
				count = 0;
			}
			
			public int GetCount()
			{
				int result = count;
				
				return result;
			}
		}
		#endregion
	}
}
