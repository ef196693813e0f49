/*
 * Exposes the output parameters and return value of a stored procedure command held by the
 * DbResultSet base. The constructor records which parameters yield outputs and picks a converter
 * from the owner's connection. GetOutputValue and GetReturnValue read values from the command's
 * parameters and pass them through ConvertOutputValue to the requested type code.
 */
namespace SqlFunctions {
	using System;
	using System.Data;
	using System.Data.Common;

	using EvdeFen.Sql;
	using SqlFunctions;

	internal class StoredProcResultSet : DbResultSet, ISPResultSet {
        private DataValueConverter converter = null;
        private SpParameterInfo[] outputParameters;
        /// <summary>
        /// Without an owner, or with a connection that is not a ConnectionWrapper, the shared
        /// DataValueConverter.Instance is used.
        /// </summary>
        public StoredProcResultSet(DbCommand dbCommand, QueryParameterCollection parameters, DataAccessBase2 owner)
            : base(dbCommand, owner)
        {
            outputParameters = BuildOutputParameters(parameters);
            if (owner != null && owner.dataConnection is ConnectionWrapper) {
                converter = ((SqlFunctions.ConnectionWrapper)owner.dataConnection).GetResultTypeMap();
            }
            else {
                converter = DataValueConverter.Instance;
            }
        }
		public SpParameterInfo[] GetOutputParameters()
        {
            SpParameterInfo[] result = outputParameters;
            return result;
        }
		public object GetOutputValue(string name, int dataType)
        {
            // The parameter is looked up by name on the command, so the name must match one the
            // command holds.
            object result = ConvertOutputValue(command.Parameters[name].Value, dataType);
            return result;
        }
		public object GetReturnValue(int dataType)
        {
            object value = null;
            // Every parameter is scanned; if several have ReturnValue direction the last one wins,
            // and if none does, null is converted.
            foreach (DbParameter parameter in command.Parameters)
            {
                if (parameter.Direction == ParameterDirection.ReturnValue)
                {
                    value = parameter.Value;
                }
            }
            object result = ConvertOutputValue(value, dataType);
            return result;
        }
		private SpParameterInfo[] BuildOutputParameters(QueryParameterCollection parameters)
        {
            RecordList<SpParameterInfo> infos = new RecordList<SpParameterInfo>();
            if (parameters != null)
            {
                for (int index = 0; index < parameters.Size(); index++)
                {
                    QueryParameter parameter = parameters.Get(index);
                    // Parameters with direction 0 are skipped, as are those with direction 3
                    // unless they are named RETURN_VALUE in any letter case.
                    if (parameter.GetDirection() == 0 || (parameter.GetDirection() == 3 && !StringUtil.EqualsIgnoreCase(parameter.GetName(), "RETURN_VALUE")))
                    {
                        continue;
                    }
                    string name = parameter.GetName();
                    int dataType = parameter.GetDataType();
                    // Positions are 1-based indexes into the full list, so skipped parameters
                    // leave gaps: if the first of three is skipped, the others get 2 and 3.
                    infos.Add(new SpParameterInfo(index + 1, name, null, null, null, name, parameter.GetDirection(), dataType, 2000, 2000, SchemaDefinitions.GetDefaultPrecision(dataType), true, false,
                        DataAccessBase2.GetTypeNameFromCode(dataType), null, null));
                }
            }
            SpParameterInfo[] result = infos.CountItems() > 0 ? infos.ToTypedArray(typeof(ColumnInfo)) : new SpParameterInfo[0];
            return result;
        }
		protected internal object ConvertOutputValue(object value, int dataType)
        {
            if (value is DateTime)
            {
                value = new FlexibleDateTime((DateTime)value);
            }
            object result;
            // Code 16 gives the formatted value and -99 the value as passed. Any other code is
            // formatted and parsed back with the code's default precision as the third argument,
            // where SingleResultSet passes a column scale.
            if (dataType == 16)
            {
                result = converter.FormatValue(value);
            }
            else if (dataType == (-99))
            {
                result = value;
            }
            else
            {
                string text = converter.FormatValue(value);
                result = converter.ConvertString(text, dataType, SchemaDefinitions.GetDefaultPrecision(dataType));
            }
            return result;
        }
	}
}
