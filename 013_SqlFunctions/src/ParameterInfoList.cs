/*
 * Holds stored-procedure parameter descriptions in order and exposes per-index accessors for their
 * fields. Entries are keyed and ordered by parameter name. The overrides here supply field lookup
 * by name and the error messages for a bad index or name. FindIndex and FindIndexByName search for
 * a parameter, optionally limited to one procedure, and return -1 when nothing matches.
 */
using System;
using System.Data;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class ParameterInfoList : ItemCollection<SpParameterInfo>
    {
        public ParameterInfoList() :
                base(new SpParameterInfo[0])
        {
        }

        public ParameterInfoList(SpParameterInfo[] elements) :
                base(elements)
        {
        }

        public SpParameterInfo GetParameter(int order)
        {
            SpParameterInfo element = base.GetItem(order);
            return element;
        }

        public string GetId2(int order)
        {
            string id = base.GetItem(order).GetId();
            return id;
        }

        public string GetCatalogNameAt(int order)
        {
            string catalogName = base.GetItem(order).GetCatalogName();
            return catalogName;
        }

        public string GetSchemaNameAt(int order)
        {
            string schemaName = base.GetItem(order).GetSchemaName();
            return schemaName;
        }

        /// <summary>
        /// Returns the procedure name at the given index; the error messages below call it with
        /// index 0.
        /// </summary>
        public string Append(int order)
        {
            string procedureName = base.GetItem(order).GetProcedureName();
            return procedureName;
        }

        public string GetParameterNameAt(int order)
        {
            string parameterName = base.GetItem(order).GetParameterName();
            return parameterName;
        }

        public int GetDataTypeAt(int order)
        {
            int dataType = base.GetItem(order).GetDataType();
            return dataType;
        }

        public string GetDataTypeNameAt(int order)
        {
            string dataTypeName = base.GetItem(order).GetDataTypeName();
            return dataTypeName;
        }

        /// <summary>
        /// Hides the base GetItem, so on this type GetItem(order) returns the column size rather
        /// than the element. Use GetParameter to get the element.
        /// </summary>
        public new int GetItem(int order)
        {
            int columnSize = base.GetItem(order).GetColumnSize();
            return columnSize;
        }

        public int GetParamTypeAt(int order)
        {
            int paramType = base.GetItem(order).GetParamType();
            return paramType;
        }

        public int GetOrdinalAt(int order)
        {
            int ordinal = base.GetItem(order).GetOrdinal();
            return ordinal;
        }

        public override string GetExtraInfo3(int order, string name)
        {
            string extraInfo = base.GetItem(order).GetExtraInfo(name);
            return extraInfo;
        }

        public override string GetExtraInfo2(string key, string name)
        {
            string extraInfo = GetByName(key).GetExtraInfo(name);
            return extraInfo;
        }

        public override string[] ListExtraInfoNames3(int order, string name)
        {
            string[] array = base.GetItem(order).ListExtraInfoNames();
            return array;
        }

        public override string[] ListExtraInfoNames2(string key)
        {
            string[] array = GetByName(key).ListExtraInfoNames();
            return array;
        }

        /// <summary>
        /// Orders by parameter name using string.CompareTo, which is culture-sensitive. If either
        /// side is null, the two count as equal.
        /// </summary>
        public override int Compare(SpParameterInfo param1, SpParameterInfo param2)
        {
            if (param1 != null && param2 != null)
            {
                int num = param1.GetParameterName().CompareTo(param2.GetParameterName());
                return num;
            }

            return 0;
        }

        /// <summary>
        /// Field names are matched case-insensitively. Direction returns the numeric parameter type
        /// as text, and an unrecognized field returns the procedure name.
        /// </summary>
        protected internal override string GetValueByName(SpParameterInfo obj, string field)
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

            if (Utilities.EqualsIgnoreCase("ColumnName", field))
            {
                return obj.GetParameterName();
            }

            if (Utilities.EqualsIgnoreCase("Direction", field))
            {
                return obj.GetParamType() + "";
            }

            return obj.GetProcedureName();
        }

        public int FindIndexByName(string name)
        {
            // A null procedure turns off the procedure filter, so the first matching parameter
            // name in any procedure wins.
            int result = this.FindIndex(null, name);
            return result;
        }

        public int FindIndex(string procedure, string parameter)
        {
            try
            {
                for (int i = 0; i < GetCount(); i++)
                {
                    SpParameterInfo sP = base.GetItem(i);
                    // The procedure filter applies only when a non-empty procedure name is given,
                    // and entries for non-matching procedures are skipped.
                    if (!Utilities.IsNullOrEmpty(procedure) && !StringSlicer.t(procedure, sP.GetProcedureName()))
                    {
                        continue;
                    }

                    // A null parameter name never matches, so the search then returns -1.
                    if (parameter != null && StringSlicer.t(parameter, sP.GetParameterName()))
                    {
                        return i;
                    }
                }
            }
            catch (Exception)
            {
            }

            // Any exception during the scan also ends in -1, the same result as not found.
            return -1;
        }

        public SpParameterInfo[] ToArray()
        {
            SpParameterInfo[] elements = Items.ToArray();
            return elements;
        }

        /// <summary>
        /// The parameter name is this collection's key.
        /// </summary>
        protected internal override string GetKey(SpParameterInfo param)
        {
            string parameterName = param.GetParameterName();
            return parameterName;
        }

        protected internal override void ThrowIndexOutOfRange(int order)
        {
            // With at least one entry, the message names the first entry's procedure. An empty
            // list gets the shorter message.
            if (GetCount() > 0)
            {
                throw new DetailedException("SqlException", ErrorFactory.Q("Invalid parameter index [{0}] for procedure '{1}'.", order, Append(0)));
            }

            throw new DetailedException("SqlException", ErrorFactory.Q("Invalid parameter index [{0}].", order));
        }

        protected internal override void ThrowKeyNotFound(string key)
        {
            if (GetCount() > 0)
            {
                throw new DetailedException("SqlException", ErrorFactory.Q("Invalid parameter name '{0}' for procedure '{1}'", key, Append(0)));
            }

            throw new DetailedException("SqlException", ErrorFactory.Q("Invalid parameter name '{0}'.", key));
        }
    }
}
