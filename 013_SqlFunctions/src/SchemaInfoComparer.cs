/*
 * Holds schema descriptions in a collection keyed by schema name and ordered by catalog name, then
 * schema name. Field lookup by name answers only CatalogName, and any other field returns an empty
 * string.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class SchemaInfoComparer : ItemCollection<SchemaInfo>
    {
        public SchemaInfoComparer() :
                base(new SchemaInfo[0])
        {
        }

        /// <summary>
        /// If either side is null, the two count as equal.
        /// </summary>
        public override int Compare(SchemaInfo a, SchemaInfo b)
        {
            if (a != null && b != null)
            {
                int num = CompareNames(a.GetCatalogName(), b.GetCatalogName());
                if (num != 0)
                {
                    return num;
                }

                return CompareNames(a.GetSchemaName(), b.GetSchemaName());
            }

            return 0;
        }

        protected internal override string GetKey(SchemaInfo sch)
        {
            string schemaName = sch.GetSchemaName();
            return schemaName;
        }

        protected internal override string GetValueByName(SchemaInfo sch, string field)
        {
            if (Utilities.EqualsIgnoreCase("CatalogName", field))
            {
                return sch.GetCatalogName();
            }

            return "";
        }
    }
}
