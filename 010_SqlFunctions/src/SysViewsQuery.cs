/*
 * Lists views for a catalog request once its guard checks pass. It may match each JsonSchemaParser
 * item against the TableInfo list from GetTables, giving one VIEW row per table that shares the
 * item's es_index. Without that list, it filters items by requested name the way SysTablesQuery
 * does. After the items, it always pushes a final _all view in the Elasticsearch schema.
 */
using System;

using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class SysViewsQuery : CommandBase, ITextSource
	{
		public string GetText()
		{
			string tableNames = "";
			return tableNames;
		}

		public void Apply(IScriptContext context)
		{
			this.o(context);
			bool isView = DataConnectionHelper.IsViewType(context);
			if (!isView)
			{
				return;
			}

			string dataModel;
			// The data model defaults to DOCUMENT and is uppercased for the comparisons below.
			dataModel = StringUtil.sR(this.cja.GetConnectionProperty("DataModel"), "DOCUMENT").ToUpper();
			isView = !StringUtil.su(this.d.GetValue(""), false);
			if (!isView)
			{
				return;
			}

			// includeviews defaults to true through su. A false result ends the listing with no
			// rows, not even _all.
			isView = StringUtil.su(this.d.GetValue("includeviews"), true);
			if (!isView)
			{
				return;
			}

			string text;
			// The schema comes from schemaname and falls back to es_index when Xh holds for it.
			text = StringUtil.sR(this.T.GetItemText("schemaname"), "");
			isView = !StringUtil.Xh(text);
			if (!isView)
			{
				text = StringUtil.sR(this.T.GetItemText("es_index"), "");
			}

			EvdeFen.Sql.TableInfo[] array = null;
			// Table details are fetched only from Version6 and only for non-DOCUMENT models. A
			// failed fetch leaves array null, so the name-filter path below is used instead.
			isView = this.B >= ElasticsearchConnection2.Version6 && !dataModel.Equals("DOCUMENT");
			if (isView)
			{
				try
				{
					array = this.cja.GetTables(null, text, null);
				}
				catch (Exception)
				{
				}
			}

			// Before Version6 the schema is lowercased; from Version6 its case is kept.
			this.d.SetValue("schemas", ((this.B >= ElasticsearchConnection2.Version6) ? text : text.ToLower()));
			string text2;
			text2 = StringUtil.sR(this.T.GetItemText("tablename"), "")
				.ToLower();
			isView = !StringUtil.Xh(text2);
			if (!isView)
			{
				text2 = StringUtil.sR(this.T.GetItemText("table"), "")
					.ToLower();
			}

			// getviews is set on the request before the parser reads it.
			this.d.SetValue("getviews", "true");

			IValueNode[] items = this.T.GetItems(new JsonSchemaParser(), this.d);
			foreach (IValueNode item in items)
			{
				string text3;
				text3 = item.GetValue("tablename");
				isView = !StringUtil.Xh(text3);
				if (!isView)
				{
					continue;
				}

				// This path does not consult the requested table name or the Tables list; rows
				// come from the table list alone.
				if (array != null)
				{
					string text4;
					text4 = item.GetValue("es_index");
					foreach (EvdeFen.Sql.TableInfo table in array)
					{
						// Only tables whose es_index equals this item's es_index produce rows. A
						// table without es_index counts as an empty string.
						isView = !StringUtil.sR(table.GetExtraInfo("es_index"), "").Equals(text4);
						if (isView)
						{
							continue;
						}

						this.T.SetItemValue("SchemaName", item.GetValue("schemaname"));
						this.T.SetItemValue("BaseSchemaName", item.GetValue("schemaname"));
						// es_index on the row receives the item's table name, not the item's
						// es_index.
						this.T.SetItemValue("es_index", text3);
						string extraInfo;
						extraInfo = table.GetExtraInfo("jsonpath");
						string extraInfo2;
						extraInfo2 = table.GetExtraInfo("parenttablepath");
						// FLATTENEDDOCUMENTS keeps the item's name. Otherwise a table with a
						// jsonpath is named after the item plus its own name, and its parent is
						// named the same way. For example, item orders with table items and parent
						// lines gives orders_items with parent orders_lines; with no
						// parenttablepath the parent is just orders.
						isView = !dataModel.Equals("FLATTENEDDOCUMENTS");
						if (!isView)
						{
							this.T.SetItemValue("TableName", text3);
						}
						else
						{
							isView = !StringUtil.Xh(extraInfo);
							if (!isView)
							{
								this.T.SetItemValue("TableName", text3);
							}
							else
							{
								this.T.SetItemValue("TableName", text3 + "_" + table.GetExtraInfo("tablename"));
								isView = !StringUtil.Xh(extraInfo2);
								if (!isView)
								{
									this.T.SetItemValue("parenttablename", text3);
								}
								else
								{
									this.T.SetItemValue("parenttablename", text3 + "_" + table.GetExtraInfo("parenttablename"));
								}
							}
						}

						this.T.SetItemValue("datamodel", StringUtil.sR(this.cja.GetConnectionProperty("DataModel"), "DOCUMENT"));
						this.T.SetItemValue("jsonpath", extraInfo);
						this.T.SetItemValue("excludepaths", table.GetExtraInfo("excludepaths"));
						this.T.SetItemValue("parenttablepath", extraInfo2);
						this.T.SetItemValue("TableType", "VIEW");
						this.T.PushResult();
					}
				}
				else
				{
					this.T.SetItemValue("datamodel", StringUtil.sR(this.cja.GetConnectionProperty("DataModel"), "DOCUMENT"));
					this.T.SetItemValue("SchemaName", item.GetValue("schemaname"));
					this.T.SetItemValue("BaseSchemaName", item.GetValue("schemaname"));
					this.T.SetItemValue("es_index", text3);
					// Same filter as SysTablesQuery: an exact name match pushes once, else one row
					// per matching Tables entry, else every item.
					isView = !text2.Equals(text3.ToLower());
					if (!isView)
					{
						this.T.SetItemValue("TableName", text3);
						this.T.SetItemValue("TableType", "VIEW");
						this.T.PushResult();
					}
					else
					{
						isView = this.d.GetValueCount("Tables") > 0;
						if (isView)
						{
							for (int num2 = 0; num2 < this.d.GetValueCount("Tables"); num2++)
							{
								isView = !StringUtil.sR(this.d.GetIndexedValue("Tables", num2), "").ToLower().Equals(text3.ToLower());
								if (!isView)
								{
									this.T.SetItemValue("TableName", text3);
									this.T.SetItemValue("TableType", "VIEW");
									this.T.PushResult();
								}
							}
						}
						else
						{
							this.T.SetItemValue("TableName", text3);
							this.T.SetItemValue("TableType", "VIEW");
							this.T.PushResult();
						}
					}
				}
			}

			// The _all view is pushed after the loop even when no item matched.
			this.T.SetItemValue("SchemaName", "Elasticsearch");
			this.T.SetItemValue("BaseSchemaName", "Elasticsearch");
			this.T.SetItemValue("TableName", "_all");
			this.T.SetItemValue("TableType", "VIEW");
			this.T.PushResult();
		}
	}
}
