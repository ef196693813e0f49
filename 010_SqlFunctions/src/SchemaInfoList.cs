/*
 * Holds schema descriptions keyed by schema name and ordered through CompareItems by catalog, then
 * by schema name. IndexOfSchema finds a position by a case-insensitive match on both catalog and
 * schema, and the column lookup answers only for CatalogName.
 */
using System;
namespace SqlFunctions
{
    internal class SchemaInfoList : NamedItemCollection<global::EvdeFen.Sql.SchemaInfo>
    {
        public SchemaInfoList(global::EvdeFen.Sql.SchemaInfo[] items) : base(items)
        {
        }

        public SchemaInfoList() : base(new global::EvdeFen.Sql.SchemaInfo[0])
        {
        }

        /// <summary>
        /// Index accessor under a separate name, used by IndexOfSchema.
        /// </summary>
        public global::EvdeFen.Sql.SchemaInfo GetAt2(int index)
        {
            return this.GetAt(index);
        }

        public global::EvdeFen.Sql.SchemaInfo[] ResetIndex()
        {
            return this.items.ToArray();
        }

        /// <summary>
        /// Linear search in which the catalog must match before the schema is checked. An entry
        /// that throws while being read is skipped, and -1 means no match.
        /// </summary>
        public int IndexOfSchema(string catalog, string schema)
        {
            int count = this.Count();
            for (int index = 0; index < count; ++index)
            {
                try
                {
                    global::EvdeFen.Sql.SchemaInfo info = this.GetAt2(index);
                    if (!StringUtil.EqualsIgnoreCase(catalog, info.GetCatalogName()))
                    {
                        continue;
                    }
                    if (StringUtil.EqualsIgnoreCase(schema, info.GetSchemaName()))
                    {
                        return index;
                    }
                }
                catch (Exception)
                {
                }
            }
            return -1;
        }

        public override int CompareItems(global::EvdeFen.Sql.SchemaInfo first, global::EvdeFen.Sql.SchemaInfo second)
        {
            // A null on either side counts as equal, so nulls never change the order.
            if (first == null || second == null)
                return 0;
            int result;
            if ((result = this.CompareNames(first.GetCatalogName(), second.GetCatalogName())) != 0)
            {
                return result;
            }
            else
            {
                return this.CompareNames(first.GetSchemaName(), second.GetSchemaName());
            }
        }

        protected internal override string GetKeyName(global::EvdeFen.Sql.SchemaInfo item)
        {
            return item.GetSchemaName();
        }

        /// <summary>
        /// Any column other than CatalogName, matched case-insensitively, yields an empty string.
        /// </summary>
        protected internal override string GetColumnKey(global::EvdeFen.Sql.SchemaInfo item, string column)
        {
            if (StringUtil.EqualsIgnoreCase("CatalogName", column))
            {
                return item.GetCatalogName();
            }
            else
            {
                return "";
            }
        }
    }
}
