/*
 * Holds stored-procedure descriptions and exposes per-index accessors for catalog, schema and
 * procedure name. Entries are keyed by procedure name and ordered by catalog, then schema, then
 * procedure name. The overrides supply field lookup, error messages and one filter rule that
 * leaves out procedures flagged hidden.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class ProcedureInfoList : ItemCollection<SpInfo>
    {
        public ProcedureInfoList(SpInfo[] elements) :
                base(elements)
        {
        }

        public ProcedureInfoList() :
                base(new SpInfo[0])
        {
        }

        public SpInfo GetProcedure(int order)
        {
            SpInfo element = GetItem(order);
            return element;
        }

        public string GetCatalogNameAt(int order)
        {
            string catalogName = GetItem(order).GetCatalogName();
            return catalogName;
        }

        public string GetSchemaNameAt(int order)
        {
            string schemaName = GetItem(order).GetSchemaName();
            return schemaName;
        }

        /// <summary>
        /// Returns the procedure name at the given index.
        /// </summary>
        public string Append(int order)
        {
            string procedureName = GetItem(order).GetProcedureName();
            return procedureName;
        }

        public SpInfo[] ToArray()
        {
            SpInfo[] elements = Items.ToArray();
            return elements;
        }

        public override string GetExtraInfo3(int order, string name)
        {
            string extraInfo = GetItem(order).GetExtraInfo(name);
            return extraInfo;
        }

        public override string GetExtraInfo2(string key, string name)
        {
            string extraInfo = GetByName(key).GetExtraInfo(name);
            return extraInfo;
        }

        public override string[] ListExtraInfoNames3(int order, string name)
        {
            string[] array = GetItem(order).ListExtraInfoNames();
            return array;
        }

        public override string[] ListExtraInfoNames2(string key)
        {
            string[] array = GetByName(key).ListExtraInfoNames();
            return array;
        }

        /// <summary>
        /// Field names are matched case-insensitively, and an unrecognized field falls back to the
        /// procedure name.
        /// </summary>
        protected internal override string GetValueByName(SpInfo obj, string field)
        {
            if (Utilities.EqualsIgnoreCase("CatalogName", field))
            {
                return obj.GetCatalogName();
            }

            if (Utilities.EqualsIgnoreCase("SchemaName", field))
            {
                return obj.GetSchemaName();
            }

            if (Utilities.EqualsIgnoreCase("ProcedureName", field))
            {
                return obj.GetProcedureName();
            }

            return obj.GetProcedureName();
        }

        /// <summary>
        /// Compares level by level and stops at the first difference. For example, two procedures
        /// in the same catalog but in schemas A and B are ordered by schema without looking at
        /// their names. If either side is null, the two count as equal.
        /// </summary>
        public override int Compare(SpInfo procInfo1, SpInfo procInfo2)
        {
            if (procInfo1 != null && procInfo2 != null)
            {
                int num = CompareNames(procInfo1.GetCatalogName(), procInfo2.GetCatalogName());
                if (num != 0)
                {
                    return num;
                }

                num = CompareNames(procInfo1.GetSchemaName(), procInfo2.GetSchemaName());
                if (num != 0)
                {
                    return num;
                }

                return CompareNames(procInfo1.GetProcedureName(), procInfo2.GetProcedureName());
            }

            return 0;
        }

        /// <summary>
        /// Only the procedure name is the key, so procedures with the same name in different
        /// schemas share a key.
        /// </summary>
        protected internal override string GetKey(SpInfo sp)
        {
            string procedureName = sp.GetProcedureName();
            return procedureName;
        }

        /// <summary>
        /// Unlike ParameterInfoList, these messages never name a procedure.
        /// </summary>
        protected internal override void ThrowIndexOutOfRange(int order)
        {
            throw new DetailedException("SqlException", ErrorFactory.Q("Invalid procedure index [{0}].", order));
        }

        protected internal override void ThrowKeyNotFound(string key)
        {
            throw new DetailedException("SqlException", ErrorFactory.Q("Invalid procedure name '{0}'", key));
        }

        /// <summary>
        /// Filter code 1001 keeps only procedures not flagged hidden; every other code uses the
        /// base filter.
        /// </summary>
        protected internal override bool MatchesFilter(SpInfo obj, int key, string name, string desc)
        {
            if (key == 1001)
            {
                return !obj.GetIsHidden();
            }

            return base.MatchesFilter(obj, key, name, desc);
        }
    }
}
