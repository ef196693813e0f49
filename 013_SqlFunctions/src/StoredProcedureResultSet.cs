/*
 * Extends the command result cursor with access to a stored procedure's output and return values.
 * The base constructor executes the command first; then the output parameter descriptions are
 * built from the query parameters, and a converter is chosen from the connection. Output and
 * return values are read from the command's parameter collection, by name or by direction, and
 * converted to the requested type by ConvertOutputValue.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class StoredProcedureResultSet : CommandResultSet, ISPResultSet
    {
        private SpParameterInfo[] outputParameters;
        /// <summary>
        /// This is the connection's converter when the connection is a ConnectionPropertyWrapper,
        /// and ValueConverter.Default otherwise; it is chosen separately from the converter used by
        /// the row wrappers.
        /// </summary>
        private ValueConverter converter = null;

        public StoredProcedureResultSet(System.Data.Common.DbCommand command, EvdeFen.Sql.QueryParameterCollection parameterCollection, DataAccessBase3 wrapper) : base(command, wrapper)
        {
            outputParameters = this.BuildOutputParameters(parameterCollection);
            if (wrapper != null && wrapper.DataConnection is ConnectionPropertyWrapper)
            {
                converter = (wrapper.DataConnection as ConnectionPropertyWrapper).GetDataConfig();
            }
            else
            {
                converter = ValueConverter.Default;
            }
        }

        public SpParameterInfo[] GetOutputParameters()
        {
            return outputParameters;
        }

        public object GetOutputValue(string name, int type)
        {
            // The name must match a parameter on the command; what happens for an unknown name is
            // decided by the provider's collection indexer.
            object obj = this.ConvertOutputValue(command.Parameters[name].Value, type);
            return obj;
        }

        /// <summary>
        /// Scans every parameter and keeps the value of the last one whose direction is
        /// ReturnValue; if there is none, null is passed on for conversion.
        /// </summary>
        public object GetReturnValue(int type)
        {
            object value = null;
            IEnumerator enumerator = command.Parameters.GetEnumerator();
            while (enumerator.MoveNext())
            {
                DbParameter sqlParameter = (DbParameter)enumerator.Current;
                if (sqlParameter.Direction == ParameterDirection.ReturnValue)
                {
                    value = sqlParameter.Value;
                }
            }

            return this.ConvertOutputValue(value, type);
        }

        private SpParameterInfo[] BuildOutputParameters(QueryParameterCollection parameterCollection)
        {
            ItemList<SpParameterInfo> parameters = new ItemList<SpParameterInfo>();
            if (parameterCollection != null)
            {
                for (int i = 0; i < parameterCollection.Size(); i++)
                {
                    var queryParameter = parameterCollection.Get(i);
                    // Parameters whose direction code is 0 are left out. Every other one is
                    // described with a 1-based ordinal, so the third parameter gets 3, along with
                    // a size of 2000, the default scale for its type and its SQL type name.
                    if (queryParameter.GetDirection() != 0)
                    {
                        var name = queryParameter.GetName();
                        var dataType = queryParameter.GetDataType();
                        var direction = queryParameter.GetDirection();
                        parameters.Add(
                            new SpParameterInfo(i + 1,
                                name,
                                null,
                                null,
                                null,
                                name,
                                direction,
                                dataType,
                                2000,
                                2000,
                                SchemaDefinitions.DefaultScale(dataType),
                                true,
                                false,
                                DataAccessBase3.GetSqlTypeName(dataType),
                                null,
                                null
                            ));
                    }
                }
            }

            SpParameterInfo[] result;
            // When no parameter qualifies, an empty array is returned rather than null.
            if (parameters.CountItems() > 0)
            {
                result = parameters.ToArrayOf(typeof(ColumnInfo));
                return result;
            }

            result = new SpParameterInfo[0];
            return result;
        }

        protected internal object ConvertOutputValue(object a, int b)
        {
            // DateTime values are wrapped in FlexibleDateTime before formatting. Type 16 returns
            // the formatted value, -99 returns the value unchanged, and any other type is
            // formatted to text and converted back using the default scale for that type.
            if (a is DateTime)
            {
                a = new FlexibleDateTime((DateTime)a);
            }

            if (b == 16)
            {
                return converter.FormatValue(a);
            }

            if (b == -99)
            {
                return a;
            }

            string txt = converter.FormatValue(a);
            return converter.ConvertValue(txt, b, SchemaDefinitions.DefaultScale(b));
        }
    }
}
