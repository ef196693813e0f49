/*
 * A generic tree node holding a value, a SQL statement and a list of child visitables. Visiting
 * passes children to the accumulator before this node and its value. Writing to a planner first
 * sends the table list and a chain count, then writes levels depth-first, then calls
 * planner.cD(true).
 */
using System;

using EvdeFen.Sql;
using RedshiftProvider;

namespace RedshiftProvider
{
	using System;

	using EvdeFen.Sql;

	internal abstract class QueryNode<T> : NodeBase<T>
	{
		private ObjectList2<IVisitable<T>> items;
		private SqlStatement statement;
		private T value;
		protected abstract void WriteLevel( int level, ISqlPlanner planner );
		protected QueryNode( T value, SqlStatement statement, IVisitable<T> parent ) : base ( parent )
		{
			items = new ObjectList2<IVisitable<T>>();
			this.statement = statement;
			this.value = value;
		}
		private SqlTable GetTable()
		{
			SqlTable table = StatementToTable( GetStatement() );
			return table;
		}
		protected T GetValue()
		{
			T result = this.value;
			return result;
		}
		
		
		public ObjectList2<IVisitable<T>> GetItems()
		{
			ObjectList2<IVisitable<T>> result = items;
			return result;
		}
		
		public SqlStatement GetStatement()
		{
			SqlStatement result = statement;
			return result;
		}
		protected int CountItems()
		{
			int count = 0;
			// Counts steps along the qT chain starting from this node, without counting this node
			// itself, so 0 means qT returned null at once.
			for ( IVisitable<T> node = qT(); node != null; node = node.qT() )
			{
				count++;
			}
			return count;
		}
		/// <summary>
		/// Any exception from ClearItems is swallowed, so an override that throws leaves the list
		/// in whatever state it reached.
		/// </summary>
		protected void TryClearItems()
		{
			try
			{
				this.ClearItems( items );
			}
			catch ( Exception ) 
			{
			}
		}
		protected virtual void ClearItems( ObjectList2<IVisitable<T>> list )
		{
			list.Clear();
		}
		protected override void Accept<TResult>( IAccumulator<TResult, T> accumulator )
		{
			using ( ListEnumerator<IVisitable<T>> enumerator = GetItems().K() )
			{
				while ( enumerator.MoveNext() )
				{
					IVisitable<T> node = enumerator.Current;
					node.qU<TResult>( accumulator );
				}
			}
			// Called after every child has been visited, so the accumulator sees nodes in
			// post-order.
			accumulator.YJ( this, GetValue() );
		}
		public void WriteTo( ISqlPlanner planner )
		{
			WriteTableList( planner );
			WriteLevels( 0, planner );
			planner.cD( true );
		}
		public void WriteTableList( ISqlPlanner planner )
		{
			ObjectList2<SqlTable> tables = CreateTableList( planner, GetStatement() );
			planner.Xb( CountItems(), tables );
		}
		/// <summary>
		/// Child QueryNodes are written at level + 1 before this node writes its own level, and
		/// other child types are skipped.
		/// </summary>
		private void WriteLevels( int level, ISqlPlanner planner )
		{
			using ( ListEnumerator<IVisitable<T>> enumerator = GetItems().K() )
			{
				while ( enumerator.MoveNext() )
				{
					IVisitable<T> node = enumerator.Current;
					if ( node is QueryNode<T> )
					{
						((QueryNode<T>) node).WriteLevels( level + 1, planner );
					}
				}
			}
			this.WriteLevel( level, planner );
		}
		protected virtual ObjectList2<SqlTable> CreateTableList( ISqlPlanner planner, SqlStatement statement )
		{
			ObjectList2<SqlTable> tables = new ObjectList2<SqlTable>();
			// GetTable reads the stored statement rather than the parameter, and a null table
			// yields an empty list.
			SqlTable table = GetTable();
			if ( table != null )
			{
				tables.Add( table );
			}
			return tables;
		}
		protected virtual SqlTable StatementToTable( SqlStatement statement )
		{
			SqlTable table = statement.GetTable();
			return table;
		}
		
	}
	
}
