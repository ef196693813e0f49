/*
 * Prepares and runs a column listing for one table. It resolves a TableInfo for the requested
 * name, copies index, type and path details from it into the request values, and can gather array
 * and period-notation columns. It then hands the request to ElasticMappingReader with itself as
 * the callback. Register stamps BaseSchemaName on the current item before pushing it. Table and
 * BaseSchemaName carry state from Apply into Register.
 */
using System;

using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class SysTableColumnsQuery : CommandBase, ITextSource, IRowHandler
	{
		public string GetText()
		{
			string schemaNames = "";
			return schemaNames;
		}

		/// <summary>
		/// Starts from the SchemaName request value and is then replaced by the resolved table's
		/// schema. Register adds it only when Xh is false for it.
		/// </summary>
		internal string BaseSchemaName = null;

		public void Apply(IScriptContext context)
		{
			this.o(context);
			string tableName;
			bool isView;
			IValueNode[] items;
			int count;
			// TableName is mandatory. When StringUtil.Xh holds for it, Apply throws before any
			// lookup.
			bool d0 = !StringUtil.Xh(this.d.GetValue("TableName"));
			if (!d0)
			{
				throw new LogException("SysTableColumns", "TableName is required to retrieve columns.");
			}

			tableName = this.d.GetValue("TableName").ToLower();
			d0 = StringUtil.Xh(this.d.GetValue("SchemaName"));
			if (!d0)
			{
				this.BaseSchemaName = this.d.GetValue("SchemaName");
			}

			// _all, any name containing '*', and a comma list whose comma is past the first
			// character become a synthetic VIEW in the Elasticsearch schema. For example, "logs-*"
			// is never passed to ListTableInfo.
			d0 = !tableName.Equals("_all") && tableName.IndexOf('*') < 0 && !(tableName.IndexOf(',') > 0);
			if (!d0)
			{
				this.Table = new EvdeFen.Sql.TableInfo("EvdeFen", "Elasticsearch", tableName, "VIEW", null, null, false, null);
			}
			else
			{
				// The lookup is skipped only when su of includeviews, default true, is false, a
				// schema name is given, and the data model, defaulting to DOCUMENT, is DOCUMENT.
				d0 = !StringUtil.su(this.d.GetValue("includeviews"), true) && !StringUtil.Xh(this.BaseSchemaName) && StringUtil.sR(this.d.GetValue("datamodel"), "DOCUMENT").ToUpper().Equals("DOCUMENT");
				if (!d0)
				{
					try
					{
						// Lookup failures are swallowed. Table stays null, which sends the code
						// down the no-table branches below.
						this.Table = DataConnectionHelper.ListTableInfo(this.cja, null, this.BaseSchemaName, tableName, true, false);
					}
					catch (Exception)
					{
					}
				}
			}

			// A dotted name such as "sales.orders", with the dot past the first character, may not
			// resolve to a table whose es_index equals it. In that case the table is rebuilt
			// through p and the request switches to the RELATIONAL data model.
			d0 = tableName.IndexOf('.') <= 0 || this.Table != null && tableName.Equals(this.Table.GetExtraInfo("es_index")
				.ToLower());
			if (!d0)
			{
				this.Table = this.p(tableName);
				this.d.SetValue("datamodel", "RELATIONAL");
			}

			isView = false;
			d0 = this.Table != null;
			if (d0)
			{
				this.BaseSchemaName = this.Table.GetSchemaName();
				d0 = !this.Table.GetTableType()
					.ToUpper()
					.Equals("VIEW");
				if (!d0)
				{
					isView = true;
				}

				// From Version6 on, the index goes into esindex, using es_index when the table has
				// one and the table name otherwise. Older versions put the table name into estype
				// instead.
				d0 = !(this.B >= ElasticsearchConnection2.Version6);
				if (!d0)
				{
					this.d.SetValue("schemaname", this.BaseSchemaName);
					d0 = StringUtil.Xh(this.Table.GetExtraInfo("es_index"));
					if (!d0)
					{
						this.d.SetValue("esindex", this.Table.GetExtraInfo("es_index"));
						this.d.SetValue("tablename", this.Table.GetTableName());
						this.d.SetValue("esjoinrelation", this.Table.GetExtraInfo("es_joinrelation"));
					}
					else
					{
						this.d.SetValue("esindex", this.Table.GetTableName());
					}
				}
				else
				{
					this.d.SetValue("estype", this.Table.GetTableName());
				}

				// These path values are copied whether or not the table has them set. The table's
				// excludepaths is stored as excludecolumnpaths.
				this.d.SetValue("jsonpath", this.Table.GetExtraInfo("jsonpath"));
				this.d.SetValue("parenttablename", this.Table.GetExtraInfo("parenttablename"));
				this.d.SetValue("parenttablepath", this.Table.GetExtraInfo("parenttablepath"));
				this.d.SetValue("excludecolumnpaths", this.Table.GetExtraInfo("excludepaths"));
			}
			else
			{
				// Without a TableInfo, the raw request values decide. From Version6, esindex takes
				// es_index or else TableName; before Version6, TableName goes into estype.
				d0 = !(this.B >= ElasticsearchConnection2.Version6);
				if (!d0)
				{
					d0 = StringUtil.Xh(this.d.GetValue("es_index"));
					if (!d0)
					{
						this.d.SetValue("esindex", this.d.GetValue("es_index"));
					}
					else
					{
						this.d.SetValue("esindex", this.d.GetValue("TableName"));
					}
				}
				else
				{
					this.d.SetValue("estype", this.d.GetValue("TableName"));
				}
			}

			if (isView)
			{
				d0 = StringUtil.su(this.d.GetValue("identifyarrays"), true);
				if (d0)
				{
					// Each discovered item may list several array columns and period-notation
					// columns. Each period-notation column is written together with the path at
					// the same index.
					items = this.T.GetItems(new ElasticsearchFieldDiscovery(), this.d);
					foreach (IValueNode item in items)
					{
						count = item.GetValueCount("arraycolumn");
						for (int x = 0; x < count; x++)
						{
							this.d.SetText("ArrayColumns", item.GetIndexedValue("arraycolumn", x));
						}

						count = item.GetValueCount("periodnotationcolumn");
						for (int x = 0; x < count; x++)
						{
							this.d.SetText("PeriodNotationColumn", item.GetIndexedValue("periodnotationcolumn", x));
							this.d.SetText("PeriodNotationPath", item.GetIndexedValue("periodnotationpath", x));
						}
					}
				}

				// isview TRUE is set only on the view path, before the mapping read. This object
				// is passed as the callback so that Register handles each row.
				this.d.SetValue("isview", "TRUE");
				this.T.CallWithCallback(new ElasticMappingReader(), this.d, this);
			}
			else
			{
				d0 = this.B < ElasticsearchConnection2.Version6;
				if (d0)
				{
					// Before Version6, non-view requests take esindex from BaseSchemaName.
					this.d.SetValue("esindex", this.BaseSchemaName);
				}

				d0 = StringUtil.su(this.d.GetValue("identifyarrays"), true);
				if (d0)
				{
					// Same array and period-notation gathering as the view path above.
					items = this.T.GetItems(new ElasticsearchFieldDiscovery(), this.d);
					foreach (IValueNode item in items)
					{
						count = item.GetValueCount("arraycolumn");
						for (int x = 0; x < count; x++)
						{
							this.d.SetText("ArrayColumns", item.GetIndexedValue("arraycolumn", x));
						}

						count = item.GetValueCount("periodnotationcolumn");
						for (int x = 0; x < count; x++)
						{
							this.d.SetText("PeriodNotationColumn", item.GetIndexedValue("periodnotationcolumn", x));
							this.d.SetText("PeriodNotationPath", item.GetIndexedValue("periodnotationpath", x));
						}
					}
				}

				this.T.CallWithCallback(new ElasticMappingReader(), this.d, this);
			}
		}

		public void Register(IValueNode node)
		{
			// The schema name is added only when Xh is false for it. The row is pushed either way.
			bool d0 = StringUtil.Xh(this.BaseSchemaName);
			if (!d0)
			{
				this.T.SetItemValue("BaseSchemaName", this.BaseSchemaName);
			}

			this.T.PushResult();
		}

		internal EvdeFen.Sql.TableInfo Table = null;
	}
}
