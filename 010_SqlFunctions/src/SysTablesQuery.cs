/*
 * Lists tables for a catalog request and handles only table-type requests. Each table found by
 * JsonSchemaParser gets its schema, data model and paths set on the current item, and from
 * Version6 its index and join values too. The item is then pushed as a TABLE row. Which items are
 * pushed depends on the requested table name and the Tables list.
 */
using System;

using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class SysTablesQuery : CommandBase, ITextSource
	{
		public string GetText()
		{
			string tableNames = "";
			return tableNames;
		}

		public void Apply(IScriptContext context)
		{
			this.o(context);
			bool d0 = DataConnectionHelper.IsTableType(context);
			if (d0)
			{
				string schemaName;
				// The schema comes from schemaname and falls back to es_index when Xh holds for
				// schemaname.
				schemaName = StringUtil.sR(this.T.GetItemText("schemaname"), "");
				d0 = !StringUtil.Xh(schemaName);
				if (!d0)
				{
					schemaName = StringUtil.sR(this.T.GetItemText("es_index"), "");
				}

				// Before Version6 the schema is lowercased; from Version6 its case is kept.
				this.d.SetValue("schemas", ((this.B >= ElasticsearchConnection2.Version6) ? schemaName : schemaName.ToLower()));
				string text;
				// The requested table name comes from tablename, else from table, and is
				// lowercased for comparison.
				text = StringUtil.sR(this.T.GetItemText("tablename"), "")
					.ToLower();
				d0 = !StringUtil.Xh(text);
				if (!d0)
				{
					text = StringUtil.sR(this.T.GetItemText("table"), "")
						.ToLower();
				}

				IValueNode[] items = this.T.GetItems(new JsonSchemaParser(), this.d);
				foreach (IValueNode item in items)
				{
					string text2;
					text2 = item.GetValue("tablename");
					// Items with no table name are skipped.
					d0 = !StringUtil.Xh(text2);
					if (!d0)
					{
						continue;
					}

					this.T.SetItemValue("SchemaName", item.GetValue("schemaname"));
					this.T.SetItemValue("BaseSchemaName", item.GetValue("schemaname"));
					this.T.SetItemValue("datamodel", StringUtil.sR(this.cja.GetConnectionProperty("DataModel"), "DOCUMENT"));
					this.T.SetItemValue("jsonpath", item.GetValue("jsonpath"));
					this.T.SetItemValue("parenttablename", item.GetValue("parenttablename"));
					this.T.SetItemValue("parenttablepath", item.GetValue("parenttablepath"));
					this.T.SetItemValue("excludepaths", item.GetValue("excludepaths"));
					d0 = !(this.B >= ElasticsearchConnection2.Version6);
					if (!d0)
					{
						this.T.SetItemValue("es_index", item.GetValue("es_index"));
						this.T.SetItemValue("es_type", item.GetValue("es_type"));
						this.T.SetItemValue("es_joinfield", item.GetValue("es_joinfield"));
						this.T.SetItemValue("es_joinrelation", item.GetValue("es_joinrelation"));
					}

					// An item matching the requested name is pushed once. Otherwise it is pushed
					// once per matching Tables entry, so duplicate entries push it more than once.
					// When Tables is empty, every remaining item is pushed, so with no requested
					// name and no Tables all tables are listed.
					d0 = text.Equals(text2.ToLower());
					if (d0)
					{
						this.T.SetItemValue("TableName", text2);
						this.T.SetItemValue("TableType", "TABLE");
						this.T.PushResult();
					}
					else
					{
						d0 = this.d.GetValueCount("Tables") > 0;
						if (d0)
						{
							for (int num = 0; num < this.d.GetValueCount("Tables"); num++)
							{
								d0 = StringUtil.sR(this.d.GetIndexedValue("Tables", num), "")
									.ToLower()
									.Equals(text2.ToLower());
								if (d0)
								{
									this.T.SetItemValue("TableName", text2);
									this.T.SetItemValue("TableType", "TABLE");
									this.T.PushResult();
								}
							}
						}
						else
						{
							this.T.SetItemValue("TableName", text2);
							this.T.SetItemValue("TableType", "TABLE");
							this.T.PushResult();
						}
					}
				}
			}
		}
	}
}
