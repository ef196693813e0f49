using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using EvdeFen.Sql;
namespace RedshiftProvider
{
    /// <summary>
    /// Provides information regarding stored procedures.
    /// </summary>
    internal sealed class PgProcedureReader : CatalogQueryHelper
    {
		/// <summary>
		/// Marks a type whose catalog name lookup came back empty; a set-returning function with
		/// this return type is treated as returning table-shaped rows.
		/// </summary>
		private const int TypeNotResolved = -99;
		private const int UnknownType = -1;

		/// <summary>
		/// Parameter direction codes stored in each SpParameterInfo; ParseModes maps catalog
		/// letters onto these values.
		/// </summary>
		private const int ModeUnknown = 0;
		private const int ModeIn = 1;
		private const int ModeInOut = 2;
		private const int ModeResult = 3;
		private const int ModeOut = 4;
		private const int ModeReturn = 5;

#region Constructors
        /// <summary>
        /// Creates a new stored procedure reader.
        /// </summary>
        /// <param name="schemaPattern">
        /// Indicates a schema name. Pass empty string to
        /// ignore the schema.
        /// </param>
        /// <param name="procedureNamePattern">
        /// Indicates a procedure name. Pass empty string to
        /// get all procedures in the schema.
        /// </param>
        /// <param name="connectionProvider">
        /// The connection used to query the data source.
        /// </param>
        protected internal PgProcedureReader(
			string  schemaPattern,
			string  procedureNamePattern,
			RedshiftConnection2 connectionProvider):
			base(GetCommand(schemaPattern, 
			procedureNamePattern, 
			connectionProvider.GetServerMajorVersion(),
                     connectionProvider.GetServerMinorVersion()), connectionProvider)
        {} 
#endregion

#region Private methods
		/// <summary>
		/// Builds the catalog query. Column order is fixed: ReadProcedures reads positions 0 to 7
		/// always, 8 only from major version 8, and 9 and 10 only from 8.1 on.
		/// </summary>
		private static string GetCommand(string schemaName,
		string procedureName,
		int majorVersion,
		int minorVersion)
		{
            StringBuilder cmd =
                new StringBuilder("SELECT current_database(), n.nspname, p.proname, pronargs, proretset, p.prorettype, proargtypes, p.prosrc");
                
			// proargnames exists only from major version 8; asking an older server for it would
			// fail the whole query.
			if (majorVersion >= 8)
			{
				cmd.Append(", proargnames");
				// proargmodes and proallargtypes need 8.1 or later; any major version above 8
				// qualifies whatever its minor number.
				if (majorVersion > 8 || minorVersion >= 1)
				{
					cmd.Append(", proargmodes, proallargtypes");
				}
			}
            
			cmd.Append("\n")
				.Append("FROM    pg_catalog.pg_namespace n\n")
				.Append("JOIN    pg_catalog.pg_proc p\n")
				.Append("ON      p.pronamespace = n.oid\n");
            
			bool where = false;
            
			// An empty schema or name leaves out its filter, so both empty returns every function
			// in the database.
			if (!StringHelper.Ro(schemaName))
			{
				cmd.Append("WHERE n.nspname = '")
					.Append(EscapeLiteral(schemaName)).Append("'");
                
				where = true;
			}

			if (!StringHelper.Ro(procedureName))
			{
				// The first filter added opens the WHERE clause and a second one joins with AND.
				cmd.Append(where ? " AND " : "WHERE ")
					.Append("p.proname = '")
					.Append(EscapeLiteral(procedureName))
					.Append("'");
			}
            
			return cmd.ToString();
		}

		/// <summary>
		/// Doubles backslashes and single quotes so the name stays inside its literal; for example
		/// O'Brien becomes O''Brien.
		/// </summary>
		private static string EscapeLiteral(string value)
		{
			return value.Replace("\\", "\\\\").Replace("'", "''");
		}

		public SpInfo[] ReadProcedures
			(IProcedureSink<SpInfo, SpParameterInfo[]> parameters)
		{
			// make sure we start at the beginning
			Absolute(-1);
			List<SpInfo> spNames =
				new List<SpInfo>();
            
			while (Next()) 
			{
				// Get the database name, schema name and procedure name.
				string databaseName = (string)GetRawValue(0);
				string schemaName = (string)GetRawValue(1);
				string procedureName = (string)GetRawValue(2);
				int argumentCount = (int)GetValue(3, DbType.Int32);
				bool returnSet = (bool)GetValue(4, DbType.Boolean);
				int returnType = (int)GetValue(5, DbType.Int32);
				string argumentTypes = (string)GetValue(6);
				string body = (string)GetValue(7);
                
				string[] argumentNames = null;
				int[] argumentModes = null;
				int[] argumentTypesArray = null;
				// proargtypes lists only input arguments, separated by spaces. If it is empty, the
				// zero-filled array of argumentCount entries is kept.
				argumentTypesArray = ParseOidVector(argumentTypes, 
				    new int[argumentCount], true);

				// These version tests must match the ones in GetCommand, or columns 8 to 10 would
				// be read from a result that lacks them.
				if (GetConnection().GetServerMajorVersion() >= 8)
				{
					//  proargnames proargmodes proallargtypes
					if (GetConnection().GetServerMajorVersion() > 8 ||
					    GetConnection().GetServerMinorVersion() >= 1)
					{
						String argumentModesStr = (string) GetValue(9);					
						String allArgumentTypes = (string) GetValue(10);					
						
						// proallargtypes also covers OUT arguments, so when present it replaces
						// the input-only list and sets the count. When it is null the input list
						// stays as it was.
						argumentTypesArray =  ParseOidVector(allArgumentTypes, argumentTypesArray, false);
						argumentCount = argumentTypesArray.Length;
						
						// Modes are parsed against the adjusted count so they stay aligned with
						// the type array.
						argumentModes = ParseModes(argumentCount, argumentModesStr);
					} else {
					    argumentModes = CreateDefaultModes(argumentCount);
					}

					String argumentNamesStr = (string)GetValue(8);
					// Names come after the count is final, because defaults are generated from
					// that count.
					argumentNames = SplitToArgumentArray(argumentCount, argumentNamesStr);
				}

                // Check if we need to set the defaults.
				if (argumentNames == null) {
                   argumentNames = CreateDefaultAgumentNames(argumentCount);
				}
                    
				if(argumentModes == null) {
				    argumentModes = CreateDefaultModes(argumentCount);
				}
    			
				// check procedure type
				string resolvedReturnTypeName = CatalogQueryHelper.LookupName( returnType,  GetConnection(), true);
				// An empty name resolves to TypeNotResolved; a known name that has no native code
				// maps to UnknownType.
				int resolvedReturnType = StringHelper.Ro(resolvedReturnTypeName) ? 
				    TypeNotResolved : PgColumnReader.GetNativeTypeCode(resolvedReturnTypeName, UnknownType);
                
				// get the SP type name
				string spType = TypeMapper.C(resolvedReturnType);
                
				List<SpParameterInfo> parameterInfoList = 
					new List<SpParameterInfo>();

				List<SpParameterInfo> resultSetParams = null;

				int count = 1;
				ColumnInfo[] resultSetCols = null;
				// Get the result set info if we are dealing with a Function.
				if (returnSet && resolvedReturnType == TypeNotResolved)
				{
					try
					{
						// A failed lookup is swallowed, and the function then gets one "returnSet"
						// parameter instead.
						try
						{
							resultSetCols = GetConnection().GetColumnsOfTable(
							    schemaName, Convert.ToString(returnType));
						}
						catch (Exception)
						{						
						}
						
						// For a sql query result.
						if ((resultSetCols != null) && (resultSetCols.Length > 0))
						{
							resultSetParams = new List<SpParameterInfo>();						
							
							// Result columns are numbered after every argument; count is still 1
							// here, so two arguments put the first column at 3.
							int curOrdinal = count + argumentCount;

							foreach (ColumnInfo col in resultSetCols)
							{
								// For each output.
								SpParameterInfo paramInfo = 
									GetSpParameter(curOrdinal++, databaseName,
									schemaName, procedureName, col.GetColumnName(),
									col.GetDataType(),
									ModeResult);
								
								resultSetParams.Add(paramInfo);
							}
						}
						else
						{
							// Create the result set parameter.
							SpParameterInfo paramInfo = GetSpParameter(
							    count++, databaseName, schemaName, procedureName,
							    "returnSet", resolvedReturnType, ModeResult);
							
							parameterInfoList.Add(paramInfo);
						}
					}
					finally
					{
						// Always runs, whether or not the column lookup succeeded.
						GetConnection().CloseAuxConnection();
					}

					spType = "FUNCTION";
				}
				else
				{
					// Could be a procedure or a function.
					if (StringHelper.uf(resolvedReturnTypeName, "void"))
					{
						spType = "PROCEDURE";
					}
					else
					{
						spType = "FUNCTION";
						// Set the return value as a parameter.
						if (!StringHelper.uf(resolvedReturnTypeName, "record"))
						{
							// Create the return parameter.
							SpParameterInfo retCol = GetSpParameter(
							    count++, databaseName, schemaName, procedureName,
							    "returnValue", resolvedReturnType, ModeReturn);
							
							parameterInfoList.Add(retCol);
						}
					}
                    
				}

				// Add the In/Out Params
				for (int i = 0; i < argumentCount; i++)
				{
					// get the JDBC type of the parameter
					SpParameterInfo paramInfo = GetSpParameter(count++, 
					    databaseName, schemaName, procedureName, argumentNames[i],
					    argumentTypesArray[i], argumentModes[i]);

					parameterInfoList.Add(paramInfo);
				}

                // Append the resultSetParams to the main parameter collection.
				if (resultSetParams != null)
				{
					foreach (SpParameterInfo resultSetParam in 
						    resultSetParams)
					{
						parameterInfoList.Add(resultSetParam);
					}
				}

				// create SpInfo object
				SpInfo sp = new SpInfo
					(databaseName, 
					schemaName, 
					procedureName, 
					spType,
					body,
					null);
                
				// add to list
				spNames.Add(sp);
                
				// parameter information
				parameters.R(sp, parameterInfoList.ToArray());
                
			}
            
			return spNames.ToArray();
		}

		private SpParameterInfo GetSpParameter(
			int i, string databaseName, string schemaName,
			string spName, string columnName,
			int type, int mode)
		{

			string fullName = StringHelper.Df("[{0}].[{1}].[{2}].[@{3}]",
			    new string[] { databaseName, schemaName, spName, columnName });
			    
			int jdbcType = TypeMapper.S(type);
			int size = TypeMapper.w(type); 
			int digits = TypeMapper.j(TypeMapper.S(type, jdbcType), jdbcType);
			string typeName = TypeMapper.C(type);

			SpParameterInfo result;

			result = new SpParameterInfo(i, fullName, databaseName, schemaName,
			    spName, columnName, mode, type, jdbcType,
			    digits, size, true, false, typeName, "", null);

			return result;
		}

		/// <summary>
		/// Splits an argument name array, which is comma-separated
		/// and enclosed in braces.
		/// </summary>
		/// <remarks>
		/// Unnamed arguments are named $1, $2, ...
		/// </remarks>
		/// <param name="argumentCount">Number of arguments.</param>
		/// <param name="argumentNames">The name array as a string.</param>
		/// <returns>The names specified or default names for each.</returns>
		private String[] SplitToArgumentArray(int argumentCount, String argumentNames) {
    		
			if (StringHelper.Ro(argumentNames))
			{
				return CreateDefaultAgumentNames(argumentCount);
			}
    			
             if (!argumentNames.StartsWith("{") || 
				!argumentNames.EndsWith("}"))
			{
				return CreateDefaultAgumentNames(argumentCount);
			}

             // Removes the outer braces, so {a,b} becomes a,b.
             argumentNames = StringUtil3.x(argumentNames, 1, argumentNames.Length-1);

             if (StringHelper.Ro(argumentNames))
             {
                 return CreateDefaultAgumentNames(argumentCount);
             }

             // An empty entry, as in {a,,c}, gets a generated name.
             String[] argumentNamesArray = StringHelper.uk(argumentNames, ",");
    				
			if(argumentNamesArray == null)
			{
				return CreateDefaultAgumentNames(argumentCount);
			}

			// The result follows the catalog's entry count rather than argumentCount; callers
			// index it up to argumentCount.
			int argumentLength = argumentNamesArray.Length;

			String[] arrayReturnValue = new String[argumentLength];
            
			int idx = 1;
    			
			for (int i = 0; i < argumentLength; ++i) 
			{
                 String curName = argumentNamesArray[i];
                 if (StringHelper.Ro(curName))
                 {
                     // Generated names count only the unnamed entries, so {a,,c,} gives a, $1, c,
                     // $2.
                     curName = string.Concat("$", idx++);
                 }
                 
				arrayReturnValue[i] = curName;
			}   			
			
			return arrayReturnValue;
		}

		/// <summary>
		/// Produces $1 through $n; a count of zero gives an empty array.
		/// </summary>
		private String[] CreateDefaultAgumentNames(int argumentCount) 
		{
			String[] returnValue = new String[argumentCount];
			int count = 1;
			while(count <= argumentCount) 
			{
				returnValue[count-1] = string.Concat("$", count);  					
				++count;
			}
			return returnValue;
		}

		/// <summary>
		/// Splits an oid vector and resolves each oid to a type code.
		/// </summary>
		/// <remarks>
		/// A strict vector is space-separated; otherwise it is
		/// comma-separated and enclosed in braces.
		/// </remarks>
		/// <param name="argumentTypes">The oid vector as a string.</param>
		/// <param name="argumentArray">The array to fall back to.</param>
		/// <param name="strictParsing">Whether the vector is space-separated.</param>
		/// <returns>The resolved type codes, or the fallback array.</returns>
		private int[] ParseOidVector(String argumentTypes, 
			int[] argumentArray, bool strictParsing) 
		{
			if (StringHelper.Ro(argumentTypes))
			{
				return argumentArray;
			}
			
			String[] argumentTypesArray = null;
		    if (strictParsing) {
		        // A strict vector such as "23 25" is split on spaces; the braced form "{23,25}" is
		        // split on commas.
		        argumentTypesArray = StringHelper.uk(argumentTypes, " ");
		        
		    } else {
                if (!argumentTypes.StartsWith("{") || 
				    !argumentTypes.EndsWith("}"))
			{
				return argumentArray;
			}

             argumentTypes = StringUtil3.x(argumentTypes, 1, argumentTypes.Length-1);

             if (StringHelper.Ro(argumentTypes))
             {
                 return argumentArray;
             }

             argumentTypesArray = StringHelper.uk(argumentTypes, ",");
		    }    			
    				
			if(argumentTypesArray == null)
			{
				return argumentArray;
			}

			int argumentLength = argumentTypesArray.Length;

			// Each entry is resolved through a catalog name lookup, so a long vector makes that
			// many lookups.
			int[] returnValue = new int[argumentLength];
            
            String resolvedTypeName;
			
			for (int i = 0; i < argumentLength; ++i) 
			{
				try 
				{
				    // An entry that fails to resolve is skipped and keeps 0 in its slot.
				    int curType = StringHelper.uw(argumentTypesArray[i], 0);
    	            resolvedTypeName = CatalogQueryHelper.LookupName(curType, GetConnection(), true);
					int curResolvedType = StringHelper.Ro(resolvedTypeName) ? TypeNotResolved : PgColumnReader.GetNativeTypeCode(resolvedTypeName, UnknownType);
					returnValue[i] = curResolvedType;
				} catch (Exception ) {
					
				}
			}   			
			
			return returnValue;
		}

		/// <summary>
		/// Splits an argument mode array, which is comma-separated
		/// and enclosed in braces.
		/// </summary>
		/// <remarks>
		/// If no modes are given, all modes are assumed to be In.
		/// </remarks>
		/// <param name="argumentCount">Number of arguments.</param>
		/// <param name="argumentModeString">The mode array as a string.</param>
		/// <returns>The modes specified or default "in" for each.</returns>
		private int[] ParseModes(int argumentCount, String argumentModeString) 
		{
			if (StringHelper.Ro(argumentModeString))
			{
				return CreateDefaultModes(argumentCount);
			}
    			
			if (!argumentModeString.StartsWith("{") ||
			    !argumentModeString.EndsWith("}"))
			{
				return CreateDefaultModes(argumentCount);
			}

             argumentModeString = StringUtil3.x(argumentModeString, 1, argumentModeString.Length-1);

             if (StringHelper.Ro(argumentModeString))
             {
                 return CreateDefaultModes(argumentCount);
             }

             String[] argumentModes = StringHelper.uk(argumentModeString, ",");

			if(argumentModes == null)
			{
				return CreateDefaultModes(argumentCount);
			}

			int argumentLength = argumentModes.Length;

			int[] argumentModesArray = new int[argumentLength];

			for (int i = 0; i < argumentLength; ++i)
			{
				// Letters that are not recognised stay ModeUnknown.
				int curMode = ModeUnknown;
				if( StringHelper.uf(argumentModes[i], "i")) {
					curMode = ModeIn;
				} else  if( StringHelper.uf(argumentModes[i], "o")) {
					curMode = ModeOut;
				} else  if( StringHelper.uf(argumentModes[i], "b")) {
					curMode = ModeInOut;
				} if( StringHelper.uf(argumentModes[i], "t")) {
					curMode = ModeReturn;
				}
				argumentModesArray[i] = curMode;	
			}
              			
			return argumentModesArray;
		}

		/// <summary>
		/// Used when no mode information exists; every argument is taken as input.
		/// </summary>
		private int[] CreateDefaultModes(int argumentCount) {
			int[] returnValue = new int[argumentCount];
			int count = 0;
			while(count < argumentCount) {
				returnValue[count] = ModeIn;
				++count;
			}
			return returnValue;
		}
#endregion

        #region Abstract Method Implementations
		/// <summary>
		/// Runs the catalog query through the protocol layer and returns the cursor that
		/// ReadProcedures walks.
		/// </summary>
		protected internal override IChainCursor CreateFetchOperation
			(DataReaderOptions options, bool isStruct,
			bool isTable)
		{
			IChainCursor result = ProtocolRunner.Start
				(new MetaRequest
				(isStruct, 
				isTable,
				L(), 
				GetConnection(), 
				this));
			return result;
		} 
#endregion
		
    }
}
