/*
 * Holds stored-procedure descriptions keyed by procedure name and ordered by catalog, schema and
 * procedure name. It adds per-index name accessors, extra-info lookup by index or by key, and a
 * filter code that hides hidden procedures. Bad indexes and names are reported as LogException
 * with procedure-specific messages.
 */
namespace SqlFunctions
{
    internal class SpInfoList : NamedItemCollection<global::EvdeFen.Sql.SpInfo>
    {
        public SpInfoList(global::EvdeFen.Sql.SpInfo[] items) : base(items)
        {
        }

        public SpInfoList() : base(new global::EvdeFen.Sql.SpInfo[0])
        {
        }

        public string GetCatalogNameAt(int index)
        {
            return this.GetAt(index).GetCatalogName();
        }

        public string GetSchemaNameAt(int index)
        {
            return this.GetAt(index).GetSchemaName();
        }

        public string GetProcedureNameAt(int index)
        {
            return this.GetAt(index).GetProcedureName();
        }

        public global::EvdeFen.Sql.SpInfo[] ToArray()
        {
            return this.items.ToArray();
        }

        /// <summary>
        /// Returns the named extra value of the procedure at index.
        /// </summary>
        public override string GetExtraInfo3(int index, string name)
        {
            return this.GetAt(index).GetExtraInfo(name);
        }

        public override string GetExtraInfo2(string key, string name)
        {
            return this.GetByName(key).GetExtraInfo(name);
        }

        /// <summary>
        /// The name argument is not used; the list of extra-info names is returned for the item at
        /// index.
        /// </summary>
        public override string[] GetExtraInfoList(int index, string name)
        {
            return this.GetAt(index).ListExtraInfoNames();
        }

        public override string[] GetExtraInfoArray(string key)
        {
            return this.GetByName(key).ListExtraInfoNames();
        }

        /// <summary>
        /// Column names match case-insensitively, and any unknown column falls back to the
        /// procedure name; for example, "Remarks" yields the procedure name.
        /// </summary>
        protected internal override string GetColumnKey(global::EvdeFen.Sql.SpInfo item, string column)
        {
            if (StringUtil.EqualsIgnoreCase("CatalogName", column))
            {
                return item.GetCatalogName();
            }
            else
            {
                if (StringUtil.EqualsIgnoreCase("SchemaName", column))
                {
                    return item.GetSchemaName();
                }
                else
                {
                    if (StringUtil.EqualsIgnoreCase("ProcedureName", column))
                    {
                        return item.GetProcedureName();
                    }
                    else
                    {
                        if (StringUtil.EqualsIgnoreCase("ProcedureType", column))
                        {
                            return item.GetProcedureType();
                        }
                        else
                        {
                            return item.GetProcedureName();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ties on catalog fall through to schema, then to procedure name; a null on either side
        /// counts as equal.
        /// </summary>
        public override int CompareItems(global::EvdeFen.Sql.SpInfo first, global::EvdeFen.Sql.SpInfo second)
        {
            if (first != null && second != null)
            {
                int result;
                if ((result = this.CompareNames(first.GetCatalogName(), second.GetCatalogName())) != 0)
                {
                    return result;
                }
                else
                {
                    if ((result = this.CompareNames(first.GetSchemaName(), second.GetSchemaName())) != 0)
                        return result;
                    return this.CompareNames(first.GetProcedureName(), second.GetProcedureName());
                }
            }
            else
                return 0;
        }

        protected internal override string GetKeyName(global::EvdeFen.Sql.SpInfo item)
        {
            return item.GetProcedureName();
        }

        /// <summary>
        /// Reports a bad index as a LogException with source "SqlException".
        /// </summary>
        protected internal override void ThrowIndexOutOfRange(int index)
        {
            throw new LogException("SqlException", ErrorFactory.Format("Invalid procedure index [{0}].", new object[] {
                    index
                }));
        }

        protected internal override void ThrowKeyNotFound(string name)
        {
            throw new LogException("SqlException", ErrorFactory.Format("Invalid procedure name \'{0}\'", new object[] {
                    name
                }));
        }

        /// <summary>
        /// Filter code 1001 keeps only procedures not marked hidden and ignores column and value;
        /// every other code uses the base rule.
        /// </summary>
        protected internal override bool MatchesFilter(global::EvdeFen.Sql.SpInfo item, int filter, string column, string value)
        {
            bool matches;
            if (filter == 1001)
                matches = !item.GetIsHidden();
            else
                matches = base.MatchesFilter(item, filter, column, value);
            return matches;
        }
    }
}
