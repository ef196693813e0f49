/*
 * Builds a ColumnCollection of column-name-to-value entries from a parsed SQL statement and its
 * bound query parameters, and separately downloads and saves a license file. BuildParameters
 * resets the per-call state, sorts the statement by kind and hands it to AddStatementParameters.
 * That method feeds SET/VALUES columns and WHERE criteria into AddParameterValues, which resolves
 * and formats each value and stores it through AddColumnValue. The parser, output collection,
 * mapped-name counter and a lazily cached map of statement source tables are shared fields across
 * these calls, and SetCheckExtraInfo must be called before BuildParameters to take effect.
 * LicenseFileWriter.Apply validates its inputs, requests license data, checks its header and
 * writes it to a .lic file.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
	/// <summary>
	/// One binder is tied to one DataConnection; BuildParameters may be called repeatedly, but the
	/// source-table cache in definedTables is filled once and is not reset between calls.
	/// </summary>
	internal class SqlParameterBinder {

		/// <summary>
		/// Compared with query.GetCommandType(); a match marks the query as a stored procedure,
		/// which yields an empty result.
		/// </summary>
		private const int StoredProcedureCommandType = 4;

		/// <summary>
		/// Internal codes for the statement kind chosen in BuildParameters; OtherStatement means
		/// column values are skipped and only criteria are read.
		/// </summary>
		private const int OtherStatement = 0;
		private const int InsertStatement = 1;
		private const int UpdateStatement = 2;
		private const int DeleteStatement = 3;
		private const int GetDeletedStatement = 4;

		/// <summary>
		/// Data type codes compared against ColumnInfo.GetDataType() to decide whether a value must
		/// be parsed and reformatted rather than passed through as text.
		/// </summary>
		private const int StringDataType = 16;
		/// <summary>
		/// Size used for the fallback string ColumnInfo when a column is not found among the
		/// statement's source tables.
		/// </summary>
		private const int DefaultColumnSize = 2000;
		private const int IntegerDataType = 7;
		private const int LongDataType = 8;
		private const int DecimalDataType = 15;
		private const int DateDataType = 6;
		private const int TimeDataType = 5;

		private DataConnection context;
		private EvdeFen.Sql.SqlParser parser;
		/// <summary>
		/// Counter for generated "mappedname" keys; reset to 1 per BuildParameters call and
		/// increased on every AddColumnValue call when UseMappedInput is on.
		/// </summary>
		private int parameterIndex;
		/// <summary>
		/// Lazily filled by GetDefinedTables from the first statement that needs it; null means not
		/// yet loaded.
		/// </summary>
		private TypedHashtable<string, ColumnInfoCollection> definedTables;
		private ColumnCollection parameters = new ColumnCollection();
		private bool checkExtraInfo = false;

		public SqlParameterBinder(DataConnection context) {
			this.context = context;
		}

		public void SetCheckExtraInfo(bool checkExtraInfo) {
			this.checkExtraInfo = checkExtraInfo;
		}

		/// <summary>
		/// Returns an empty collection for stored procedures, and for statements whose
		/// GetStatement() is null.
		/// </summary>
		public ColumnCollection BuildParameters(EvdeFen.Sql.SQLQuery query, EvdeFen.Sql.QueryParameterCollection sqlParameters) {
			this.parser = query.GetQuery();
			parameterIndex = 1;
			parameters = new ColumnCollection();
			int statementKind = OtherStatement;

			bool isProcedure = query.GetCommandType() == StoredProcedureCommandType || this.parser.IsStoredProcedure();
			if (!isProcedure) {
				if (this.parser.GetStatementType() == EvdeFen.Sql.StatementType.UNPARSED) {
					// An unparsed statement is tolerated only when
					// DataConnectionHelper.IsCallableQuery accepts the query and the ParseSql
					// option is explicitly false (its default is true); otherwise a
					// ConnectionException is thrown.
					if (!(DataConnectionHelper.IsCallableQuery(context, query) && !ProviderSetup.OptionBuilder.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.ParseSql, true))) {
						throw ErrorFactory.o("ConnectionException", "Invalid statement for the command type specified.", new object[0]);
					}
				}

				if (this.parser.GetStatementType() == EvdeFen.Sql.StatementType.UPDATE) {
					statementKind = UpdateStatement;
				}
				else if (this.parser.GetStatementType() == EvdeFen.Sql.StatementType.INSERT || this.parser.GetStatementType() == EvdeFen.Sql.StatementType.UPSERT) {
					statementKind = InsertStatement;
				}
				else if (this.parser.GetStatementType() == EvdeFen.Sql.StatementType.DELETE) {
					statementKind = DeleteStatement;
				}
				else if (this.parser.GetStatementType() == EvdeFen.Sql.StatementType.GETDELETED) {
					statementKind = GetDeletedStatement;
				}

				if (this.parser.GetStatement() != null) {
					this.AddStatementParameters(parameters, this.parser.GetStatement(), sqlParameters, statementKind);
				}
			}
			return parameters;
		}

		private void AddStatementParameters(ColumnCollection parameters, EvdeFen.Sql.SqlStatement statement, EvdeFen.Sql.QueryParameterCollection sqlParameters, int statementKind) {
			// Statements driven by a sub-select contribute nothing at all, not even their WHERE
			// criteria, because the early return below skips both phases.
			bool isInsertSelect = statement is EvdeFen.Sql.SqlInsertStatement && ((EvdeFen.Sql.SqlInsertStatement)statement).GetSelect() != null;
			bool isUpdateSelect = statement is EvdeFen.Sql.SqlUpdateStatement && ((EvdeFen.Sql.SqlUpdateStatement)statement).GetSelect() != null;
			bool isDeleteSelect = statement is EvdeFen.Sql.SqlDeleteStatement && ((EvdeFen.Sql.SqlDeleteStatement)statement).GetSelect() != null;

			if (isInsertSelect || isUpdateSelect || isDeleteSelect) {
				return;
			}

			if (statement.GetColumns() != null && statementKind != OtherStatement) {
				ColumnInfoCollection tableColumns = null;
				foreach (EvdeFen.Sql.SqlColumn column in statement.GetColumns()) {
					// Column existence and read-only checks run only for UPDATE and only when
					// FlexibleSchema is off; the table's column list is fetched once, on the first
					// column, and reused for the rest.
					if (statementKind == UpdateStatement && !ProviderSetup.OptionBuilder.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.FlexibleSchema, false)) {
						if (tableColumns == null) {
							EvdeFen.Sql.SqlTable table = statement.GetTable();
							tableColumns = context.GetColumnsWithFlags(table.GetCatalog(), table.GetSchema(), table.GetName(), false, true);
						}
						runCheckColumn(context, column, tableColumns);
					}
					if (column is EvdeFen.Sql.SqlGeneralColumn) {
						// Passing a null value expression makes AddParameterValues fall back to
						// the column's own value expression, and extractArrayColumn true lets
						// repeated columns accumulate into a list.
						this.AddParameterValues(parameters, (EvdeFen.Sql.SqlGeneralColumn)column, null, sqlParameters, true);
					}
				}
			}

			if (statement.GetCriteria() != null) {
				// With loose evaluation every comparison under AND, OR and NOT is harvested;
				// otherwise only pure AND chains of equalities are used.
				if (context.GetBoolProperty("EnableLooseCriteriaEvaluation", false)) {
					this.AddCriteriaParameters(parameters, statement.GetCriteria(), sqlParameters);
				}
				else {
					this.AddEqualityParameters(parameters, (EvdeFen.Sql.SqlExpression)statement.GetCriteria(), sqlParameters);
				}
			}
		}

		/// <summary>
		/// Recurses through NOT and both sides of any logical condition, taking any comparison
		/// operator, but only when the column is on the left side.
		/// </summary>
		private void AddCriteriaParameters(ColumnCollection parameters, EvdeFen.Sql.SqlExpression expression, EvdeFen.Sql.QueryParameterCollection sqlParameters) {
			if (expression is EvdeFen.Sql.SqlConditionNot) {
				this.AddCriteriaParameters(parameters, ((EvdeFen.Sql.SqlConditionNot)expression).GetCondition(), sqlParameters);
			}
			else if (expression is EvdeFen.Sql.SqlCriteria) {
				EvdeFen.Sql.SqlCriteria criteria = (EvdeFen.Sql.SqlCriteria)expression;
				if (criteria.GetLeft() is EvdeFen.Sql.SqlGeneralColumn) {
					this.AddParameterValues(parameters, (EvdeFen.Sql.SqlGeneralColumn)criteria.GetLeft(), criteria.GetRight(), sqlParameters, false);
				}
			}
			else if (expression is EvdeFen.Sql.SqlCondition) {
				this.AddCriteriaParameters(parameters, ((EvdeFen.Sql.SqlCondition)expression).GetLeft(), sqlParameters);
				this.AddCriteriaParameters(parameters, ((EvdeFen.Sql.SqlCondition)expression).GetRight(), sqlParameters);
			}
		}

		/// <summary>
		/// Returns false to stop the walk; hitting any non-AND operator clears the whole
		/// collection, including column values added earlier. Example: WHERE a = 1 OR b = 2 leaves
		/// nothing, while WHERE a = 1 AND b &gt; 2 yields only a, since non-equality comparisons
		/// are skipped without failing.
		/// </summary>
		private bool AddEqualityParameters(ColumnCollection parameters, EvdeFen.Sql.SqlExpression expression, EvdeFen.Sql.QueryParameterCollection sqlParameters) {
			if (expression is EvdeFen.Sql.SqlCriteria) {
				EvdeFen.Sql.SqlCriteria criteria = (EvdeFen.Sql.SqlCriteria)expression;
				if (criteria.GetOperator() == EvdeFen.Sql.ComparisonType.EQUAL && criteria.GetLeft() is EvdeFen.Sql.SqlGeneralColumn) {
					this.AddParameterValues(parameters, (EvdeFen.Sql.SqlGeneralColumn)criteria.GetLeft(), criteria.GetRight(), sqlParameters, false);
				}
			}
			else if (expression is EvdeFen.Sql.SqlCondition) {
				EvdeFen.Sql.SqlCondition condition = (EvdeFen.Sql.SqlCondition)expression;
				if (condition.GetLogicOp() != EvdeFen.Sql.SqlLogicalOperator.And) {
					parameters.Clear();
					return false;
				}
				if (!this.AddEqualityParameters(parameters, condition.GetLeft(), sqlParameters)) {
					return false;
				}
				if (!this.AddEqualityParameters(parameters, condition.GetRight(), sqlParameters)) {
					return false;
				}
			}
			return true;
		}

		private void AddParameterValues(ColumnCollection columnValuesByParameterName, EvdeFen.Sql.SqlGeneralColumn reference, EvdeFen.Sql.SqlExpression valueExpression, EvdeFen.Sql.QueryParameterCollection parameterValues, bool extractArrayColumn) {
			// The entity name comes from the statement's main table, lowercased, not from the
			// column's own table qualifier.
			string entityName = this.parser.GetStatement().GetTableName().ToLower();
			string columnName = reference.GetColumnName();

			if (valueExpression == null) {
				valueExpression = reference.GetValueExpr();
			}
			string updatedColumnName = columnName;
			// With UseInternalName, the column's "internalcolumnname" extra info replaces the
			// stored key; a null or empty value keeps the name as written.
			if (ProviderSetup.OptionBuilder.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.UseInternalName)) {
				ColumnInfoCollection entityColumns = context.GetColumnsWithFlags((string)null, (string)null, entityName, false, true);
				string normalizedName = NormalizeColumnName(columnName);
				if (entityColumns.e(normalizedName)) {
					updatedColumnName = entityColumns.GetExtraInfo2(normalizedName, "internalcolumnname");
				}
				if (updatedColumnName == null || updatedColumnName.Length <= 0) {
					updatedColumnName = columnName;
				}
			}

			// encoder turns typed values into the stored text form; converter parses text into
			// typed values using the column's type and scale.
			DataValueConverter encoder = context.GetParameterTypeMap();
			DataValueConverter converter = context.GetResultTypeMap();

			ColumnInfoCollection table = null;
			if (reference.GetTable() != null) {
				table = this.GetDefinedTables().GetItem(reference.GetTable().GetValidName());
			}
			else {
				table = this.GetDefinedTables().GetItem(entityName);
			}

			EvdeFen.Sql.ColumnInfo columnInfo = new EvdeFen.Sql.ColumnInfo(reference.GetColumnName(), StringDataType, DefaultColumnSize);
			if (table != null && table.e(reference.GetColumnName())) {
				// The matched ColumnInfo is taken out of the cached table map and used for typing;
				// unmatched columns are treated as strings.
				columnInfo = table.RemoveItem(reference.GetColumnName());
			}

			// With SetCheckExtraInfo(true), columns for which StringUtil.Xh holds on their
			// "info:value" extra info are skipped entirely.
			if (this.checkExtraInfo && StringUtil.Xh(columnInfo.GetExtraInfo("info:value"))) {
				return;
			}

			// When SqlTokenizerHelper.r holds, the expression is handled as a bound parameter: its
			// name is cast out of the SqlValueExpression and looked up in the supplied parameters.
			if (SqlTokenizerHelper.r(valueExpression)) {
				EvdeFen.Sql.QueryParameter parameter = AddRemainingParameter(parameterValues, ((EvdeFen.Sql.SqlValueExpression)valueExpression).GetParameterName());
				// Nothing is added if the parameter is not found, its value is null, or a value
				// already exists under the raw column name.
				if (parameter != null && parameter.GetOriginalValue() != null && !columnValuesByParameterName.ContainsKey(columnName)) {
					string string0;
					object originalValue = parameter.GetOriginalValue();
					if (originalValue is string) {
						// String parameter values for numeric, date and time columns are parsed
						// and reformatted so the stored text matches the column type; e.g. "42"
						// for an IntegerDataType column is converted and then formatted by the
						// encoder, while other strings pass through verbatim.
						if (IntegerDataType == columnInfo.GetDataType()
						    || LongDataType == columnInfo.GetDataType()
						    || DecimalDataType == columnInfo.GetDataType()
						    || DateDataType == columnInfo.GetDataType()
						    || TimeDataType == columnInfo.GetDataType()) {
							object convertedValue = converter.ConvertString((string)originalValue, columnInfo.GetDataType(), columnInfo.GetScale());
							string0 = encoder.FormatValue(convertedValue);
						}
						else {
							string0 = (string)originalValue;
						}
					}
					else {
						string0 = encoder.FormatValue(parameter.GetOriginalValue());
					}

					if (string0 != null) {
						this.AddColumnValue(columnValuesByParameterName, updatedColumnName, string0, extractArrayColumn);
					}
				}
			}
			else if (valueExpression is EvdeFen.Sql.SqlExpressionList) {
				// Builds a parenthesised, comma-separated list, e.g. IN ('a', @p) with @p = "b" on
				// a string column becomes "('a','b')", and (1, 2) on a numeric column becomes
				// "(1,2)".
				SqlTextBuilder listvalues = new SqlTextBuilder();
				EvdeFen.Sql.SqlExpression[] exprs = ((EvdeFen.Sql.SqlExpressionList)valueExpression).GetExprList();
				for (int i = 0; i < exprs.Length; i++) {
					EvdeFen.Sql.SqlExpression expression = exprs[i];
					if (listvalues.U() > 0) {
						listvalues.Ym(",");
					}
					EvdeFen.Sql.SqlValueType valueType = EvdeFen.Sql.SqlValueType.UNKNOWN;
					string string0 = "";
					if (SqlTokenizerHelper.r(expression)) {
						EvdeFen.Sql.QueryParameter parameter = AddRemainingParameter(parameterValues, ((EvdeFen.Sql.SqlValueExpression)expression).GetParameterName());
						if (parameter != null && parameter.GetOriginalValue() != null && !columnValuesByParameterName.ContainsKey(columnName)) {
							// For parameters, the quoting type comes from the column's data type
							// rather than from the value; an unresolved parameter leaves an empty,
							// unquoted entry.
							valueType = DataConnectionHelper.ToSqlValueType(columnInfo.GetDataType());
							object originalValue = parameter.GetOriginalValue();
							if (originalValue is string) {
								if (IntegerDataType == columnInfo.GetDataType()
								    || LongDataType == columnInfo.GetDataType()
								    || DecimalDataType == columnInfo.GetDataType()
								    || DateDataType == columnInfo.GetDataType()
								    || TimeDataType == columnInfo.GetDataType()) {
									object convertedValue = converter.ConvertString((string)originalValue, columnInfo.GetDataType(), columnInfo.GetScale());
									string0 = encoder.FormatValue(convertedValue);
								}
								else {
									string0 = (string)originalValue;
								}
							}
							else {
								string0 = encoder.FormatValue(originalValue);
							}
						}
					}
					else {
						EvdeFen.Sql.SqlValue valObj = expression.Evaluate();
						valueType = valObj.GetValueType();
						string valueStr = valObj.GetValueAsString("");
						if (valueType == EvdeFen.Sql.SqlValueType.NUMBER) {
							// Numeric literals are converted through DataValueConverter.Instance,
							// not the connection's result converter.
							object convertedValue = DataValueConverter.Instance.ConvertString(valueStr, columnInfo.GetDataType(), columnInfo.GetScale());
							string0 = encoder.FormatValue(convertedValue);
						}
						else {
							string0 = valueStr;
						}
					}

					// Only STRING and DATETIME entries are wrapped in single quotes; numbers and
					// unknown types are appended bare.
					if (valueType == EvdeFen.Sql.SqlValueType.STRING || valueType == EvdeFen.Sql.SqlValueType.DATETIME) {
						listvalues.Ym("'").Ym(string0).Ym("'");
					}
					else {
						listvalues.Ym(string0);
					}
				}

				this.AddColumnValue(columnValuesByParameterName, updatedColumnName, "(" + listvalues.ToString() + ")", extractArrayColumn);
			}
			else if (valueExpression is EvdeFen.Sql.SqlValueExpression) {
				string string0;

				EvdeFen.Sql.SqlValue value = valueExpression == null ? null : valueExpression.Evaluate();

				// A NULL literal, or an expression that evaluates to null, adds no entry.
				if (value != null && value.GetValueType() != EvdeFen.Sql.SqlValueType.NULL) {
					if (IntegerDataType == columnInfo.GetDataType()
					    || LongDataType == columnInfo.GetDataType()
					    || DecimalDataType == columnInfo.GetDataType()) {
						// Numeric literals go through DataValueConverter.Instance, while
						// non-numeric literals for numeric columns, such as quoted text, are
						// parsed by the connection's converter.
						if (value.GetValueType() == EvdeFen.Sql.SqlValueType.NUMBER) {
							object convertedValue = DataValueConverter.Instance.ConvertString(value.GetValueAsString((string)null), columnInfo.GetDataType(), columnInfo.GetScale());
							string0 = encoder.FormatValue(convertedValue);
						}
						else {
							object convertedValue = converter.ConvertString(value.GetValueAsString((string)null), columnInfo.GetDataType(), columnInfo.GetScale());
							string0 = encoder.FormatValue(convertedValue);
						}
					}
					else if (DateDataType == columnInfo.GetDataType() || TimeDataType == columnInfo.GetDataType()) {
						string stringDateOrTime = value.GetValueAsString((string)null);
						object convertedDateOrTime;
						try {
							convertedDateOrTime = converter.ConvertString(stringDateOrTime, columnInfo.GetDataType(), columnInfo.GetScale());
						}
						catch (LogException e) {
							if (context.GetBoolOption(EvdeFen.Sql.DbOptions.SupportsDateLiterals, false)) {
								// The statement being executed will have to perform type conversion
								convertedDateOrTime = stringDateOrTime;
							}
							else {
								throw e;
							}
						}
						// The fallback raw string from the catch block is passed to the encoder
						// like a converted value.
						string0 = encoder.FormatValue(convertedDateOrTime);
					}
					else {
						// Values for all other column types are stored as their literal text
						// without conversion.
						string0 = value.GetValueAsString((string)null);
					}

					if (string0 != null) {
						this.AddColumnValue(columnValuesByParameterName, updatedColumnName, string0, extractArrayColumn);
					}
				}
			}
		}

		private TypedHashtable<string, ColumnInfoCollection> GetDefinedTables() {
			// Loaded once; if GetStatementSources throws, the empty map stays, and every column
			// then uses the default string ColumnInfo.
			if (definedTables == null) {
				definedTables = new TypedHashtable<string, ColumnInfoCollection>();

				if (this.parser.GetStatement() != null) {
					try {
						definedTables = context.GetStatementSources(this.parser.GetStatement());
					}
					catch (Exception) {
					}
				}
			}
			return definedTables;
		}

		private static void runCheckColumn(DataConnection context, EvdeFen.Sql.SqlColumn reference, ColumnInfoCollection columns) {
			// Raises ColumnDoesNotExistException when columns.e returns false for the name, then
			// ReadOnlyException for read-only columns unless the connection property
			// allowreadonlycolumnsinupdate is true.
			if (!columns.e(reference.GetColumnName())) {
				throw ErrorFactory.o("ColumnDoesNotExistException", "The column [{0}] does not exist", new object[] {reference.GetColumnName()});
			}

			if (context.GetBoolProperty("allowreadonlycolumnsinupdate", false) == false && columns.IsReadonlyByName(reference.GetColumnName())) {
				throw ErrorFactory.o("ReadOnlyException", "Column [{0}] could not be updated. This column is read-only.", new object[] {reference.GetColumnName()});
			}
		}

		private static EvdeFen.Sql.QueryParameter AddRemainingParameter(EvdeFen.Sql.QueryParameterCollection parameters, string parameterName) {
			EvdeFen.Sql.QueryParameter parameter = DataConnectionHelper.FindParameterByName(parameters, parameterName);
			return parameter;
		}

		/// <summary>
		/// Names without '#' are returned unchanged, e.g. "Amount" stays "Amount"; names with '#'
		/// go through StringUtil2.U over the span up to the first '#', falling back to
		/// StringUtil.os with "#" and "_" when StringUtil.Xh holds for that result.
		/// </summary>
		private static string NormalizeColumnName(string columnName) {
			string returnName;
			if (columnName.Contains("#")) {
				string connectionName = StringUtil2.U(columnName, 0, columnName.IndexOf('#'));
				if (StringUtil.Xh(connectionName)) {
					connectionName = StringUtil.os(columnName, "#", "_");
				}
				returnName = connectionName;
			}
			else {
				returnName = columnName;
			}
			return returnName;
		}

		private void AddColumnValue(ColumnCollection parameters, string columnName, string value, bool extractArrayColumn) {
			// Names are normalized here unless FlexibleSchema is on, in which case the name is
			// stored exactly as given.
			string normalizedColumnName = ProviderSetup.OptionBuilder.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.FlexibleSchema) ? columnName : NormalizeColumnName(columnName);
			// With UseMappedInput, the real column name is recorded under "map:mappednameN" and
			// the value is stored under "mappednameN". Example: the first value is stored as
			// mappedname1 and the next as mappedname2, so keys never repeat and the list merge
			// below does not occur.
			if (ProviderSetup.OptionBuilder.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.UseMappedInput)) {
				parameters.o("map:mappedname" + this.parameterIndex, normalizedColumnName);
				normalizedColumnName = "mappedname" + parameterIndex++;
			}
			// With extractArrayColumn, a repeated column turns into a list. Example: values "a"
			// then "b" for X give RecordList ["a","b"], and a third value is appended. Without the
			// flag, the value is passed to parameters.o under the same key.
			if (parameters.ContainsKey(normalizedColumnName) && extractArrayColumn) {
				object currentValue = parameters.W(normalizedColumnName);
				if (currentValue is RecordList<string>) {
					((RecordList<string>)currentValue).Add(value);
				}
				else {
					string currentStringValue = (string)currentValue;
					parameters.Remove(normalizedColumnName);
					RecordList<string> newValues = new RecordList<string>();
					newValues.Add(currentStringValue);
					newValues.Add(value);
					parameters.o(normalizedColumnName, newValues);
				}
			}
			else {
				parameters.o(normalizedColumnName, value);
			}
		}
	}

    internal sealed class LicenseFileWriter : ITextSource {

        /// <summary>
        /// Returns null; Apply carries all of this type's behaviour.
        /// </summary>
        public string GetText() {
            return null;
        }

        public void Apply(IScriptContext request) {
            string name = request.GetItemText("Name");
            string email = request.GetItemText("Email");
            string productKey = request.GetItemText("ProductKey");
            string fileLocation = request.GetItemText("FileLocation");

            // A trial is requested when StringUtil.Xh holds for the product key; only then are
            // Name and Email required.
            bool isTrialActivation = StringUtil.Xh(productKey);
            if (isTrialActivation) {
                if (StringUtil.Xh(name)) {
                    throw ErrorFactory.o("", "The 'Name' is required.", new object[0]);
                }
                if (StringUtil.Xh(email)) {
                    throw ErrorFactory.o("", "The 'Email' is required.", new object[0]);
                }
            }
            // FileLocation is validated with StringUtil.Xh, then StringUtil.b, then StringUtil.Xo,
            // each with its own error message.
            if (StringUtil.Xh(fileLocation)) {
                throw ErrorFactory.o("", "The 'FileLocation' is required.", new object[0]);
            }
            if (StringUtil.b(fileLocation) == false) {
                throw ErrorFactory.o("", "The location doesn't exist. '{0}'", new object[] {fileLocation});
            }
            if (StringUtil.Xo(fileLocation) == false) {
                throw ErrorFactory.o("", "The FileLocation should be a directory name.", new object[0]);
            }

            // The edition code, build number and provider namespace are sent with the request, and
            // the namespace also becomes the license file's base name.
            string prod = ProviderConfig.EditionCode;
            string isutf = ProviderConfig.BuildNumber;
            string prodlicensefile = ProviderConfig.ProviderNamespace;

            string licenseServer = "licensing.example/lic/";

            string licenseType = isTrialActivation ? "trial license" : "license";

            // The node id from LicenseKeyCodec.r is sent as the nodeid query value.
            string nodeid = LicenseKeyCodec.r();

            SqlTextBuilder url = new SqlTextBuilder();

            // The name is sent both as uid and as name.
            url.Ym("").Ym(licenseServer).Ym("?prod=").Ym(prod).Ym("&nodeid=").Ym(nodeid).Ym("").Ym(isutf).Ym("&uid=").Ym(name).Ym("&name=").Ym(name).Ym("&email=").Ym(email).Ym("&canemail=").Ym("0").Ym("&c=").Ym("1").Ym("&setup=").Ym("true");
            // Trial requests add action "itrial" with exp 0; keyed requests add the product key as
            // sno and action "xset".
            if (isTrialActivation) {
                url.Ym("&a=").Ym("itrial");
                url.Ym("&exp=").Ym("0");
            }
            else {
                url.Ym("&sno=").Ym(productKey);
                url.Ym("").Ym("true");
                url.Ym("&a=").Ym("xset");
            }

            // The session is configured with URL encoding enabled, one retry and the built URL as
            // its template; configuration failures are wrapped with the license type in the
            // message.
            MailSession request2 = new MailSession((DownloadContext)null, (object)this);
            try {
                request2.Resolve("EncodeURL=true");
                request2.SetRetries(1);
                request2.SetTemplate(url.ToString());
            }
            catch (Exception e) {
                throw ErrorFactory.o("", "Unable to download {0} file: {1}", new object[] {licenseType, StringUtil.qD(e), e});
            }
            byte[] responseData = request2.GetBytes();
            string content = StringUtil.qq(responseData);
            // The response text must begin with "REGEDIT4"; otherwise the whole response text is
            // put into the error.
            if (content.StartsWith("REGEDIT4") == false) {
                throw ErrorFactory.o("", "Invalid {0} data: {1}", new object[] {licenseType, content});
            }
            // The file is named after the provider namespace with a .lic extension inside
            // FileLocation, and write failures are wrapped in an error that names the license
            // type.
            string licenseFileName = StringUtil.h(fileLocation, prodlicensefile + ".lic");
            try {
                StringUtil.p(content, licenseFileName, false);
            }
            catch (Exception e) {
                throw ErrorFactory.o("", "Unable to write {0} file: {1}", new object[] {licenseType, StringUtil.qD(e), e});
            }
        }

    }
}
