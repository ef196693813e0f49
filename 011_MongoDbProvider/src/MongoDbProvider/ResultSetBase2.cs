/*
 * Base for result sets that wrap an inner result set. Row count, current row and paging calls go
 * to the inner result set when it implements the matching interface, and otherwise give 0, -1 or
 * false. Subclasses fill columns, then call InitializeConverters to build one converter per
 * column. The ignoretypeerrors connection property is read at construction into ignoredTypes,
 * which IgnoresTypeErrors consults.
 */
using System;
using System.Data.Common;

using EvdeFen.Sql;

namespace MongoDbProvider
{
		internal abstract class ResultSetBase2 : ResultSetBase, IPageResult, La
		{
			protected internal bool closed;
			protected internal IDbSession session;
			protected internal EvdeFen.Sql.ILogger logger;
			/// <summary>
			/// Null until a subclass sets it; until then GetMetadata returns null and
			/// GetColumnCount asks the base instead.
			/// </summary>
			protected internal ColumnInfo[] columns;
			protected internal Pr[] converters;
			protected internal int[] ignoredTypes;

			protected internal ResultSetBase2(IDbSession session, IResultSet innerResultSet):base(innerResultSet)
			{
				this.closed = false;
				this.session = session;
				this.logger = session.GetLogger();

				// Any exception from reading or parsing the property is swallowed, so the result
				// set is still built.
				try
				{
					this.SetIgnoredTypeErrors(session.GetConnectionProperty("ignoretypeerrors"));
				}
				catch (Exception)
				{
				}
			}

			public override void Close() 
			{
				// After closing, GetMetadata returns null and GetColumnCount falls back to the
				// base.
				this.closed = true;
				this.columns = null;
				this.converters = null;
				this.ignoredTypes = null;
				base.Close();
			}

			public override ColumnInfo[] GetMetadata()
			{
				ColumnInfo[] result;

				result = columns;

				return result;
			}

			public override int GetColumnCount()
			{
				int result;

				if (this.columns != null)
				{
					result = this.columns.Length;
				}
				else
				{
					result = base.GetColumnCount();
				}

				return result;
			}

			public virtual int RowCount()
			{
				int result;

				// Without a row-counting inner result set the count is 0.
				if (this._innerRS is La)
				{
					result = ((La)this._innerRS).RowCount();
				}
				else
				{
					result = 0;
				}

				return result;
			}

			public override int GetRow()
			{
				// Takes the current row number from the inner result set, whatever its type; one
				// without row tracking gives -1.
				if (this._innerRS is ResultSetBase)
				{
					return ((ResultSetBase)this._innerRS).GetRow();
				}

				return -1;
			}

			public virtual bool SetIndexWithinPage(int index)
			{
				bool result;

				// Each paging call below is passed on only when the inner result set supports
				// paging; otherwise it returns false or 0, or does nothing for SetCacheSize.
				if (this._innerRS is IPageResult)
				{
					result = ((IPageResult)this._innerRS).SetIndexWithinPage(index);
				}
				else
				{
					result = false;
				}

				return result;
			}

			public virtual int GetRowsInPage()
			{
				int result;

				if (this._innerRS is IPageResult)
				{
					result = ((IPageResult)this._innerRS).GetRowsInPage();
				}
				else
				{
					result = 0;
				}

				return result;
			}

			public virtual void SetCacheSize(int size)
			{
				if (this._innerRS is IPageResult)
				{
					((IPageResult)this._innerRS).SetCacheSize(size);
				}
			}

			public virtual int GetCacheSize()
			{
				int result;

				if (this._innerRS is IPageResult)
				{
					result = ((IPageResult)this._innerRS).GetCacheSize();
				}
				else
				{
					result = 0;
				}

				return result;
			}

			public virtual bool MoveToFirstPage()
			{
				bool result;

				if (this._innerRS is IPageResult)
				{
					result = ((IPageResult)this._innerRS).MoveToFirstPage();
				}
				else
				{
					result = false;
				}

				return result;
			}

			public virtual bool NextPage()
			{
				bool result;

				if (this._innerRS is IPageResult)
				{
					result = ((IPageResult)this._innerRS).NextPage();
				}
				else
				{
					result = false;
				}

				return result;
			}

			public virtual bool IsPagingSupport()
			{
				bool result;

				if (this._innerRS is IPageResult)
				{
					result = ((IPageResult)this._innerRS).IsPagingSupport();
				}
				else
				{
					result = false;
				}

				return result;
			}

			// Parses the comma separated list of types whose conversion errors are ignored; "*" means all.
			public void SetIgnoredTypeErrors(String value)
			{
				// Reset first, so an empty or missing value leaves no type ignored.
				ignoredTypes = null;

				if (!StringUtil.IsEmpty(value))
				{
					// For a list such as a,b, each name becomes a type code via ColumnTypeInfo.w,
					// in order. A * entry anywhere replaces the whole list with an empty array,
					// meaning all types.
					String[] typeNames = StringUtil.te(value, ',');
					int i = 0;

					ignoredTypes = new int[typeNames.Length];

					while (i < typeNames.Length)
					{
						String typeName = typeNames[i];

						if (typeName.Equals("*"))
						{
							ignoredTypes = new int[0];
							break;
						}

						ignoredTypes[i] = ColumnTypeInfo.w(typeName);

						i++;
					}
				}
			}

			protected internal bool IgnoresTypeErrors(int dataType)
			{
				bool result;

				// Three states: null ignores nothing, an empty array ignores every type, and
				// otherwise only the listed codes match.
				if (ignoredTypes == null)
				{
					result = false;
				}
				else if (ignoredTypes.Length == 0)
				{
					result = true;
				}
				else
				{
					result = false;

					foreach (int ignoredType in ignoredTypes)
					{
						if (ignoredType == dataType)
						{
							result = true;
							break;
						}
					}
				}

				return result;
			}

			protected internal void InitializeConverters()
			{
				// columns must be set before this runs; converters[i] is built for columns[i], so
				// both arrays stay aligned.
				int count = columns.Length;
				ColumnInfo column = null;

				converters = new Pr[count];

				int i = 0;

				while (i < count)
				{
					column = columns[i];

					// Three data type codes take their converter from Ps.n and all other codes
					// from Px.c.
					switch (column.GetDataType())
					{
						case 5:
						case 6:
						case 17:
							converters[i] = Ps.n(session, column);
							break;
						default:
							converters[i] = Px.c(session, column);
							break;
					}

					i++;
				}
			}
		}

}
