/*
 * Holds stored-procedure parameter descriptions keyed by parameter name and ordered by a
 * case-sensitive name comparison. Per-index accessors read fields of the item at a position, and
 * FindParameterIndex searches by parameter name, optionally limited to one procedure. When the
 * list is not empty, error messages name the procedure of the first item.
 */
using System;
namespace SqlFunctions
{
    internal class SpParameterInfoList : NamedItemCollection<global::EvdeFen.Sql.SpParameterInfo>
    {
        public SpParameterInfoList() : base(new global::EvdeFen.Sql.SpParameterInfo[0])
        {
        }

        public SpParameterInfoList(global::EvdeFen.Sql.SpParameterInfo[] items) : base(items)
        {
        }

        /// <summary>
        /// Only reads: returns the id of the parameter at index and leaves the list as it is.
        /// </summary>
        public string RemoveItem(int index)
        {
            return base.GetAt(index).GetId();
        }

        public string GetCatalogNameAt(int index)
        {
            return base.GetAt(index).GetCatalogName();
        }

        public string GetSchemaNameAt(int index)
        {
            return base.GetAt(index).GetSchemaName();
        }

        public string GetProcedureNameAt(int index)
        {
            return base.GetAt(index).GetProcedureName();
        }

        public string GetParameterNameAt(int index)
        {
            return base.GetAt(index).GetParameterName();
        }

        public int GetDataTypeAt(int index)
        {
            return base.GetAt(index).GetDataType();
        }

        public string GetDataTypeNameAt(int index)
        {
            return base.GetAt(index).GetDataTypeName();
        }

        /// <summary>
        /// Hides the base GetAt and returns the column size of the parameter at index rather than
        /// the item, which is why the other members call base.GetAt.
        /// </summary>
        public int GetAt(int index)
        {
            return base.GetAt(index).GetColumnSize();
        }

        public int GetParamTypeAt(int index)
        {
            return base.GetAt(index).GetParamType();
        }

        public int GetOrdinalAt(int index)
        {
            return base.GetAt(index).GetOrdinal();
        }

        public override string GetExtraInfo3(int index, string name)
        {
            return base.GetAt(index).GetExtraInfo(name);
        }

        /// <summary>
        /// Looks up by key through GetByName rather than by position.
        /// </summary>
        public override string GetExtraInfo2(string key, string name)
        {
            return this.GetByName(key).GetExtraInfo(name);
        }

        /// <summary>
        /// The name argument is not used.
        /// </summary>
        public override string[] GetExtraInfoList(int index, string name)
        {
            return base.GetAt(index).ListExtraInfoNames();
        }

        public override string[] GetExtraInfoArray(string key)
        {
            return this.GetByName(key).ListExtraInfoNames();
        }

        /// <summary>
        /// Uses string.CompareTo, which is culture-sensitive and case-sensitive, unlike the
        /// CompareNames used by the other lists; null items compare equal.
        /// </summary>
        public override int CompareItems(global::EvdeFen.Sql.SpParameterInfo first, global::EvdeFen.Sql.SpParameterInfo second)
        {
            if (first != null && second != null)
                return first.GetParameterName().CompareTo(second.GetParameterName());
            return 0;
        }

        /// <summary>
        /// Direction returns the parameter type as a decimal string, so 1 becomes "1"; unknown
        /// columns fall back to the procedure name.
        /// </summary>
        protected internal override string GetColumnKey(global::EvdeFen.Sql.SpParameterInfo item, string column)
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
                        if (StringUtil.EqualsIgnoreCase("ColumnName", column))
                        {
                            return item.GetParameterName();
                        }
                        else
                        {
                            if (StringUtil.EqualsIgnoreCase("Direction", column))
                            {
                                return string.Concat((object)item.GetParamType());
                            }
                            else
                            {
                                return item.GetProcedureName();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Matches a parameter name in any procedure.
        /// </summary>
        public int IndexOfItem(string parameterName)
        {
            return this.FindParameterIndex(null, parameterName);
        }

        /// <summary>
        /// Returns the first index whose parameter name matches case-insensitively, skipping items
        /// from other procedures when procedureName is non-empty. A null parameterName never
        /// matches, and any exception during the scan ends it with -1.
        /// </summary>
        public int FindParameterIndex(string procedureName, string parameterName)
        {
            try
            {
                for (int index = 0; index < this.Count(); ++index)
                {
                    global::EvdeFen.Sql.SpParameterInfo info = base.GetAt(index);
                    if (!StringUtil.IsNullOrEmpty(procedureName) && !StringUtil2.EqualsIgnoreCase(procedureName, info.GetProcedureName()))
                        continue;
                    if (parameterName != null && StringUtil2.EqualsIgnoreCase(parameterName, info.GetParameterName()))
                        return index;
                }
            }
            catch (Exception)
            {
            }
            return -1;
        }

        public global::EvdeFen.Sql.SpParameterInfo[] ToArray()
        {
            return this.items.ToArray();
        }

        protected internal override string GetKeyName(global::EvdeFen.Sql.SpParameterInfo item)
        {
            return item.GetParameterName();
        }

        protected internal override void ThrowIndexOutOfRange(int index)
        {
            // With at least one item, the message adds the procedure name read from the first
            // item.
            if (this.Count() > 0)
            {
                throw new LogException("SqlException", ErrorFactory.Format("Invalid parameter index [{0}] for procedure \'{1}\'.", new object[] {
                        index,
                        this.GetProcedureNameAt(0)
                    }));
            }
            throw new LogException("SqlException", ErrorFactory.Format("Invalid parameter index [{0}].", new object[] {
                    index
                }));
        }

        /// <summary>
        /// Same message shape as ThrowIndexOutOfRange, for an unknown parameter name.
        /// </summary>
        protected internal override void ThrowKeyNotFound(string name)
        {
            if (this.Count() > 0)
            {
                throw new LogException("SqlException", ErrorFactory.Format("Invalid parameter name \'{0}\' for procedure \'{1}\'", new object[] {
                        name,
                        this.GetProcedureNameAt(0)
                    }));
            }
            throw new LogException("SqlException", ErrorFactory.Format("Invalid parameter name \'{0}\'.", new object[] {
                    name
                }));
        }
    }
}
