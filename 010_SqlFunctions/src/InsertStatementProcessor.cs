/*
 * Writes INSERT rows into a cached table instead of the provider, and runs CREATE, DELETE, DROP
 * and other statements against the same cache. ApplyRewrites strips the internal suffix from the
 * table name, retargets a cloned parser at that table, registers each INSERT column in the cached
 * table's ColumnMap and builds string converters for some column types. ReadResult then routes on
 * the statement type. VALUES inserts bind parameters in order and convert literals. INSERT ...
 * SELECT runs the select as its own command and copies each row by position. Both insert paths
 * pass each finished row to the ColumnMap through AddCondition.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class InsertStatementProcessor : DataQueryBase
	{
		/// <summary>
		/// Set in ApplyRewrites only for an INSERT. While it is null, both insert paths add
		/// nothing.
		/// </summary>
		private ColumnMap columnMap;
		/// <summary>
		/// Holds one slot per INSERT column, in the same order. A slot gets a converter only for a
		/// string literal whose table column has one of the listed data types; otherwise it stays
		/// null.
		/// </summary>
		private StringValueConverter[] converters;

		/// <summary>
		/// Runs the three preparation steps in this order, then stores a DataStatement with fetch
		/// size 1 in the statement field. The method itself returns null.
		/// </summary>
		public override IDataStatement PrepareStatement()
		{
			OnPrepared();
			OnExecuting();
			ApplyRewrites();
			statement = new DataStatement(context, new SQLQuery(base.parser, 1));
			IDataStatement result = null;
			return result;
		}

		protected internal override void ApplyRewrites()
		{
			if (base.parser.GetStatement() != null)
			{
				string propName = base.parser.GetStatement().GetTableName();
				if (propName != null)
				{
					propName = SqlSchemaHelper.StripInternalTableSuffix(propName);
					// The stripped name replaces tableInfo, and the catalog and schema are kept.
					tableInfo = new SqlTable(tableInfo.GetCatalog(), tableInfo.GetSchema(), propName);
					// An insert into LastResultInfo first makes sure the results table exists in
					// the bulk rows manager.
					if (StringUtil.EqualsIgnoreCase("LastResultInfo", propName))
					{
						BulkRowsManager rowsManager = context.GetBulkRowsManager();
						if (!rowsManager.TableExists("LastResultInfo"))
						{
							rowsManager.CreateResultsTable();
						}
					}

					SqlParser parserClone = (SqlParser) base.parser.Clone();
					parserClone.GetStatement().SetTable(tableInfo);
					base.parser = parserClone;
					if (base.parser.GetInsert() != null)
					{
						// Metadata is null when loading failed. In that case no converters are
						// built and every slot stays null.
						ColumnInfoCollection tableMetaData = LoadTableMetadata();
						SqlCollection<SqlColumn> columns = base.parser.GetInsert().GetColumns();
						int i = 0;
						int c = columns.Size();
						this.converters = new StringValueConverter[c];
						columnMap = context.GetCacheProvider().GetCachingDataAccess().GetOrCreateTable(tableInfo, true);
						while (i < c)
						{
							SqlColumn column = columns.Get(i);
							// Every INSERT column is added to the map, so map.IndexOf can find it
							// by name later.
							columnMap.AddSqlColumn(column);
							// A converter is considered only for a literal (not a parameter) whose
							// value is a string and whose column is found in the metadata.
							if (!column.IsValueParameter() && column.EvaluateValue().GetOriginalValue() is string && tableMetaData != null && tableMetaData.ContainsColumn(column.GetColumnName()))
							{
								ColumnInfo info = tableMetaData.RemoveItem(column.GetColumnName());
								int dataType = info.GetDataType();
								// Only data type codes 5, 6, 7, 8 and 15 get a converter, built
								// with that column's scale.
								if (7 == dataType || 8 == dataType || 15 == dataType || 6 == dataType || 5 == dataType)
								{
									int scale = info.GetScale();
									this.converters[i] = new StringValueConverter(context.GetValueFormatter(), context.GetValueParser(), dataType, scale);
								}
							}

							i++;
						}
					}
				}
			}
		}

		protected internal override IResultSet ReadResult()
		{
			// After ApplyRewrites, an INSERT uses columnMap. CREATE, DELETE and DROP go to the
			// cache and return an empty result with limit 0.
			CachingDataAccess4 cache = context.GetCacheProvider().GetCachingDataAccess();
			SqlStatement sqlStatement = base.parser.GetStatement();
			if (sqlStatement is SqlInsertStatement)
			{
				SqlInsertStatement insert = (SqlInsertStatement) sqlStatement;
				if (insert.GetSelect() != null)
				{
					IResultSet result = InsertFromSelect((SqlInsertStatement) sqlStatement, columnMap);
					return result;
				}
				else
				{
					IResultSet result = InsertValues((SqlInsertStatement) sqlStatement, columnMap);
					return result;
				}
			}
			else if (sqlStatement is SqlCreateTableStatement)
			{
				cache.CreateTable((SqlCreateTableStatement) sqlStatement);
				IResultSet result = new ResultSetChain(context, null).WithLimit(0).GetResultSet();
				return result;
			}
			else if (sqlStatement is SqlDeleteStatement)
			{
				cache.DeleteRows((SqlDeleteStatement) sqlStatement, parameters);
				IResultSet result = new ResultSetChain(context, null).WithLimit(0).GetResultSet();
				return result;
			}
			else if (sqlStatement is SqlDropStatement)
			{
				cache.DropTable((SqlDropStatement) sqlStatement);
				IResultSet result = new ResultSetChain(context, null).WithLimit(0).GetResultSet();
				return result;
			}
			else
			{
				// Any other statement type runs as a query against the cache, with the normal
				// fetch size and mode.
				statement = cache.CreateStatement(new SQLQuery(base.parser, fetchSize, (string)null, (string)null));
				IResultSet result = cache.ExecuteQuery(statement, parameters, mode);
				return result;
			}
		}

		/// <summary>
		/// Builds one row sized to the map's column count. Each INSERT column's value goes to the
		/// map index of its name, so table columns not named in the INSERT get no value here.
		/// </summary>
		private IResultSet InsertValues(SqlInsertStatement insert, ColumnMap map)
		{
			if (columnMap != null)
			{
				SqlCollection<SqlColumn> columns = insert.GetColumns();
				// Parameters are used up in order, one per parameter column, separately from i.
				// Example: columns (a, ?, 'x', ?) take parameter 0 for the second column and
				// parameter 1 for the fourth.
				int parameterIndex = 0;
				ValueList columnValues = new ValueList(map.Count());
				columnValues.SetSize(map.Count());
				int i = 0;
				while (i < columns.Size())
				{
					SqlColumn column = columns.Get(i);
					int columnIndex = map.IndexOf(column.GetColumnName());
					string value = null;
					if (column.IsValueParameter())
					{
						// Too few parameters, or a null parameter entry, stops the insert with a
						// bind error that names the parameter.
						if (parameterIndex >= parameters.Size())
						{
							throw new LogException("EvdeFenStatement", ErrorFactory.Format("Unable to bind the parameter: {0}.", new object[] {((SqlValueExpression) column.GetValueExpr()).GetParameterName()}));
						}

						QueryParameter param = parameters.Get(parameterIndex++);
						if (param == null)
						{
							throw new LogException("EvdeFenStatement", ErrorFactory.Format("Unable to bind the parameter: {0}.", new object[] {((SqlValueExpression) column.GetValueExpr()).GetParameterName()}));
						}

						// Parameter values become text using the connection's time formats and the
						// current culture.
						value = SqlValue.GetValueAsString(param.GetOriginalValue(), (string)null, this.context.GetTimeFormats(), CultureInfo.CurrentCulture);
					}
					else
					{
						value = ConvertColumnValue(column, i);
					}

					// A null from either branch, including a SQL NULL literal, is stored as
					// NullValues.Marker.
					columnValues.SetAt(columnIndex, value == null ? NullValues.Marker : value);
					i++;
				}

				map.AddCondition(columnValues);
			}

			// The result has a limit of 1. It is returned even when columnMap is null and nothing
			// was inserted.
			IResultSet result = new ResultSetChain(context, null).WithLimit(1).GetResultSet();
			return result;
		}

		private IResultSet InsertFromSelect(SqlInsertStatement insert, ColumnMap map)
		{
			if (columnMap != null)
			{
				SqlQueryStatement querySt = insert.GetSelect();
				DataQueryBase command = new CommandFactory().CreateParsedCommand(context, new SqlParser(querySt));
				// The SELECT runs as its own command, created by CommandFactory and given this
				// statement's parameters.
				IResultSet rows = command.ExecuteQuery2(parameters);
				// Each selected row becomes one cached row. The select's columns are taken by
				// position and written under the INSERT's column names where they are given.
				SqlCollection<SqlColumn> targets = insert.GetColumns();
				while (rows.Next())
				{
					int valueIndex = 0;
					// The select list is expanded again for every row, which turns * into concrete
					// column names.
					SqlCollection<SqlColumn> columns = this.ExpandColumns(querySt);
					ValueList columnValues = new ValueList(map.Count());
					columnValues.SetSize(map.Count());
					int i = 0;
					while (i < columns.Size())
					{
						// Target names come from the INSERT column list by position; past its end,
						// the select's own column name is used. Example: INSERT INTO t (a) SELECT
						// x, y puts x into a and y into y.
						SqlColumn column = i < targets.Size() ? targets.Get(i) : columns.Get(i);
						int columnIndex = map.IndexOf(column.GetColumnName());
						// Values are read by position with type code 16 and cast to string. Unlike
						// InsertValues, a null is stored as null, not as the marker.
						string value = (string) rows.GetValue(valueIndex++, 16);
						columnValues.SetAt(columnIndex, value);
						i++;
					}

					map.AddCondition(columnValues);
				}
			}

			IResultSet result = new ResultSetChain(context, null).WithLimit(1).GetResultSet();
			return result;
		}

		/// <summary>
		/// Loads column metadata for the target table with the internal suffix stripped from its
		/// name.
		/// </summary>
		private ColumnInfoCollection LoadTableMetadata()
		{
			string tableName = tableInfo.GetName();
			tableName = tableName != null ? SqlSchemaHelper.StripInternalTableSuffix(tableName) : tableName;
			ValidationOptions options = new ValidationOptions();
			options.RequireValue = true;
			options.CheckRange = false;
			options.AllowNull = false;
			ColumnInfoCollection metadata;
			try
			{
				metadata = new ColumnInfoCollection(context.GetTableColumns(tableInfo.GetCatalog(), tableInfo.GetSchema(), tableName, options));
			}
			catch (Exception ex)
			{
				// Any failure is logged under META and produces null, so ApplyRewrites skips
				// building converters.
				context.Log(StringUtil.GetExceptionMessage(ex), 1, "META", "Cache ");
				metadata = null;
			}

			return metadata;
		}

		/// <summary>
		/// Turns a literal into text. SQL NULL gives null, and a string with a converter at this
		/// position is parsed and reformatted. Anything else uses its plain string form.
		/// </summary>
		private string ConvertColumnValue(SqlColumn column, int index)
		{
			SqlValue valueObj = column.EvaluateValue();
			object value = valueObj.GetOriginalValue();
			string result;
			if (valueObj.GetValueType() == SqlValueType.NULL)
			{
				result = null;
			}
			else if (value is string && converters[index] != null)
			{
				result = converters[index].Convert((string) value);
			}
			else
			{
				result = valueObj.GetValueAsString((string)null);
			}

			return result;
		}

		/// <summary>
		/// Returns the select list with each * replaced by column names. For a temp table they come
		/// from columnMap; otherwise they come from the context's columns for the select's table.
		/// </summary>
		private SqlCollection<SqlColumn> ExpandColumns(SqlQueryStatement query)
		{
			SqlCollection<SqlColumn> expanded = new SqlCollection<SqlColumn>();
			SqlCollection<SqlColumn> columns = query.GetColumns();
			int i = 0;
			while (i < columns.Size())
			{
				SqlColumn column = columns.Get(i);
				if (column is SqlWildcardColumn)
				{
					ColumnInfo[] info;
					if (SqlUtilities.IsTempTable(query.GetTableName()))
					{
						info = columnMap.GetColumns();
					}
					else
					{
						SqlTable table = query.GetTable();
						info = context.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
					}

					ColumnInfo[] args = info;
					int length = args.Length;
					int k = 0;
					while (k < length)
					{
						ColumnInfo c = args[k];
						expanded.Add(new SqlGeneralColumn(c.GetColumnName()));
						k++;
					}
				}
				else
				{
					expanded.Add(column);
				}

				i++;
			}

			SqlCollection<SqlColumn> result = expanded;
			return result;
		}
	}
}
