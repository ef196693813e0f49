/*
 * Walks a sequence of query results from an IRowCollection. Each fetched batch is split into
 * segments of schema rows, which are marked by an "@isschema" key, followed by data rows.
 * OpenFirstResult must run first: it loads the first batch, takes a table name from the original
 * SQL, and builds the first inner result set. NextResult replaces the inner set with one built
 * from the next segment or query. Next also moves on to later queries by itself when the current
 * one runs dry. batch and batchPosition form one shared cursor that AdvanceBatch, ReadSchemaRows
 * and ReadDataRows all move forward.
 */
using System;
using System.Security.Cryptography;
namespace MongoDbProvider
{
	internal sealed class MultiResultSet : ResultSetBase2, EvdeFen.Sql.IMultipleResultSet
	{
		private IRowCollection rowSource;
		private ItemList<ResultRow> batch;
		private EvdeFen.Sql.SqlParser parser;
		private TableMetadata tableMetadata;
		private EvdeFen.Sql.SqlTable table;
		/// <summary>
		/// Stays -1 until the first AdvanceBatch call sets it to 0.
		/// </summary>
		private int batchPosition = -1;
		public MultiResultSet(IDbSession a, IRowCollection b, EvdeFen.Sql.SqlParser d) : base(a, null)
		{
			this.rowSource = b;
			this.parser = d;
		}
		public void OpenFirstResult()
		{
			this.AdvanceBatch();
			// This must come before CreateResultSet, which reads this.table for both the builder
			// and the schema lookup.
			this.table = MultiResultSet.ParseTable(this.parser);
			this._innerRS = this.CreateResultSet();
			bool a = (this._innerRS != null);
			if (a)
			{
				this.N = this._innerRS.GetMetadata();
			}
		}
		public bool NextResult()
		{
			bool a;
			bool b = (this._innerRS != null);
			if (b)
			{
				this._innerRS.Close();
				this._innerRS = null;
				this.N = null;
			}
			// AdvanceBatch keeps the current batch while it has unread rows, so the next result
			// can begin at a later schema segment in that same batch.
			this.AdvanceBatch();
			// A null batch means AdvanceQuery reported no further query.
			b = (this.batch == null);
			if (b)
			{
				a = false;
			}
			else
			{
				this._innerRS = this.CreateResultSet();
				this.N = this._innerRS.GetMetadata();
				a = true;
			}
			return a;
		}
		public bool IsSPResult()
		{
			bool a;
			bool b = (this._innerRS is EvdeFen.Sql.ISPResultSet);
			if (b)
			{
				a = true;
			}
			else
			{
				a = false;
			}
			return a;
		}
		public override bool Previous()
		{
			bool a = base.Previous();
			return a;
		}
		public override bool Next()
		{
			ItemList<ResultRow> a;
			bool b;
			bool d = (this._innerRS == null);
			if (d)
			{
				b = false;
			}
			else
			{
				d = this._innerRS.Next();
				if (d)
				{
					b = true;
				}
				else
				{
					// When the current result runs out and its batch is used up, following queries
					// are tried until one yields a data row; a batch opening with a schema row ends
					// this result so NextResult can pick it up.
					while (this.batch == null || this.batchPosition >= this.batch.MW())
					{
						d = this.rowSource.AdvanceQuery();
						if (!d)
						{
							break;
						}
						a = this.rowSource.Fetch();
						d = (a.MW() > 0);
						if (d)
						{
							this.SetBatch(a);
							d = (a.sV(0).lC("@isschema") != null);
							if (d)
							{
								b = false;
								return b;
							}
							// The metadata and table of the result already open are reused for the
							// new data rows, because no schema row preceded them.
							this._innerRS = new ResultSetBuilder(this.bby, null).B(this.tableMetadata, this.ReadDataRows(), this.table);
							d = this._innerRS.Next();
							if (d)
							{
								b = true;
								return b;
							}
						}
					}
					// Once the queries run out, the inner set is dropped, so later Next calls
					// return false at the null check.
					d = (this._innerRS != null);
					if (d)
					{
						this._innerRS.Close();
						this._innerRS = null;
					}
					b = false;
				}
			}
			return b;
		}
		public override bool Absolute(int a)
		{
			bool b = base.Absolute(a);
			return b;
		}
		public override void Close()
		{
			base.Close();
		}
		private void AdvanceBatch()
		{
			// The first call fetches without advancing. Later calls move to the next query only
			// when the current batch is used up. batchPosition is left unchanged when batch
			// becomes null.
			bool a = (this.batch == null);
			if (a)
			{
				this.batch = this.rowSource.Fetch();
				this.batchPosition = 0;
			}
			else
			{
				a = (this.batchPosition >= this.batch.MW());
				if (a)
				{
					a = this.rowSource.AdvanceQuery();
					if (!a)
					{
						this.batch = null;
					}
					else
					{
						this.batch = this.rowSource.Fetch();
						this.batchPosition = 0;
					}
				}
			}
		}
		private EvdeFen.Sql.IResultSet CreateResultSet()
		{
			ItemList<ResultRow> a = this.ReadSchemaRows();
			ItemList<ResultRow> b = this.ReadDataRows();
			ResultSetBuilder d = new ResultSetBuilder(this.bby, null);
			EvdeFen.Sql.IResultSet h;
			// A null schema list means the segment opens with data rows, so the metadata comes
			// from rowSource.GetInfo() instead.
			bool j = (a == null);
			if (j)
			{
				int f;
				this.tableMetadata = this.rowSource.GetInfo();
				j = this.tableMetadata.Y();
				if (j)
				{
					ListResultSet l = new ListResultSet(this.bby, null, b);
					f = -1;
					// A ListResultSet over the data rows is used whenever GetInfo's Y() is true,
					// with rows affected set to -1.
					l.SetRowsAffected(f);
					h = l;
				}
				else
				{
					h = d.B(this.tableMetadata, b, this.table);
				}
			}
			else
			{
				// Schema rows are turned into columns for the table name parsed from the SQL.
				EvdeFen.Sql.ColumnInfo[] o = ColumnResolver.GetColumnsFromSchema((EvdeFen.Sql.IDataConnection)this.bby, this.table.GetName(), a);
				this.tableMetadata = new TableMetadata(o);
				h = d.Y(this.parser, this.tableMetadata, b, this.table);
			}
			return h;
		}
		private void SetBatch(ItemList<ResultRow> a)
		{
			this.batch = a;
			this.batchPosition = 0;
			bool d = (this._innerRS != null);
			if (d)
			{
				// Any error from Close is ignored. The finally block still clears the reference,
				// so a failed close never leaves the old set attached.
				try
				{
					this._innerRS.Close();
				}
				catch (System.Exception)
				{
				}
				finally
				{
					this._innerRS = null;
				}
			}
		}
		private ItemList<ResultRow> ReadSchemaRows()
		{
			ItemList<ResultRow> a = null;
			ResultRow b;
			ItemList<ResultRow> result;
			// Collects consecutive schema rows and returns null when the row at the cursor is not
			// one. A row carrying "@start" opens a new group, so it ends the loop only when rows
			// are already collected. Example: rows [S@start, S, D, D, S@start, D] give two schema
			// rows here and then two data rows. The next call returns the second S@start on its
			// own.
			for (; this.batchPosition < this.batch.MW(); this.batchPosition++)
			{
				b = this.batch.sV(this.batchPosition);
				bool f = b.lC("@isschema") != null;
				if (!f)
				{
					break;
				}
				f = (a == null);
				if (f)
				{
					a = new ItemList<ResultRow>();
				}
				f = (b.lC("@start") != null);
				if (f)
				{
					f = (a.MW() > 0);
					if (f)
					{
						break;
					}
				}
				a.Add(b);
			}
			result = a;
			return result;
		}
		private ItemList<ResultRow> ReadDataRows()
		{
			ItemList<ResultRow> rows = new ItemList<ResultRow>();
			ResultRow b;
			ItemList<ResultRow> result;
			// The loop stops at the next schema row, leaving the cursor on it. The result is an
			// empty list, never null, when no data rows follow.
			for (; this.batchPosition < this.batch.MW(); this.batchPosition++)
			{
				b = this.batch.sV(this.batchPosition);
				bool f = b.lC("@isschema") != null;
				if (f)
				{
					break;
				}
				rows.Add(b);
			}
			result = rows;
			return result;
		}
		private static EvdeFen.Sql.SqlTable ParseTable(EvdeFen.Sql.SqlParser a)
		{
			EvdeFen.Sql.SqlTokenizer b = new EvdeFen.Sql.SqlTokenizer(a.GetOriginal());
			string[] d = ProcedureNameParser.n(b);
			// The third entry from ProcedureNameParser.n names the table. Otherwise a placeholder
			// table named DUMMY is used.
			bool h = d.Length >= 3;
			EvdeFen.Sql.SqlTable result;
			if (h)
			{
				result = new EvdeFen.Sql.SqlTable(d[2]);
			}
			else
			{
				result = new EvdeFen.Sql.SqlTable("DUMMY");
			}
			return result;
		}
	}
}
