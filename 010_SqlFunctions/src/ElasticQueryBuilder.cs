namespace SqlFunctions {
	using System;
	using EvdeFen.Sql;

	/// <summary>
	/// Stateful builder: one instance keeps what BuildProjection produced, and the getters below
	/// expose it. BuildProjection recreates the aggregation and script field lists and resets
	/// sourceFields, but it only ever sets hasSubFieldColumns, hasSpecialColumns, documentAlias and
	/// countColumn, only ever clears canPage and canScroll, and only adds to MissingValues. Reusing
	/// one instance for a second statement therefore keeps those values from the first.
	/// </summary>
	internal class ElasticQueryBuilder : QueryBuilderBase {
		/// <summary>
		/// Read only in BuildCriteria, for a column marked not searchable when no evaluation result
		/// is attached: false makes that filter throw, true emits a match_all clause in its place.
		/// </summary>
		public void SetEnhancedSqlEnabled(bool enabled) {
			enhancedSqlEnabled = enabled;
		}
		/// <summary>
		/// The version decides whether composite aggregations are used, whether terms buckets order
		/// by _key or _term, whether _id is addressed as _uid, whether the join-field filter is
		/// added and whether GROUP BY checks join columns; it is also handed to the scripting
		/// engine.
		/// </summary>
		public void SetServerVersion(double version) {
			serverVersion = version;
			scriptEngine.SetVersion(version);
		}
		/// <summary>
		/// Only forwarded to the scripting engine, which produces the script text for script-based
		/// buckets and script fields.
		/// </summary>
		public void SetScriptLanguage(string language) {
			scriptEngine.SetLanguage(language);
		}
		/// <summary>
		/// With a result attached, most unsupported constructs are recorded on it and building goes
		/// on with the rest; with null, many of the same cases throw LogException instead.
		/// </summary>
		public void SetEvaluationResult(ElasticsearchEvaluationResult result) {
			evaluationResult = result;
		}
		/// <summary>
		/// Uses limit only when it is positive and below pageSize: limit 50 with pageSize 1000
		/// gives 50, while limit 0, the initial -1 or the int.MaxValue set for a missing LIMIT all
		/// give 1000. BuildAggregation sizes composite sources with the same expression.
		/// </summary>
		public int GetEffectivePageSize() {
			var size = limit > 0 && limit < pageSize ? limit : pageSize;
			return size;
		}
		/// <summary>
		/// Zero or negative sizes fall back to 1000, the field's initial value, so pageSize stays
		/// positive for GetEffectivePageSize.
		/// </summary>
		public void SetPageSize(int size) {
			if (size <= 0) {
				pageSize = 1000;
			} else {
				pageSize = size;
			}
		}
		/// <summary>
		/// The raw OFFSET and LIMIT expressions copied from the SELECT statement by
		/// BuildProjection, kept next to the evaluated limit and offset values.
		/// </summary>
		public SqlExpression OffsetExpression;
		public SqlExpression LimitExpression;
		/// <summary>
		/// True when no _source list was chosen and no script field exists; a scriptFields list
		/// that was never created (null before any BuildProjection) counts as empty.
		/// </summary>
		public bool HasNoSourceFields() {
			var empty = StringUtil.IsNullOrEmpty(sourceFields) && (scriptFields == null || scriptFields.GetCount() == 0);
			return empty;
		}
		/// <summary>
		/// Returns the field itself, so callers see and can change the nodes BuildProjection built.
		/// </summary>
		public GrowList<QueryNode2> GetAggregations() {
			var result = this.aggregations;
			return result;
		}
		public GrowList<QueryNode2> GetScriptFields() {
			var result = scriptFields;
			return result;
		}
		/// <summary>
		/// Holds '*', a bracketed list of quoted fields such as [ "name", "age" ], or an empty
		/// string, as chosen at the end of BuildProjection.
		/// </summary>
		public string GetSourceFields() {
			var result = sourceFields;
			return result;
		}
		/// <summary>
		/// Set when a selected name that is not a column contained '[' or '.' and was cut back to
		/// its base column.
		/// </summary>
		public bool HasSubFieldColumns() {
			var result = hasSubFieldColumns;
			return result;
		}
		/// <summary>
		/// The JSON sort array from BuildSort, or an empty string; BuildProjection leaves it as it
		/// was when a GROUP BY node was built.
		/// </summary>
		public string GetSortClause() {
			var result = sortClause;
			return result;
		}
		/// <summary>
		/// canPage and canScroll start true and BuildProjection switches them off for GROUP BY or
		/// DISTINCT queries; nothing in this class sets them back to true.
		/// </summary>
		public bool CanPage() {
			var result = canPage;
			return result;
		}
		public bool CanScroll() {
			var result = canScroll;
			return result;
		}
		/// <summary>
		/// Set by SELECT *, by every formula column that is processed and by selecting the _score
		/// source field.
		/// </summary>
		public bool HasSpecialColumns() {
			var result = hasSpecialColumns;
			return result;
		}
		/// <summary>
		/// Alias of the DOCUMENT(*) column, empty while none has been selected.
		/// </summary>
		public string GetDocumentAlias() {
			var result = documentAlias;
			return result;
		}
		/// <summary>
		/// The value of a `_score &gt;= x` criterion, stored by BuildCriteria instead of being
		/// written into the query JSON.
		/// </summary>
		public string GetMinScore() {
			var result = minScore;
			return result;
		}
		/// <summary>
		/// COUNT(*), COUNT(constant) or SUM(1) selected without DISTINCT or GROUP BY; BuildQuery
		/// looks at its first parameter and adds an IS NOT NULL test when that parameter is neither
		/// a wildcard nor a value.
		/// </summary>
		public SqlFormulaColumn GetCountColumn() {
			var result = countColumn;
			return result;
		}
		/// <summary>
		/// Maps bucket names to the marker stored when a terms bucket was given a 'missing' value:
		/// 'NULL', '-9999999' or 'DATE-EPOCH'.
		/// </summary>
		public TypedHashtable<string, string> GetMissingValues() {
			var result = MissingValues;
			return result;
		}
		/// <summary>
		/// Walks the SELECT list once to classify columns, then handles the collected formula
		/// columns, then the ORDER BY items still left, and finally picks the _source list. Order
		/// matters: BuildGroupBy runs first so that GroupByAggregations exists and OrderByColumns
		/// has been filled by BuildSort in collect mode before the select walk matches columns and
		/// formulas against them.
		/// </summary>
		public void BuildProjection(SqlStatement statement, ColumnInfoCollection columns) {
			// Cleared so that a statement without GROUP BY leaves both lists null; only BuildSort
			// in collect mode, reached through BuildGroupBy, recreates them.
			OrderByColumns = null;
			OrderBySpecs = null;
			var isDistinct = false;
			var hasGroupBy = false;
			if (statement is SqlSelectStatement) {
				// A negative LIMIT, meaning none was given, becomes int.MaxValue so that size
				// checks such as limit < pageSize fall through to pageSize; an explicit LIMIT 0
				// stays 0.
				limit = ((SqlSelectStatement)statement).GetLimit() >= 0 ? ((SqlSelectStatement)statement).GetLimit() : int.MaxValue;
				// Only positive offsets are kept; zero or negative becomes 0.
				offset = ((SqlSelectStatement)statement).GetOffset() > 0 ? ((SqlSelectStatement)statement).GetOffset() : 0;
				OffsetExpression = ((SqlSelectStatement)statement).GetOffsetExpr();
				LimitExpression = ((SqlSelectStatement)statement).GetLimitExpr();
				// A LIMIT of 0 is reported as unsupported, flagging both the OFFSET and the LIMIT
				// expression.
				if (limit == 0 && evaluationResult != null) {
					evaluationResult.AddUnsupportedElement(((SqlSelectStatement)statement).GetOffsetExpr());
					evaluationResult.AddUnsupportedElement(((SqlSelectStatement)statement).GetLimitExpr());
				}
				if (offset > 0 && evaluationResult != null) {
					// An offset window that ends past 10000 rows is flagged; e.g. OFFSET 9990
					// LIMIT 20 gives 10010, so both expressions are recorded.
					if (offset + limit > 10000) {
						evaluationResult.AddUnsupportedElement(((SqlSelectStatement)statement).GetOffsetExpr());
						evaluationResult.AddUnsupportedElement(((SqlSelectStatement)statement).GetLimitExpr());
					}
				}
				isDistinct = ((SqlSelectStatement)statement).IsDistinct();
				// GROUP BY counts only when the list exists and has at least one item.
				if (((SqlSelectStatement)statement).GetGroupBy() != null && ((SqlSelectStatement)statement).GetGroupBy().Size() > 0) {
					hasGroupBy = true;
				}
			}
			// Fresh lists on every call, so aggregations and script fields from an earlier
			// statement are not carried over.
			this.aggregations = new GrowList<QueryNode2>();
			scriptFields = new GrowList<QueryNode2>();
			QueryNode2 groupNode = null;
			if (hasGroupBy) {
				// With DISTINCT and no evaluation result the GROUP BY is not processed at all;
				// with an evaluation result it is, so its unsupported parts get recorded.
				if (!isDistinct || evaluationResult != null) {
					groupNode = BuildGroupBy(statement, columns);
				}
				// Bucketed results switch off paging and scrolling.
				canPage = false;
				canScroll = false;
			}
			// DISTINCT drops any GROUP BY node, so the DISTINCT columns build their own buckets
			// later through AddAggregation.
			if (isDistinct) {
				canPage = false;
				canScroll = false;
				groupNode = null;
			}
			// Without a GROUP BY node the ORDER BY becomes a plain sort array; with one,
			// BuildGroupBy has already collected the ORDER BY items, and the ones it did not use
			// are handled after the select walk.
			if (groupNode == null) {
				sortClause = BuildSort(statement, columns, false);
			}
			// Reset before the walk; it stays empty when the statement has no select list.
			sourceFields = "";
			// Aggregate and function columns are gathered here and handled in a second pass once
			// the whole select list has been seen.
			var formulaColumns = new GrowList<SqlFormulaColumn>();
			if (statement.GetColumns() != null) {
				var fieldList = new SqlTextBuilder();
				// Flags gathered during the walk decide the _source list at the end: a wildcard
				// gives '*', and a key column with no other source field also gives '*'.
				var hasWildcard = false;
				var hasKeyColumn = false;
				var hasRegularColumn = false;
				var selected = statement.GetColumns();
				for (var index = 0; index < selected.Size(); index++) {
					string columnName = null;
					if (selected.Get(index) is SqlGeneralColumn) {
						columnName = selected.Get(index).GetColumnName();
						// A name that is not a column but looks like a path is cut to its base
						// column: 'addr.city' becomes 'addr', and 'tags[0].x' becomes 'tags'
						// because the bracket comes before the dot. A name that starts with '[' is
						// not cut at the bracket.
						if (!columns.ContainsName(columnName)) {
							var bracketPos = columnName.IndexOf('[');
							var dotPos = columnName.IndexOf('.');
							if (bracketPos > 0 && (dotPos < 0 || bracketPos < dotPos)) {
								columnName = StringUtil2.SubstringRange(columnName, 0, bracketPos);
								hasSubFieldColumns = true;
							} else if (dotPos > 0) {
								columnName = StringUtil2.SubstringRange(columnName, 0, dotPos);
								hasSubFieldColumns = true;
							}
						}
					}
					// SELECT * is rejected together with DISTINCT or GROUP BY whether or not an
					// evaluation result is attached.
					if (selected.Get(index) is SqlWildcardColumn) {
						if (isDistinct) {
							throw new LogException("ElasticsearchAttributeBuilder", "SELECT DISTINCT cannot be used with an asterisk query.");
						}
						if (hasGroupBy) {
							throw new LogException("ElasticsearchAttributeBuilder", "GROUP BY cannot be used with an asterisk query as non-aggregated columns will be selected.");
						}
						hasWildcard = true;
						hasSpecialColumns = true;
					} else if (selected.Get(index) is SqlFormulaColumn) {
						var formula = (SqlFormulaColumn)selected.Get(index);
						// Function names are compared in lower case, so COUNT, Count and count
						// take the same branch.
						var functionName = formula.GetColumnName().ToLower();
						// COUNT(*) or COUNT(constant) without DISTINCT or GROUP BY becomes the
						// count column rather than an aggregation. The test below reads the
						// countColumn field, so once it is set neither this formula nor any later
						// formula in the list is collected.
						if (functionName.Equals("count")) {
							if (formula.GetParameters().Size() == 1) {
								if (formula.GetParameters().Get(0) is SqlWildcardColumn || formula.GetParameters().Get(0) is SqlValueExpression) {
									if (!isDistinct && !hasGroupBy) {
										countColumn = formula;
									}
								}
							}
						} else if (functionName.Equals("sum")) {
							// SUM(1) is rewritten as COUNT(*) with the same alias and treated like
							// a count column; any exception while evaluating the argument is
							// swallowed and the SUM is kept unchanged. Under DISTINCT or GROUP BY
							// the rewritten COUNT(*) is collected as an ordinary aggregate.
							if (formula.GetParameters().Size() == 1) {
								try {
									if (formula.GetParameters().Get(0) is SqlValueExpression && formula.GetParameters().Get(0).Evaluate().GetValueAsInt(0) == 1) {
										var countParams = new SqlCollection<SqlExpression>();
										countParams.Add((SqlExpression)new SqlWildcardColumn());
										formula = new SqlFormulaColumn("COUNT", formula.GetAlias(), countParams);
										if (!isDistinct && !hasGroupBy) {
											countColumn = formula;
										}
									}
								} catch (Exception) {
								}
							}
						} else if (functionName.Equals("document")) {
							// DOCUMENT accepts exactly one '*' argument; any other form throws.
							if (formula.GetParameters().Size() != 1 || !(formula.GetParameters().Get(0) is SqlWildcardColumn)) {
								throw new LogException("ElasticsearchAttributeBuilder", "The DOCUMENT function is only valid with a single '*' parameter.");
							}
							documentAlias = formula.GetAlias();
							// This break leaves the loop over the select list, so columns after
							// DOCUMENT(*) are not examined.
							break;
						}
						if (countColumn == null) {
							formulaColumns.Add(formula);
							// When a GROUP BY node exists and ORDER BY items are left, a formula
							// that matches the first remaining item becomes the bucket order.
							if (OrderByColumns != null && OrderByColumns.GetCount() > 0 && groupNode != null) {
								string orderKey = null;
								// The key follows BuildSort's naming: COUNT(price) gives
								// 'count_price', and a formula with no parameters uses its
								// lower-cased alias.
								if (formula.GetParameters().Size() > 0) {
									orderKey = (formula.GetColumnName() + "_" + ((SqlGeneralColumn)formula.GetParameters().Get(0)).GetColumnName()).ToLower();
								} else {
									orderKey = formula.GetAlias().ToLower();
								}
								// Contains here is a substring test on the first remaining ORDER
								// BY key string.
								if (OrderByColumns.GetAt(0).Contains(orderKey)) {
									// A bucket takes only one order parameter here; if
									// BuildGroupBy already set one, this ORDER BY item is recorded
									// as unsupported.
									if (groupNode.ParameterNames.Contains("order") && evaluationResult != null) {
										evaluationResult.AddUnsupportedElement(OrderBySpecs.GetAt(0));
									} else {
										// Orders the GROUP BY terms by this metric, e.g.
										// {"total":"desc"}, then removes the item from both
										// parallel lists so that no later step applies it again.
										// It is still recorded on the evaluation result as an
										// unsupported OrderBy operation.
										groupNode.AddParameter("order", "{\"" + formula.GetAlias().ToLower() + "\":\"" + (OrderBySpecs.GetAt(0).GetOrder() == OrderType.ASC ? "asc" : "desc") + "\"}");
										object orderSpec = OrderBySpecs.GetAt(0);
										OrderByColumns.RemoveAt(0);
										OrderBySpecs.RemoveAt(0);
										if (evaluationResult != null) {
											evaluationResult.AddUnsupportedOperation(orderSpec, OperationRank.OrderBy);
										}
									}
								} else {
									// A first ORDER BY item that this formula does not match is
									// flagged; this runs once for each such formula column, so the
									// same item can be recorded more than once.
									if (evaluationResult != null) {
										evaluationResult.AddUnsupportedElement(OrderBySpecs.GetAt(0));
									}
								}
							}
						}
						// DISTINCT together with GROUP BY is flagged once for each formula column,
						// or rejected outright when there is no evaluation result.
						if (isDistinct && hasGroupBy) {
							if (evaluationResult != null) {
								evaluationResult.AddUnsupportedElement(formula);
							} else {
								throw new LogException("ElasticsearchAttributeBuilder", "Unable to combine a DISTINCT query with a GROUP BY.");
							}
						}
						hasSpecialColumns = true;
					} else {
						// Plain column; a path name was cut above, so 'addr.city' is looked up
						// here as 'addr'.
						if (columns.ContainsName(columnName)) {
							hasRegularColumn = true;
							// After a wildcard, plain columns are not processed further; the break
							// ends the loop over the select list.
							if (hasWildcard) {
								break;
							}
							// With an evaluation result, plain columns matter only for DISTINCT:
							// each becomes a bucket, and under GROUP BY a column that is not one
							// of the GROUP BY keys flags the whole GROUP BY clause.
							if (evaluationResult != null) {
								if (isDistinct) {
									// The lookup key gets the keyword sub-field the way
									// BuildGroupBy builds its keys; e.g. 'name' with keyword
									// sub-field 'raw' is looked up as 'name.raw'.
									if (hasGroupBy && GroupByAggregations != null && !StringUtil.IsNullOrEmpty(columns.GetExtraInfo2(columnName, "other:sourcefield"))) {
										var subField = GetSubFieldName(columns, columnName, "keyword");
										if (!StringUtil.IsNullOrEmpty(subField)) {
											columnName = columnName + "." + subField;
										}
										if (!GroupByAggregations.ContainsKey(columnName.ToLower())) {
											evaluationResult.AddUnsupportedElement(((SqlSelectStatement)statement).GetGroupBy());
										}
									}
									AddAggregation(selected.Get(index), columns, groupNode);
								}
							} else {
								// Without an evaluation result the column is mapped to its source
								// field and routed: DISTINCT builds a bucket, GROUP BY requires
								// the column to be a GROUP BY key, and otherwise the source field
								// joins the _source list.
								var ordinal = columns.OrdinalByName(columnName);
								var sourceField = columns.GetExtraInfo3(ordinal, "other:sourcefield");
								// columnName gets the keyword sub-field so it matches
								// GroupByAggregations keys; the _source list still uses the bare
								// source field.
								var keywordField = this.GetSubFieldNameAt(columns, ordinal, "keyword");
								if (!StringUtil.IsNullOrEmpty(keywordField)) {
									columnName = columnName + "." + keywordField;
								}
								if (!StringUtil.IsNullOrEmpty(sourceField)) {
									if (isDistinct) {
										// The returned node is passed as the parent for the next
										// DISTINCT column, so the columns either nest as terms
										// buckets or share one composite sources list.
										groupNode = AddAggregation(selected.Get(index), columns, groupNode);
										// With no offset, a terms bucket (priority 1, the value
										// BuildAggregation gives terms buckets) is capped at the
										// LIMIT, which is int.MaxValue when no LIMIT was given.
										if (offset <= 0) {
											if (groupNode.Priority == 1) {
												groupNode.AddParameter("size", limit);
											}
										}
									} else if (hasGroupBy) {
										// GroupByAggregations keys are lower case, hence the
										// ToLower.
										if (!GroupByAggregations.ContainsKey(columnName.ToLower())) {
											throw new LogException("ElasticsearchAttributeBuilder", "'" + selected.Get(index).GetColumnName() + "' is not specified in the GROUP BY clause and thus cannot be selected.");
										}
									} else {
										// Builds a comma-separated list of quoted fields, e.g.
										// "name", "age".
										if (fieldList.GetLength() > 0) {
											fieldList.Append(", ");
										}
										fieldList.Append("\"").Append(sourceField).Append("\"");
									}
									// Selecting the _score source field marks special columns even
									// though the field also went into the list above.
									if (sourceField.Equals("_score")) {
										hasSpecialColumns = true;
									}
								} else if (columns.ColumnAt(ordinal).GetIsKey()) {
									hasKeyColumn = true;
								}
							}
						} else {
							// Unknown names are an error unless the column is a constant, which is
							// accepted and adds nothing.
							if (!(selected.Get(index) is SqlConstantColumn)) {
								throw new LogException("ElasticsearchAttributeBuilder", "'" + selected.Get(index).GetColumnName() + "' is not a valid column.");
							}
						}
					}
				}
				// Second pass over the collected formulas: one already registered in
				// GroupByAggregations under its lower-cased function name is relabeled, the six
				// aggregate names become metric aggregations under the group node, and anything
				// else becomes a script field.
				for (var index = 0; index < formulaColumns.GetCount(); index++) {
					var aggregateName = formulaColumns.GetAt(index).GetColumnName().ToLower();
					if (GroupByAggregations != null && GroupByAggregations.ContainsKey(aggregateName)) {
						QueryNode2 aggregation = GroupByAggregations.GetItem(aggregateName);
						// From Version6Point5 on, the existing node takes the formula alias as its
						// label and, as its leading text, its trailing text plus the alias in
						// brackets; a composite source bucket with trailing text 'key/' and alias
						// 'yr' gets 'key/[yr]'.
						if (serverVersion >= ElasticsearchConnection2.Version6Point5) {
							aggregation.Label = formulaColumns.GetAt(index).GetAlias();
							aggregation.SetLeadingText(aggregation.GetTrailingText() + "[" + formulaColumns.GetAt(index).GetAlias() + "]");
						} else {
							// Older servers rebuild the aggregation detached (attach false) under
							// the same parent only to copy its label and path texts onto the
							// registered node.
							var rebuilt = BuildAggregation((SqlColumn)formulaColumns.GetAt(index), columns, aggregation.GetParent(), false);
							aggregation.Label = rebuilt.Label;
							aggregation.SetLeadingText(rebuilt.GetFullLeadingText());
							aggregation.SetTrailingText(rebuilt.GetFullTrailingText());
						}
					} else {
						// Only these six lower-cased names are aggregated directly; COUNT over a
						// DISTINCT inner formula arrives as 'count' and becomes cardinality inside
						// BuildAggregation.
						if (aggregateName.Equals("count") || aggregateName.Equals("count_distinct") || aggregateName.Equals("avg") || aggregateName.Equals("min") || aggregateName.Equals("max") || aggregateName.Equals("sum")) {
							AddAggregation((SqlColumn)formulaColumns.GetAt(index), columns, groupNode);
						} else {
							this.AddScriptField((SqlColumn)formulaColumns.GetAt(index), columns);
						}
					}
				}
				// ORDER BY items still left after GROUP BY and the projection: when exactly one
				// remains and it is a formula, it orders the group node and is added as a metric
				// under it; every other item is recorded as unsupported.
				if (OrderByColumns != null) {
					var orderNode = groupNode;
					for (var index = 0; index < OrderByColumns.GetCount(); index++) {
						// Applies only when one item remains and a group node exists, e.g. ORDER
						// BY SUM(x) DESC on a grouped query.
						if (groupNode != null && OrderByColumns.GetCount() == 1 && OrderBySpecs.GetAt(index).GetExpr() is SqlFormulaColumn) {
							var orderFormula = (SqlFormulaColumn)OrderBySpecs.GetAt(index).GetExpr();
							orderNode.AddParameter("order", "{\"" + orderFormula.GetAlias().ToLower() + "\":\"" + (OrderBySpecs.GetAt(index).GetOrder() == OrderType.ASC ? "asc" : "desc") + "\"}");
							AddAggregation((SqlColumn)orderFormula, columns, orderNode);
						} else {
							if (evaluationResult != null) {
								evaluationResult.AddUnsupportedElement(OrderBySpecs.GetAt(index));
							}
						}
					}
				}
				// SELECT * without GROUP BY fetches the whole source.
				if (hasWildcard && !hasGroupBy) {
					sourceFields = "*";
				} else {
					// A key column with no other source field, or with only _id once or twice in
					// the list, also falls back to '*'.
					if (hasKeyColumn && ((fieldList.GetLength() == 0) || fieldList.ToString().Equals("\"_id\"") || fieldList.ToString().Equals("\"_id\", \"_id\""))) {
						sourceFields = "*";
					} else {
						if (fieldList.GetLength() > 0) {
							// When scripting is allowed, the list is split on ',', passed through
							// StringUtil.RemoveDuplicates and rejoined with ',' without the space.
							if (ScriptingAllowed) {
								var fields = StringUtil.RemoveDuplicates(StringUtil.SplitOn(fieldList.ToString(), ","));
								fieldList.SetLength(0);
								for (var index = 0; index < fields.Length; index++) {
									if (index > 0) {
										fieldList.Append(",");
									}
									fieldList.Append(fields[index]);
								}
							}
							// Wrapped as JSON array text, e.g. [ "name", "age" ].
							sourceFields = "[ " + fieldList.ToString() + " ]";
						} else {
							// DOCUMENT(*) with no other source field asks for the whole document.
							if (!StringUtil.IsNullOrEmpty(documentAlias)) {
								sourceFields = "*";
							}
						}
					}
				}
				// A count column mixed with plain columns is flagged as unsupported.
				if (evaluationResult != null && hasRegularColumn) {
					if (countColumn != null) {
						evaluationResult.AddUnsupportedElement(countColumn);
					}
				}
			}
		}
		/// <summary>
		/// Builds a bucket for each GROUP BY column and registers it in GroupByAggregations under
		/// its lower-cased field key, and turns any ORDER BY item naming the same key into that
		/// bucket's order. It recreates GroupByAggregations and, through BuildSort in collect mode,
		/// OrderByColumns and OrderBySpecs, so it must run before BuildProjection's select walk
		/// uses them.
		/// </summary>
		public QueryNode2 BuildGroupBy(SqlStatement statement, ColumnInfoCollection columns) {
			GroupByAggregations = new TypedHashtable<string, QueryNode2>();
			QueryNode2 groupNode = null;
			if (statement is SqlQueryStatement) {
				var select = (SqlSelectStatement)statement;
				if (select.GetGroupBy() != null && select.GetGroupBy().Size() > 0) {
					var groupBy = select.GetGroupBy();
					if (groupBy.Size() > 0) {
						// Collect mode fills OrderByColumns and OrderBySpecs; the sort text it
						// returns is empty and is ignored.
						BuildSort(statement, columns, true);
					}
					using (var groupEnum = groupBy.GetEnumerator()) {
						while (groupEnum.MoveNext()) {
							var expr = groupEnum.Current;
							if (expr is SqlColumn) {
								var column = (SqlColumn)expr;
								// Columns with an 'other:joinrelation' entry cannot be grouped;
								// the check runs from Version6 on, or whenever an evaluation
								// result is attached.
								if (serverVersion >= ElasticsearchConnection2.Version6 || evaluationResult != null) {
									if (columns.ContainsName(column.GetColumnName())) {
										if (!StringUtil.IsNullOrEmpty(columns.GetExtraInfo2(column.GetColumnName(), "other:joinrelation"))) {
											if (evaluationResult != null) {
												evaluationResult.AddUnsupportedElement(expr);
											} else {
												throw new LogException("ElasticsearchAttributeBuilder", "The Foreign Key [" + column.GetColumnName() + "] cannot be used in the GROUP BY.");
											}
										}
									}
								}
								// Finds out, by full name, whether this GROUP BY expression also
								// appears in the select list.
								var isSelected = false;
								using (var selectEnum = statement.GetColumns().GetEnumerator()) {
									while (selectEnum.MoveNext()) {
										var selectedColumn = selectEnum.Current;
										if (selectedColumn.GetFullName().Equals(column.GetFullName())) {
											isSelected = true;
										}
									}
								}
								// The expression is skipped only when it is a selected formula the
								// scripting engine does not support; everything else becomes a
								// bucket.
								if (!(isSelected && column is SqlFormulaColumn && !scriptEngine.IsFunctionSupported(column.GetColumnName()))) {
									// Each key chains onto the node returned for the previous key,
									// so multi-column GROUP BY nests buckets or adds composite
									// sources.
									groupNode = AddAggregation(column, columns, groupNode);
									var fieldKey = column.GetColumnName();
									// Two spellings of the key are built for the ORDER BY lookup
									// below: sourceKey from the source field and fieldKey from the
									// column name, each with the keyword sub-field for plain
									// columns; sourceKey is tried first.
									String sourceKey = columns.ContainsName(fieldKey) ? columns.GetExtraInfo2(fieldKey, "other:sourcefield") : "";
									if (!(column is SqlFormulaColumn)) {
										var subField = GetSubFieldName(columns, column.GetColumnName(), "keyword");
										if (!StringUtil.IsNullOrEmpty(subField)) {
											fieldKey = fieldKey + "." + subField;
										}
										sourceKey = sourceKey + "." + subField;
									}
									fieldKey = fieldKey.ToLower();
									sourceKey = sourceKey.ToLower();
									if (groupNode != null) {
										// When the returned node has priority 4 (the composite
										// node) or 2 (the nested wrapper), the key is registered
										// against the last bucket of the first priority 5 child
										// that has children; an existing key is kept.
										if (groupNode.Priority == 4 || groupNode.Priority == 2) {
											if (!GroupByAggregations.ContainsKey(fieldKey)) {
												foreach (QueryNode2 child in groupNode.GetChildren()) {
													if (child.Priority == 5 && child.GetChildren().GetCount() > 0) {
														GroupByAggregations.Put(fieldKey, child.GetChildren().GetAt(child.GetChildren().GetCount() - 1));
														break;
													}
												}
											}
										} else {
											// A terms bucket takes the LIMIT as its size when
											// there is no offset and is registered under fieldKey,
											// keeping the first registration for a repeated key.
											if (offset <= 0) {
												groupNode.AddParameter("size", limit);
											}
											if (!GroupByAggregations.ContainsKey(fieldKey)) {
												GroupByAggregations.Put(fieldKey, groupNode);
											}
										}
										// OrderByColumns was just created by BuildSort above, so
										// it is not null here.
										var orderIndex = OrderByColumns.IndexOf(sourceKey);
										if (orderIndex < 0) {
											orderIndex = OrderByColumns.IndexOf(fieldKey);
										}
										if (orderIndex >= 0) {
											// In a composite, the order goes on the matching
											// source bucket as "asc" or "desc"; otherwise it goes
											// on the terms bucket as an object keyed by _key from
											// Version6 on, or _term before that.
											if (groupNode.Priority == 4) {
												foreach (QueryNode2 source in groupNode.GetChildren()) {
													if (source.Priority == 5) {
														foreach (QueryNode2 sourceNode in source.GetChildren()) {
															if (StringUtil.EqualsIgnoreCase(sourceNode.Label, column.GetColumnName())) {
																sourceNode.AddParameter("order", "\"" + (OrderBySpecs.GetAt(orderIndex).GetOrder() == OrderType.ASC ? "asc" : "desc") + "\"");
																break;
															}
														}
													}
												}
											} else {
												if (serverVersion >= ElasticsearchConnection2.Version6) {
													groupNode.AddParameter("order", "{\"_key\":\"" + (OrderBySpecs.GetAt(orderIndex).GetOrder() == OrderType.ASC ? "asc" : "desc") + "\"}");
												} else {
													groupNode.AddParameter("order", "{\"_term\":\"" + (OrderBySpecs.GetAt(orderIndex).GetOrder() == OrderType.ASC ? "asc" : "desc") + "\"}");
												}
											}
											// Used items are removed from both parallel lists so
											// that BuildProjection does not apply them again.
											OrderByColumns.RemoveAt(orderIndex);
											OrderBySpecs.RemoveAt(orderIndex);
										}
									}
								}
							}
						}
					}
				}
			}
			return groupNode;
		}
		/// <summary>
		/// BuildAggregation with attach true, so new nodes are linked into the aggregation tree or
		/// the top-level list.
		/// </summary>
		private QueryNode2 AddAggregation(SqlColumn column, ColumnInfoCollection columns, QueryNode2 parent) {
			var node = BuildAggregation(column, columns, parent, true);
			return node;
		}
		/// <summary>
		/// Builds the aggregation node for one column and returns the node the next column should
		/// attach to. Formulas the scripting engine supports become script terms buckets, other
		/// formulas become metric aggregations (avg, sum, min, max, value_count, cardinality), and
		/// plain columns become terms buckets, possibly inside a nested wrapper. With attach false
		/// the nodes are built for their labels and paths, though some composite and metric steps
		/// still link nodes; many unsupported cases return null when an evaluation result is
		/// attached.
		/// </summary>
		private QueryNode2 BuildAggregation(SqlColumn column, ColumnInfoCollection columns, QueryNode2 parent, bool attach) {
			// From Version6Point5 on, buckets go into a shared composite aggregation instead of
			// nested terms aggregations.
			var useComposite = serverVersion >= ElasticsearchConnection2.Version6Point5;
			QueryNode2 sources = null;
			if (column is SqlFormulaColumn) {
				var formula = (SqlFormulaColumn)column;
				var functionName = column.GetColumnName().ToLower();
				if (scriptEngine.IsFunctionSupported(functionName)) {
					scriptEngine.ValidateArgCount(functionName, formula.GetParameters().Size());
					var arguments = new RecordList<String>();
					// Exactly one parameter may be a column; the others are evaluated to strings
					// and passed as extra script arguments, e.g. F(col, 2, 'x') gives column index
					// 0 and arguments '2' and 'x'.
					var columnIndex = -1;
					for (var index = 0; index < formula.GetParameters().Size(); index++) {
						if (formula.GetParameters().Get(index) is SqlColumn) {
							if (columnIndex < 0) {
								columnIndex = index;
							} else {
								// A second column parameter is rejected only when an evaluation
								// result is attached; otherwise the first column is kept.
								if (evaluationResult != null) {
									evaluationResult.AddUnsupportedElement(formula);
									return null;
								}
							}
							// A formula over _score is recorded as unsupported and returns null
							// when an evaluation result is attached.
							if (evaluationResult != null && ((SqlColumn)formula.GetParameters().Get(index)).GetColumnName().ToLower().Equals("_score")) {
								evaluationResult.AddUnsupportedElement(formula);
								return null;
							}
						} else {
							arguments.Add(formula.GetParameters().Get(index).Evaluate().GetValueAsString(""));
						}
					}
					// No column parameter at all: recorded as unsupported, and null returned, when
					// an evaluation result is attached.
					if (evaluationResult != null && columnIndex < 0) {
						evaluationResult.AddUnsupportedElement(formula);
						return null;
					}
					var argument = (SqlColumn)formula.GetParameters().Get(columnIndex);
					if (argument is SqlGeneralColumn) {
						var ordinal = columns.OrdinalByName(((SqlGeneralColumn)argument).GetColumnName());
						var sourceField = columns.GetExtraInfo3(ordinal, "other:sourcefield");
						string name;
						// The bucket name is the lower-cased alias, or else the function name.
						if (!StringUtil.IsNullOrEmpty(formula.GetAlias())) {
							name = formula.GetAlias().ToLower();
						} else {
							name = functionName;
						}
						if (!StringUtil.IsNullOrEmpty(sourceField)) {
							var subField = this.GetSubFieldNameAt(columns, ordinal, "keyword");
							if (!StringUtil.IsNullOrEmpty(subField)) {
								sourceField = sourceField + "." + subField;
							}
							// Script terms bucket: the scripting engine builds the script from the
							// function, the source field with its keyword sub-field and the extra
							// arguments.
							var bucket = new QueryNode2(1, name, "terms", "script", scriptEngine.EvaluateWithArgs(functionName, sourceField, arguments));
							// Composite sources use missing_bucket. Plain terms buckets get size
							// int.MaxValue and a 'missing' value picked by the code from
							// GetFunctionLength: 16 gives 'NULL', 11, 8 or 12 give -9999999, 6, 5
							// or 17 give the epoch date, and any other code gets none and is
							// flagged.
							if (useComposite) {
								bucket.AddParameter("missing_bucket", "true");
							} else {
								bucket.AddParameter("size", int.MaxValue);
								var dataType = scriptEngine.GetFunctionLength(functionName);
								if (dataType == 16) {
									bucket.SetParameter("missing", "NULL", true);
									MissingValues.Put(name, "NULL");
								} else {
									if (dataType == 11 || dataType == 8 || dataType == 12) {
										bucket.AddParameter("missing", -9999999);
										MissingValues.Put(name, "-9999999");
									} else {
										if (dataType == 6 || dataType == 5 || dataType == 17) {
											if (!StringUtil.IsNullOrEmpty(columns.GetExtraInfo3(ordinal, "other:serverformat"))) {
												// The epoch is run through FormatDate with the
												// column's server format when one is set; otherwise
												// the literal "0" is used. MissingValues records
												// 'DATE-EPOCH' in both cases.
												bucket.SetParameter("missing", FormatDate("1970-01-01T00:00:00Z", columns.GetExtraInfo3(ordinal, "other:serverformat")), true);
											} else {
												bucket.AddParameter("missing", "0");
											}
											MissingValues.Put(name, "DATE-EPOCH");
										} else {
											if (evaluationResult != null) {
												evaluationResult.AddUnsupportedElement(column);
											}
										}
									}
								}
							}
							string valuePath = "key";
							// With composite enabled and no parent, a new composite node named by
							// CompositeBucketName is created; its trailing text is the JSON path
							// to its buckets, and it goes into the top-level list only when attach
							// is true.
							if (useComposite && parent == null) {
								parent = new QueryNode2(4, CompositeBucketName, "");
								parent.SetTrailingText("/json/aggregations/" + CompositeBucketName + "/buckets/");
								if (attach) {
									this.aggregations.Add(parent);
								}
							}
							// Top level without composite: the leading text is the path to the
							// bucket key, e.g. '/json/aggregations/[yr]/buckets/key', and the
							// trailing text is the path to its buckets.
							if (parent == null) {
								bucket.SetLeadingText("/json/aggregations/[" + name + "]/buckets/" + valuePath);
								bucket.SetTrailingText("/json/aggregations/[" + name + "]/buckets/");
								parent = bucket;
								if (attach) {
									this.aggregations.Add(parent);
								}
							} else if (parent.Priority == 4) {
								sources = null;
								foreach (QueryNode2 child in parent.GetChildren()) {
									if (child.Priority == 5) {
										sources = child;
										break;
									}
								}
								if (sources == null) {
									sources = new QueryNode2(5, "composite", "sources");
									sources.AddParameter("size", (limit > 0 && limit < pageSize ? limit : pageSize));
									parent.AddChild(sources);
								}
								bucket.SetLeadingText("key/[" + name + "]");
								bucket.SetTrailingText("key/");
								sources.AddChild(bucket);
							} else {
								bucket.SetLeadingText("[" + name + "]/buckets/" + valuePath);
								bucket.SetTrailingText("[" + name + "]/buckets/");
								if (attach) {
									parent.AddChild(bucket);
								}
								parent = bucket;
							}
						}
					} else {
						// A supported function whose column parameter is not a plain column.
						if (evaluationResult != null) {
							evaluationResult.AddUnsupportedElement(formula);
						} else {
							throw new LogException("ElasticsearchAttributeBuilder", "'" + formula.GetColumnName() + "' syntax is invalid.  A column must be specified as a parameter.");
						}
					}
				} else {
					// Metric path: the SQL aggregate name maps to an aggregation type; COUNT
					// becomes value_count and COUNT_DISTINCT becomes cardinality, while avg, sum,
					// min and max keep their names.
					var aggType = functionName;
					if (!aggType.Equals("avg") && !aggType.Equals("sum") && !aggType.Equals("min") && !aggType.Equals("max")) {
						if (aggType.Equals("count")) {
							aggType = "value_count";
						} else {
							if (aggType.Equals("count_distinct")) {
								aggType = "cardinality";
							} else {
								// Any other function is flagged; a formula first argument is still
								// built detached, which records its own unsupported parts, and
								// null is returned.
								if (evaluationResult != null) {
									evaluationResult.AddUnsupportedElement(formula);
									if (formula.GetParameters().Size() > 0 && formula.GetParameters().Get(0) is SqlFormulaColumn) {
										BuildAggregation((SqlColumn)(SqlFormulaColumn)formula.GetParameters().Get(0), columns, null, false);
									}
									return null;
								} else {
									throw new LogException("ElasticsearchAttributeBuilder", "The '" + column.GetColumnName() + "' function is not applicable to the projection.");
								}
							}
						}
					}
					// A wrong parameter count throws even when an evaluation result is attached.
					if (formula.GetParameters().Size() != 1) {
						throw new LogException("ElasticsearchAttributeBuilder", "Only one parameter can be used in the '" + formula.GetColumnName() + "' function.");
					}
					if (!(formula.GetParameters().Get(0) is SqlColumn)) {
						if (evaluationResult != null) {
							evaluationResult.AddUnsupportedElement(formula);
							return null;
						}
					} else {
						if (evaluationResult != null && ((SqlColumn)formula.GetParameters().Get(0)).GetColumnName().ToLower().Equals("_score")) {
							evaluationResult.AddUnsupportedElement(formula);
							return null;
						}
					}
					var argument = (SqlColumn)formula.GetParameters().Get(0);
					// COUNT(DISTINCT col) becomes cardinality on col. COUNT over another formula
					// looks for an existing top-level aggregation for that formula and uses it as
					// parent, so the count can come from its documents.
					if (aggType.Equals("value_count") && argument is SqlFormulaColumn) {
						var innerFormula = (SqlFormulaColumn)argument;
						if (innerFormula.GetColumnName().ToLower().Equals("distinct") && innerFormula.GetParameters().Size() == 1 && innerFormula.GetParameters().Get(0) is SqlGeneralColumn) {
							aggType = "cardinality";
							argument = (SqlColumn)innerFormula.GetParameters().Get(0);
						} else {
							if (this.aggregations.GetCount() > 0) {
								foreach (QueryNode2 existing in this.aggregations) {
									// An existing node matches by the inner formula's alias, or by
									// its Suffix equalling the script the engine would generate;
									// the loop does not stop, so the last match becomes the
									// parent.
									if (existing.Label.Equals(innerFormula.GetAlias().ToLower())) {
										parent = existing;
									} else {
										if (scriptEngine.IsFunctionSupported(innerFormula.GetColumnName()) && innerFormula.GetParameters().Size() == 1 && innerFormula.GetParameters().Get(0) is SqlGeneralColumn) {
											var scriptText = scriptEngine.Evaluate(innerFormula.GetColumnName(), ((SqlGeneralColumn)innerFormula.GetParameters().Get(0)).GetColumnName());
											if (existing.Suffix.Equals(scriptText)) {
												parent = existing;
											}
										}
									}
								}
							}
						}
					}
					SqlColumn target = null;
					if (argument is SqlGeneralColumn) {
						target = argument;
						// Unknown column: with an evaluation result the current parent is returned
						// unchanged; otherwise COUNT(*) under a parent is allowed and anything
						// else throws.
						if (!columns.ContainsName(target.GetColumnName())) {
							if (evaluationResult != null) {
								return parent;
							} else {
								if (!(parent != null && aggType.Equals("value_count") && target is SqlWildcardColumn)) {
									throw new LogException("ElasticsearchAttributeBuilder", "'" + target.GetColumnName() + "' is not a valid column.");
								}
							}
						} else {
							// Columns of data type code 16 accept only value_count and
							// cardinality.
							if (columns.DataTypeByName(target.GetColumnName()) == 16 && !aggType.Equals("value_count") && !aggType.Equals("cardinality")) {
								evaluationResult.AddUnsupportedElement(formula);
								return null;
							}
							// Columns marked 'other:isdocmetadata' are refused, except for
							// COUNT(_id).
							if (StringUtil.ToBool(columns.GetExtraInfo2(target.GetColumnName(), "other:isdocmetadata"), false) && !(aggType.Equals("value_count") && target.GetColumnName().Equals("_id"))) {
								if (evaluationResult != null) {
									return parent;
								} else {
									throw new LogException("ElasticsearchAttributeBuilder", "The '" + target.GetColumnName() + "' column is not applicable to the " + formula.GetColumnName() + " function.");
								}
							}
						}
					} else if (argument is SqlFormulaColumn) {
						target = (SqlFormulaColumn)argument;
					} else {
						if (evaluationResult != null) {
							evaluationResult.AddUnsupportedElement(formula);
						} else {
							throw new LogException("ElasticsearchAttributeBuilder", "'" + formula.GetColumnName() + "' syntax is invalid.  A column must be specified as a parameter.");
						}
					}
					// Defaults: the metric is read from 'value', and valueType stays 16 when the
					// argument is a formula.
					string valuePath = "value";
					int valueType = 16;
					var metric = new QueryNode2(0);
					// The label is the lower-cased alias, or else the lower-cased column name.
					if (!StringUtil.IsNullOrEmpty(formula.GetAlias())) {
						metric.Label = formula.GetAlias().ToLower();
					} else {
						metric.Label = target.GetColumnName().ToLower();
					}
					// COUNT(*) or COUNT over a formula inside a bucket needs no aggregation of its
					// own; the bucket's doc_count is read instead.
					if (parent != null && (aggType.Equals("value_count")) && (argument is SqlWildcardColumn || argument is SqlFormulaColumn)) {
						metric.SetLeadingText("doc_count");
						if (attach) {
							parent.AddChild(metric);
						}
					} else {
						metric.Title = aggType;
						// A formula argument is built detached and its Prefix and Suffix are
						// copied onto the metric.
						if (argument is SqlFormulaColumn) {
							var inner = BuildAggregation((SqlColumn)(SqlFormulaColumn)argument, columns, null, false);
							if (inner != null) {
								metric.Prefix = inner.Prefix;
								metric.Suffix = inner.Suffix;
							}
						} else {
							var ordinal = columns.OrdinalByName(target.GetColumnName());
							var sourceField = columns.GetExtraInfo3(ordinal, "other:sourceField");
							var subField = this.GetSubFieldNameAt(columns, ordinal, "keyword");
							valueType = columns.DataTypeAt(ordinal);
							if (!StringUtil.IsNullOrEmpty(subField)) {
								sourceField = sourceField + "." + subField;
							} else {
								// Without a keyword sub-field, an 'other:estype' of text without
								// fielddata is flagged as unsupported.
								if (StringUtil.DefaultIfEmpty(columns.GetExtraInfo3(ordinal, "other:estype"), "").ToLower().Equals("text") && (!StringUtil.ToBoolean(columns.GetExtraInfo3(ordinal, "other:fielddata"), false))) {
									if (evaluationResult != null) {
										evaluationResult.AddUnsupportedElement(formula);
									}
								}
							}
							// Before Version6 the _id field is addressed as _uid.
							if (serverVersion < ElasticsearchConnection2.Version6 && StringUtil2.EqualsIgnoreCase(sourceField, "_id")) {
								sourceField = "_uid";
							}
							// The metric refers to 'field' with the quoted source field, e.g.
							// "price.raw" when a keyword sub-field exists.
							metric.Prefix = "field";
							metric.Suffix = "\"" + sourceField + "\"";
						}
						// avg, sum, min and max over type codes 5, 17 or 6 read 'value_as_string'
						// instead of 'value'.
						if (valueType == 5 || valueType == 17 || valueType == 6) {
							if (aggType.Equals("avg") || aggType.Equals("sum") || aggType.Equals("min") || aggType.Equals("max")) {
								valuePath = "value_as_string";
							}
						}
						// Top-level metric path, e.g. '/json/aggregations/[total]/value'.
						if (parent == null) {
							metric.SetLeadingText("/json/aggregations/[" + metric.Label + "]/" + valuePath);
							if (attach) {
								this.aggregations.Add(metric);
							}
						} else if (parent.Priority == 4) {
							sources = null;
							foreach (QueryNode2 child in parent.GetChildren()) {
								if (child.Priority == 6) {
									sources = child;
									break;
								}
							}
							if (sources == null) {
								sources = new QueryNode2(6, "aggregations", "");
								parent.AddChild(sources);
							}
							metric.SetLeadingText("[" + metric.Label + "]/" + valuePath);
							sources.AddChild(metric);
						} else {
							metric.SetLeadingText("[" + metric.Label + "]/" + valuePath);
							if (attach) {
								parent.AddChild(metric);
							}
						}
					}
				}
			} else {
				// Plain column path: an 'other:nestedfield' entry wraps the bucket in a nested
				// aggregation named 'nested_' plus the column name, after which the bucket is
				// named by the column alias.
				if (columns.ContainsName(column.GetColumnName())) {
					var ordinal = columns.OrdinalByName(column.GetColumnName());
					var nestedField = columns.GetExtraInfo3(ordinal, "other:nestedfield");
					var sourceField = columns.GetExtraInfo3(ordinal, "other:sourcefield");
					var name = columns.ColumnNameAt(ordinal);
					if (!StringUtil.IsNullOrEmpty(nestedField)) {
						var nestedNode = new QueryNode2(2, "nested_" + name, "nested", "path", "\"" + nestedField + "\"");
						if (parent == null) {
							nestedNode.SetTrailingText("/json/aggregations/[nested_" + name + "]/");
							if (attach) {
								this.aggregations.Add(nestedNode);
							}
						} else {
							nestedNode.SetTrailingText("[nested_" + name + "]/");
							if (attach) {
								parent.AddChild(nestedNode);
							}
						}
						parent = nestedNode;
						name = column.GetAlias();
					}
					// _id becomes _uid before Version6; a _parent source field names the bucket by
					// the column name.
					if (serverVersion < ElasticsearchConnection2.Version6 && StringUtil2.EqualsIgnoreCase(sourceField, "_id")) {
						sourceField = "_uid";
					} else {
						if (StringUtil2.EqualsIgnoreCase(sourceField, "_parent")) {
							name = column.GetColumnName();
						}
					}
					// Nothing is built when the column has no source field, and the parent is
					// returned unchanged.
					if (!StringUtil.IsNullOrEmpty(sourceField)) {
						var subField = this.GetSubFieldNameAt(columns, ordinal, "keyword");
						// A text field with no keyword sub-field and no fielddata is flagged but
						// still gets a bucket.
						if (StringUtil.IsNullOrEmpty(subField) && StringUtil.DefaultIfEmpty(columns.GetExtraInfo3(ordinal, "other:estype"), "").ToLower().Equals("text") && (!StringUtil.ToBoolean(columns.GetExtraInfo3(ordinal, "other:fielddata"), false))) {
							if (evaluationResult != null) {
								evaluationResult.AddUnsupportedElement(column);
							}
						}
						// Terms bucket on the quoted source field, with the keyword sub-field
						// appended when one exists.
						var bucket = new QueryNode2(1, name, "terms", "field", "\"" + (!StringUtil.IsNullOrEmpty(subField) ? sourceField + "." + subField : sourceField) + "\"");
						// Composite is used only from Version6Point5 and never inside a nested
						// wrapper.
						if (useComposite && StringUtil.IsNullOrEmpty(nestedField)) {
							bucket.AddParameter("missing_bucket", "true");
							QueryNode2 composite = null;
							// A parent that is already a composite is reused. Otherwise a new
							// composite is created, and it is added to the top-level list only
							// when there was no parent; under a non-composite parent it is linked
							// nowhere and that parent is returned unchanged.
							if (!(parent != null && parent.Priority == 4)) {
								composite = new QueryNode2(4, CompositeBucketName, "");
								composite.SetTrailingText("/json/aggregations/" + CompositeBucketName + "/buckets/");
								if (parent == null) {
									parent = composite;
									// This top-level add does not look at attach.
									this.aggregations.Add(parent);
								}
							} else {
								composite = parent;
							}
							sources = null;
							foreach (QueryNode2 child in composite.GetChildren()) {
								if (child.Priority == 5) {
									sources = child;
									break;
								}
							}
							if (sources == null) {
								sources = new QueryNode2(5, "composite", "sources");
								composite.AddChild(sources);
							}
							bucket.SetLeadingText("key/[" + name + "]");
							bucket.SetTrailingText("key/");
							sources.AddChild(bucket);
						} else {
							// Terms bucket without composite: unbounded size and a 'missing' value
							// picked by the column's data type code, using the same table as the
							// script path.
							bucket.AddParameter("size", int.MaxValue);
							var dataType = columns.DataTypeAt(ordinal);
							if (dataType == 16) {
								bucket.SetParameter("missing", "NULL", true);
								MissingValues.Put(name, "NULL");
							} else {
								if (dataType == 11 || dataType == 8 || dataType == 12) {
									bucket.AddParameter("missing", -9999999);
									MissingValues.Put(name, "-9999999");
								} else {
									if (dataType == 6 || dataType == 5 || dataType == 17) {
										if (!StringUtil.IsNullOrEmpty(columns.GetExtraInfo3(ordinal, "other:serverformat"))) {
											bucket.SetParameter("missing", FormatDate("1970-01-01T00:00:00Z", columns.GetExtraInfo3(ordinal, "other:serverformat")), true);
										} else {
											bucket.AddParameter("missing", "0");
										}
										MissingValues.Put(name, "DATE-EPOCH");
									} else {
										if (evaluationResult != null) {
											evaluationResult.AddUnsupportedElement(column);
										}
									}
								}
							}
							string valuePath;
							// Keys are read from key_as_string for type codes 5, 17 and 6 and for
							// an 'ip' es type, otherwise from key.
							if (columns.DataTypeAt(ordinal) == 5 || columns.DataTypeAt(ordinal) == 17 || columns.DataTypeAt(ordinal) == 6 || StringUtil.DefaultIfEmpty(columns.GetExtraInfo3(ordinal, "other:estype"), "").Equals("ip")) {
								valuePath = "key_as_string";
							} else {
								valuePath = "key";
							}
							// Same path layout as script buckets: absolute paths at top level,
							// relative under a parent, and the new bucket is returned.
							if (parent == null) {
								bucket.SetLeadingText("/json/aggregations/[" + name + "]/buckets/" + valuePath);
								bucket.SetTrailingText("/json/aggregations/[" + name + "]/buckets/");
								parent = bucket;
								if (attach) {
									this.aggregations.Add(parent);
								}
							} else {
								bucket.SetLeadingText("[" + name + "]/buckets/" + valuePath);
								bucket.SetTrailingText("[" + name + "]/buckets/");
								if (attach) {
									parent.AddChild(bucket);
								}
								parent = bucket;
							}
						}
					}
				} else {
					// Unknown plain column: flagged with an evaluation result, thrown without one.
					if (evaluationResult != null) {
						evaluationResult.AddUnsupportedElement(column);
					} else {
						throw new LogException("ElasticsearchAttributeBuilder", "'" + column.GetColumnName() + "' is not a valid column.");
					}
				}
			}
			// Returns the newest bucket, the composite, or the caller's parent, depending on the
			// path taken.
			return parent;
		}
		/// <summary>
		/// Adds one script_fields entry for a supported single-column function, whose value is read
		/// from '/json/hits/hits/fields/[name][0]'. Unsupported functions are flagged and their
		/// first argument, when it is a formula, is tried recursively.
		/// </summary>
		private void AddScriptField(SqlColumn column, ColumnInfoCollection columns) {
			if (scriptFields == null) {
				scriptFields = new GrowList<QueryNode2>();
			}
			if (column is SqlFormulaColumn) {
				if (scriptEngine.IsFunctionSupported(column.GetColumnName())) {
					var formula = (SqlFormulaColumn)column;
					var functionName = column.GetColumnName().ToLower();
					// Exactly one parameter; a wrong count throws even with an evaluation result.
					if (formula.GetParameters().Size() != 1) {
						throw new LogException("ElasticsearchAttributeBuilder", "Only one parameter can be used in the '" + formula.GetColumnName() + "' function.");
					}
					// These two checks only record the problem; processing goes on.
					if (!(formula.GetParameters().Get(0) is SqlColumn)) {
						if (evaluationResult != null) {
							evaluationResult.AddUnsupportedElement(formula);
						}
					} else {
						if (evaluationResult != null && ((SqlColumn)formula.GetParameters().Get(0)).GetColumnName().ToLower().Equals("_score")) {
							evaluationResult.AddUnsupportedElement(formula);
						}
					}
					var argument = formula.GetParameters().Get(0);
					if (argument is SqlGeneralColumn) {
						var ordinal = columns.OrdinalByName(((SqlGeneralColumn)argument).GetColumnName());
						var sourceField = columns.GetExtraInfo3(ordinal, "other:sourcefield");
						string name;
						if (!StringUtil.IsNullOrEmpty(formula.GetAlias())) {
							name = formula.GetAlias().ToLower();
						} else {
							name = functionName;
						}
						// Nothing is added when the column has no source field.
						if (!StringUtil.IsNullOrEmpty(sourceField)) {
							var subField = this.GetSubFieldNameAt(columns, ordinal, "keyword");
							if (!StringUtil.IsNullOrEmpty(subField)) {
								sourceField = sourceField + "." + subField;
							}
							var field = new QueryNode2(3, name, "script_fields", "script", scriptEngine.Evaluate(functionName, sourceField));
							// e.g. alias 'upper_name' is read from
							// '/json/hits/hits/fields/[upper_name][0]'.
							field.SetLeadingText("/json/hits/hits/fields/[" + name + "][0]");
							scriptFields.Add(field);
						}
					} else {
						if (evaluationResult != null) {
							evaluationResult.AddUnsupportedElement(formula);
						} else {
							throw new LogException("ElasticsearchAttributeBuilder", "'" + formula.GetColumnName() + "' syntax is invalid.  A column must be specified as a parameter.");
						}
					}
				} else {
					// Without an evaluation result an unsupported function neither throws nor adds
					// anything; the column is left out.
					if (evaluationResult != null) {
						if (evaluationResult != null) {
							evaluationResult.AddUnsupportedElement(column);
						}
						if (((SqlFormulaColumn)column).GetParameters().Size() > 0 && ((SqlFormulaColumn)column).GetParameters().Get(0) is SqlFormulaColumn) {
							this.AddScriptField((SqlColumn)(SqlFormulaColumn)((SqlFormulaColumn)column).GetParameters().Get(0), columns);
						}
					}
				}
			} else {
				// A column that is not a formula cannot be a script field.
				if (evaluationResult != null) {
					evaluationResult.AddUnsupportedElement(column);
				} else {
					throw new LogException("ElasticsearchAttributeBuilder", "'" + column.GetColumnName() + "' is not a supported projection function column.");
				}
			}
		}
		/// <summary>
		/// Translates ORDER BY into either a JSON sort array (collect false) or the parallel
		/// OrderByColumns and OrderBySpecs lists (collect true) that GROUP BY ordering uses. Each
		/// item resolves a sort name and a source field: MAPFIELD(column, type) gives an explicit
		/// unmapped_type, and plain columns of type codes 5, 17 or 6 get 'long'.
		/// </summary>
		public string BuildSort(SqlStatement statement, ColumnInfoCollection columns, bool collect) {
			// Only collect mode recreates the lists; in sort mode they are left alone.
			if (collect) {
				OrderByColumns = new GrowList<string>();
				OrderBySpecs = new GrowList<SqlOrderSpec>();
			}
			var sort = new SqlTextBuilder();
			if (statement is SqlQueryStatement) {
				var query = (SqlQueryStatement)statement;
				if (query.GetOrderBy() != null) {
					var orderBy = query.GetOrderBy();
					// count numbers the entries already written so that commas go only between
					// them.
					var count = 0;
					using (var orderEnum = orderBy.GetEnumerator()) {
						while (orderEnum.MoveNext()) {
							var spec = orderEnum.Current;
							try {

								var name = "";
								var field = "";
								string unmappedType = null;
								if (spec.GetExpr() is SqlFormulaColumn) {
									var formula = (SqlFormulaColumn)spec.GetExpr();
									// MAPFIELD(column, data_type) must have a known plain column
									// and a literal type; its second value becomes unmapped_type.
									if (formula.GetColumnName().ToLower().Equals("mapfield")) {
										if (formula.GetParameters().Size() == 2 && formula.GetParameters().Get(0) is SqlGeneralColumn && formula.GetParameters().Get(1) is SqlValueExpression) {
											if (!columns.ContainsName(((SqlGeneralColumn)formula.GetParameters().Get(0)).GetColumnName())) {
												throw new LogException("ElasticsearchAttributeBuilder", "'" + ((SqlGeneralColumn)formula.GetParameters().Get(0)).GetColumnName() + "' is not a valid column.");
											}
											name = ((SqlGeneralColumn)formula.GetParameters().Get(0)).GetColumnName();
											field = columns.GetExtraInfo2(name, "other:sourcefield");
											unmappedType = formula.GetParameters().Get(1).Evaluate().GetValueAsString("");
										} else {
											throw new LogException("ElasticsearchAttributeBuilder", "The 'MAPFIELD' function must be in the form: MAPFIELD(column, data_type).");
										}
									} else {
										// Other functions need a known column as first argument;
										// these throw QueryException, which the catch below turns
										// into a recorded unsupported item when an evaluation
										// result is attached.
										if (formula.GetParameters().Size() > 0 && formula.GetParameters().Get(0) is SqlGeneralColumn) {
											if (!columns.ContainsName(((SqlGeneralColumn)formula.GetParameters().Get(0)).GetColumnName())) {
												throw new QueryException("ElasticsearchAttributeBuilder", "'" + ((SqlGeneralColumn)formula.GetParameters().Get(0)).GetColumnName() + "' is not a valid column.");
											}
										} else {
											throw new QueryException("ElasticsearchAttributeBuilder", "'" + formula.GetColumnName() + "' is not valid for use in the ORDER BY clause.");
										}
										// Names follow the pattern BuildProjection matches:
										// SUM(price) gives 'SUM_price', lower-cased later, and a
										// scripting function gives its own name. field stays empty
										// for any formula that is not MAPFIELD, so in sort mode
										// such items are flagged or throw.
										if (!scriptEngine.IsFunctionSupported(formula.GetColumnName())) {
											name = formula.GetColumnName() + "_" + ((SqlGeneralColumn)formula.GetParameters().Get(0)).GetColumnName();
										} else {
											name = formula.GetColumnName().ToLower();
										}
									}
								} else {
									// Plain column: resolved name lower-cased and checked against
									// the column set.
									name = spec.GetResolvedColumnName().ToLower();
									if (!columns.ContainsName(name)) {
										throw new LogException("ElasticsearchAttributeBuilder", "'" + spec.GetResolvedColumnName() + "' is not a valid column.");
									}
									field = columns.GetExtraInfo2(name, "other:sourcefield");
									var dataType = columns.DataTypeByName(name);
									if (dataType == 5 || dataType == 17 || dataType == 6) {
										unmappedType = "long";
									}
									var subField = GetSubFieldName(columns, name, "keyword");
									if (!StringUtil.IsNullOrEmpty(subField)) {
										field = field + "." + subField;
									} else if (StringUtil.DefaultIfEmpty(columns.GetExtraInfo2(name, "other:estype"), "").ToLower().Equals("text") && (!StringUtil.ToBoolean(columns.GetExtraInfo2(name, "other:fielddata"), false))) {
										if (evaluationResult != null) {
											field = "";
											name = "";
										}
									}
								}
								// Before Version6 sorting on _id uses _uid.
								if (serverVersion < ElasticsearchConnection2.Version6 && field.Equals("_id")) {
									field = "_uid";
								}
								name = name.ToLower();
								if (collect) {
									// A keyword sub-field sort key is stored as the lower-cased
									// field, e.g. 'name.keyword'; otherwise the column name is
									// stored; repeated or empty keys are flagged.
									if (field.EndsWith(".keyword") && (!OrderByColumns.Contains(field.ToLower()))) {
										OrderByColumns.Add(field.ToLower());
										OrderBySpecs.Add(spec);
									} else {
										if (!StringUtil.IsNullOrEmpty(name) && (!OrderByColumns.Contains(name))) {
											OrderByColumns.Add(name);
											OrderBySpecs.Add(spec);
										} else {
											if (evaluationResult != null && spec != null) {
												evaluationResult.AddUnsupportedElement(spec);
											}
										}
									}
								} else {
									if (!StringUtil.IsNullOrEmpty(field)) {
										if (count++ > 0) {
											sort.Append(",");
										}
										// e.g. {"price":{"order":"desc","unmapped_type":"long"}}.
										sort.Append("{\"" + field + "\":{\"order\":");
										sort.Append(spec.GetOrder() == OrderType.ASC ? "\"asc\"" : "\"desc\"");
										if (!StringUtil.IsNullOrEmpty(unmappedType)) {
											sort.Append(",\"unmapped_type\":\"" + unmappedType + "\"");
										}
										sort.Append("}}");
									} else {
										if (evaluationResult != null && spec != null) {
											evaluationResult.AddUnsupportedElement(spec);
										} else {
											throw new LogException("ElasticsearchAttributeBuilder", "Unable to ORDER BY '" + spec.GetResolvedColumnName() + "'");
										}
									}
								}
							} catch (QueryException ex) {
								if (evaluationResult != null && spec != null) {
									evaluationResult.AddUnsupportedElement(spec);
								} else {
									throw new MessageException(ex);
								}
							}
						}
					}
				}
			}
			// Empty string when nothing was written, otherwise a bracketed JSON array.
			if (sort.GetLength() > 0) {
				return "[" + sort.ToString() + "]";
			} else {
				return "";
			}
		}
		/// <summary>
		/// Same as the four-argument form with no table, so no join-field filter is added.
		/// </summary>
		public String BuildQuery(SqlStatement statement, QueryParameterCollection parameters, ColumnInfoCollection columns) {
			var query = BuildQuery(statement, parameters, columns, null);
			return query;
		}
		/// <summary>
		/// Builds the query JSON text from the WHERE clause, optionally starting from a join-field
		/// term filter, and marks the evaluation result partial when flattened arrays were
		/// involved.
		/// </summary>
		public String BuildQuery(SqlStatement statement, QueryParameterCollection parameters, ColumnInfoCollection columns, TableInfo table) {
			JsonNode root = null;
			// With a join field on the table and a server version of 6 or more, the root starts as
			// query.bool.filter[{term:{joinfield:relation}}]; BuildCriteria then works inside its
			// first child, the bool node.
			if (table != null && serverVersion >= 6 && (!StringUtil.IsNullOrEmpty(table.GetExtraInfo("es_joinfield")))) {
				var node = new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeKind, "query");
				root = node;
				var child = new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeKind, "bool");
				node.AddChild(child);
				node = child;
				child = new JsonNode(JsonNodeBase<JsonNode>.ArrayNodeKind, "filter");
				node.AddChild(child);
				node = child;
				child = new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeKind, "");
				node.AddChild(child);
				node = child;
				child = new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeKind, "term");
				node.AddChild(child);
				node = child;
				child = new JsonNode(JsonNodeBase<JsonNode>.DefaultNodeKind, table.GetExtraInfo("es_joinfield"), table.GetExtraInfo("es_joinrelation"), JsonNodeBase<JsonNode>.StringValueKind);
				node.AddChild(child);
			}
			var criteria = statement.GetCriteria();
			// BuildProjection's count column may add an IS NOT NULL test on its first parameter,
			// ANDed with the WHERE clause.
			if (countColumn != null) {
				if (!(countColumn.GetParameters().Get(0) is SqlWildcardColumn || countColumn.GetParameters().Get(0) is SqlValueExpression)) {
					criteria = new SqlCondition(statement.GetCriteria(), SqlLogicalOperator.And, new SqlCriteria(countColumn.GetParameters().Get(0), ComparisonType.IS_NOT, (SqlExpression)new SqlValueExpression(SqlValueType.NULL, (string)null)));
				}
			}
			// Root call: isRoot is true and negate starts false.
			var query = this.BuildCriteria(statement, criteria, parameters, columns, false, root, true);
			// Only with ClientSideEvaluation enabled on the connection: grouping by a
			// flattened-array column, or any flattened array met while building criteria,
			// downgrades the result to Partial.
			if (evaluationResult != null && StringUtil.ToBool(evaluationResult.GetConnection().GetConnectionProperty("ClientSideEvaluation"), false)) {
				var groupBy = ((SqlSelectStatement)statement).GetGroupBy();
				for (var index = 0; groupBy != null && index < groupBy.Size(); index++) {
					if (columns.ContainsName(((SqlColumn)groupBy.Get(index)).GetColumnName()) && StringUtil.ToBool(columns.GetExtraInfo2(((SqlColumn)groupBy.Get(index)).GetColumnName(), "other:flattenedarray"), false)) {
						evaluationResult.Status = ResultInfo.Partial;
						break;
					}
				}
				if (this.hasFlattenedArrays) {
					evaluationResult.Status = ResultInfo.Partial;
					// hasFlattenedArrays is cleared only here, so it carries over to the next call
					// when client-side evaluation is off.
					this.hasFlattenedArrays = false;
				}
			}
			var result = query;
			return result;
		}
		/// <summary>
		/// Recursive: the root call creates or receives the query root and returns its JSON text,
		/// while nested calls add under the node given and return null. AND nests children in a
		/// 'must' array and OR in a 'should' array, each switch opening a new {bool:{}} object; NOT
		/// sets negate so that leaf clauses go to must_not.
		/// </summary>
		private String BuildCriteria(SqlStatement statement, SqlExpression criteria, QueryParameterCollection parameters, ColumnInfoCollection columns, bool negate, JsonNode node, bool isRoot) {
			// No criteria: the pre-built root (the join filter) is written as it is, or null is
			// returned when there is none.
			if (criteria == null) {
				if (node == null) {
					return null;
				}
				var text = new SqlTextBuilder();
				node.WriteTo("", text, false);
				return text.ToString();
			} else {
				JsonNode root = null, child = null;
				// First call without a root: creates query.bool and works inside bool.
				if (node == null) {
					root = new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeKind, "query");
					node = root;
					child = new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeKind, "bool");
					node.AddChild(child);
					node = child;
				} else {
					// A supplied root's first child becomes the working node.
					if (isRoot) {
						root = node;
						node = node.GetChild(0);
					}
				}
				// Negation is carried down as a flag. Unless the current node is already a bool, a
				// new {bool:{}} object is opened, except for FILTER(...), which opens its own
				// context below.
				if (criteria is SqlConditionNot) {
					negate = true;
					criteria = ((SqlConditionNot)criteria).GetCondition();
					if (!node.GetElementName().Equals("bool")) {
						var isFilter = false;
						// While unwrapping NOT, flattened-array columns in a single comparison are
						// noted for BuildQuery.
						if (criteria is SqlCriteria) {
							if (((SqlCriteria)criteria).GetLeft() is SqlFormulaColumn) {
								if (((SqlFormulaColumn)((SqlCriteria)criteria).GetLeft()).GetColumnName().ToLower().Equals("filter")) {
									isFilter = true;
									var args = ((SqlFormulaColumn)((SqlCriteria)criteria).GetLeft()).GetParameters();
									for (var index = 0; index < args.Size(); index++) {
										if (StringUtil.ToBool(columns.GetExtraInfo2(((SqlColumn)args.Get(index)).GetColumnName().ToLower(), "other:flattenedarray"), false)) {
											this.hasFlattenedArrays = true;
										}
									}
								} else {
									if (StringUtil.ToBool(columns.GetExtraInfo2(GetFirstColumnName(((SqlCriteria)criteria).GetLeft()).ToLower(), "other:flattenedarray"), false)) {
										this.hasFlattenedArrays = true;
									}
								}
							} else {
								if (((SqlCriteria)criteria).GetRight() is SqlFormulaColumn) {
									if (((SqlFormulaColumn)((SqlCriteria)criteria).GetRight()).GetColumnName().ToLower().Equals("filter")) {
										isFilter = true;
										var args = ((SqlFormulaColumn)((SqlCriteria)criteria).GetRight()).GetParameters();
										for (var index = 0; index < args.Size(); index++) {
											if (StringUtil.ToBool(columns.GetExtraInfo2(((SqlColumn)args.Get(index)).GetColumnName().ToLower(), "other:flattenedarray"), false)) {
												this.hasFlattenedArrays = true;
											}
										}
									} else {
										if (StringUtil.ToBool(columns.GetExtraInfo2(((SqlFormulaColumn)((SqlCriteria)criteria).GetRight()).GetColumnName().ToLower(), "other:flattenedarray"), false)) {
											this.hasFlattenedArrays = true;
										}
									}
								}
							}
						}
						if (!isFilter) {
							child = new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeKind, "");
							node.AddChild(child);
							node = child;
							child = new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeKind, "bool");
							node.AddChild(child);
							node = child;
						}
					}
				}
				if (criteria is SqlCondition) {
					var condition = (SqlCondition)criteria;
					var leftName = GetFirstColumnName(condition.GetLeft());
					var rightName = GetFirstColumnName(condition.GetRight());
					// Only the first column found down the left side of each operand is checked
					// for a flattened array.
					if ((columns.HasColumn(leftName, "") && StringUtil.ToBool(columns.GetExtraInfo2(leftName, "other:flattenedarray"), false)) || (columns.HasColumn(rightName, "") && StringUtil.ToBool(columns.GetExtraInfo2(rightName, "other:flattenedarray"), false))) {
						this.hasFlattenedArrays = true;
					}
					switch (condition.GetLogicOp()) {
						case SqlLogicalOperator.And:
							// AND involving _score opens no must array, since the _score leaf only
							// sets minScore.
							if ((!leftName.ToLower().Equals("_score")) && (!rightName.ToLower().Equals("_score"))) {
								// Coming from a should array, AND opens {bool:{must:[...]}} inside
								// it; nested ANDs reuse the same must array.
								if (node.GetElementName().Equals("should")) {
									child = new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeKind, "");
									node.AddChild(child);
									node = child;
									child = new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeKind, "bool");
									node.AddChild(child);
									node = child;
								}
								if (!node.GetElementName().Equals("must")) {
									child = new JsonNode(JsonNodeBase<JsonNode>.ArrayNodeKind, "must");
									node.AddChild(child);
									node = child;
								}
							}
							break;
						case SqlLogicalOperator.Or:
							// _score can only be combined with AND; OR with it throws.
							if (leftName.ToLower().Equals("_score") || rightName.ToLower().Equals("_score")) {
								throw new LogException("ElasticsearchAttributeBuilder", "The _score column is only filterable using the AND operator.");
							}
							// From a must array, OR opens a nested bool; nested ORs share the same
							// should array.
							if (node.GetElementName().Equals("must")) {
								child = new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeKind, "");
								node.AddChild(child);
								node = child;
								child = new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeKind, "bool");
								node.AddChild(child);
								node = child;
							}
							if (!node.GetElementName().Equals("should")) {
								child = new JsonNode(JsonNodeBase<JsonNode>.ArrayNodeKind, "should");
								node.AddChild(child);
								node = child;
							}
							break;
						default:
							throw new LogException("ElasticsearchAttributeBuilder", "Invalid logical operator.  Only the AND and OR operators are supported.");
					}
					// Both sides add to the same node, and their return values are ignored.
					this.BuildCriteria(statement, condition.GetLeft(), parameters, columns, negate, node, false);
					this.BuildCriteria(statement, condition.GetRight(), parameters, columns, negate, node, false);
				}
				// A bare function used as a condition, e.g. WHERE MATCH(title), is handled as
				// MATCH(title) = true.
				if (criteria is SqlFormulaColumn) {
					var trueValue = new SqlValueExpression(SqlValueType.BOOLEAN, "true");
					criteria = new SqlCriteria(criteria, ComparisonType.EQUAL, (SqlExpression)trueValue);
				}
				if (criteria is SqlCriteria) {
					var comparison = (SqlCriteria)criteria;
					SqlColumn column = null;
					var value = (SqlExpression)null;
					var extraNodes = new RecordList<JsonNode>();
					var occur = "";
					var queryType = "";
					var isFunction = false;
					SqlFormulaColumn function = null;
					String functionName = "";
					// The function may be on either side of the comparison; value is the other
					// side.
					if (comparison.GetLeft() is SqlFormulaColumn) {
						function = (SqlFormulaColumn)comparison.GetLeft();
						value = comparison.GetRight();
					} else {
						if (comparison.GetRight() is SqlFormulaColumn) {
							function = (SqlFormulaColumn)comparison.GetRight();
							value = comparison.GetLeft();
						}
					}
					if (function != null) {
						// FILTER(...) opens a filter.bool context and unwraps a single formula
						// argument, so FILTER(MATCH(x)) is handled as MATCH(x) inside it.
						if (function.GetColumnName().ToLower().Equals("filter")) {
							if (!node.GetElementName().Equals("bool")) {
								child = new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeKind, "");
								node.AddChild(child);
								node = child;
								child = new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeKind, "bool");
								node.AddChild(child);
								node = child;
							}
							child = new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeKind, "filter");
							node.AddChild(child);
							node = child;
							child = new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeKind, "bool");
							node.AddChild(child);
							node = child;
							if (function.GetParameters().Size() == 1 && function.GetParameters().Get(0) is SqlFormulaColumn) {
								function = (SqlFormulaColumn)function.GetParameters().Get(0);
							}
						}
						// Flattened-array columns among the function's arguments, or under the
						// function's own name, are noted for BuildQuery.
						if (function.GetParameters().Size() != 0) {
							var args = function.GetParameters();
							for (var index = 0; index < args.Size(); index++) {
								if (args.Get(index) is SqlColumn && StringUtil.ToBool(columns.GetExtraInfo2(((SqlColumn)args.Get(index)).GetColumnName(), "other:flattenedarray"), false)) {
									this.hasFlattenedArrays = true;
								}
							}
						}
						if (columns.HasColumn(function.GetColumnName(), function.GetAlias()) && StringUtil.ToBool(columns.GetExtraInfo2(function.GetColumnName(), "other:flattenedarray"), false)) {
							this.hasFlattenedArrays = true;
						}
						// The static maps are built on first use; FunctionFieldMap gives each
						// full-text function its query type and SpecialFunctionMap covers INARRAY
						// and CONTAINS.
						InitFunctionFieldMap();
						InitSpecialFunctionMap();
						functionName = function.GetColumnName().ToLower();
						if (FunctionFieldMap.ContainsKey(functionName)) {
							queryType = FunctionFieldMap.GetItem(functionName);
						} else {
							if (SpecialFunctionMap.ContainsKey(functionName)) {
								queryType = SpecialFunctionMap.GetItem(functionName);
							} else {
								// An unknown function is flagged and the criterion dropped with an
								// evaluation result, and throws without one.
								if (evaluationResult != null) {
									evaluationResult.AddUnsupportedElement(criteria);
									return null;
								}
								throw new LogException("ElasticsearchAttributeBuilder", "The " + function.GetColumnName() + " function is not applicable to the predicate.");
							}
						}
						// COMMON takes one or two parameters; a literal second one becomes a
						// cutoff_frequency number node, with '0.001' as the GetValueAsString
						// default.
						if (functionName.Equals("common")) {
							if ((function.GetParameters().Size() < 1) || (function.GetParameters().Size() > 2)) {
								throw new LogException("ElasticsearchAttributeBuilder", "The COMMON function must be in one of the following forms: COMMON(column) or COMMON(column, cutoff_frequency).");
							}
							if (function.GetParameters().Size() == 2) {
								if (function.GetParameters().Get(1) is SqlValueExpression) {
									JsonNode cutoff = new JsonNode(JsonNodeBase<JsonNode>.DefaultNodeKind, "cutoff_frequency", ((SqlValueExpression)function.GetParameters().Get(1)).Evaluate().GetValueAsString("0.001"), JsonNodeBase<JsonNode>.NumberValueKind);
									extraNodes.Add(cutoff);
								} else {
									throw new LogException("ElasticsearchAttributeBuilder", "The COMMON 'cutoff_frequency' parameter must be a numeric value.");
								}
							}
						} else if (functionName.StartsWith("geo_")) {
							var geoNode = BuildGeoFilter(functionName, function, columns);
							if (!node.GetElementName().Equals("bool")) {
								child = new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeKind, "");
								node.AddChild(child);
								node = child;
								child = new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeKind, "bool");
								node.AddChild(child);
								node = child;
							}
							if (negate) {
								child = new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeKind, "must_not");
								node.AddChild(child);
								node = child;
								child = new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeKind, "bool");
								node.AddChild(child);
								node = child;
							}
							node.AddChild(geoNode);
							negate = false;
						} else {
							// CONTAINS(column, text): a literal second parameter becomes the
							// value; its query type is wildcard from SpecialFunctionMap.
							if (functionName.Equals("contains")) {
								if (function.GetParameters().Size() != 2) {
									throw new LogException("ElasticsearchAttributeBuilder", "The CONTAINS function must be in the form: CONTAINS(column, expressionToFind).");
								}
								if (function.GetParameters().Get(1) is SqlValueExpression) {
									value = function.GetParameters().Get(1);
								} else {
									if (evaluationResult != null) {
										evaluationResult.AddUnsupportedElement(criteria);
										return null;
									}
								}
							} else {
								// DSLQUERY('json') or DSLQUERY(table, 'json') splices raw query
								// DSL into the tree.
								if (functionName.Equals("dslquery")) {
									if ((function.GetParameters().Size() == 1 && !(function.GetParameters().Get(0) is SqlValueExpression)) || (function.GetParameters().Size() == 2 && !(function.GetParameters().Get(1) is SqlValueExpression))) {
										throw new LogException("ElasticsearchAttributeBuilder", "The DSLQUERY function must be in the form: DSLQUERY('[JSON Query DSL]') or DSLQUERY(table, '[JSON Query DSL]').");
									}
									if (function.GetParameters().Size() == 2) {
										if (!(function.GetParameters().Get(0) is SqlGeneralColumn)) {
											throw new LogException("ElasticsearchAttributeBuilder", "The DSLQUERY function must be in the form: DSLQUERY('[JSON Query DSL]') or DSLQUERY(table, '[JSON Query DSL]').");
										}
										String tableName = ((SqlGeneralColumn)function.GetParameters().Get(0)).GetTableName();
										// The two-argument form applies only when the table prefix
										// matches the statement's table; otherwise this criterion
										// is left out of the query.
										if (!StringUtil.EqualsIgnoreCase(statement.GetTableName(), tableName)) {
											return null;
										}
										value = function.GetParameters().Get(1);
									} else {
										value = function.GetParameters().Get(0);
									}
									String dsl = value.Evaluate().GetValueAsString("").Trim();
									if (!StringUtil.IsNullOrEmpty(dsl)) {
										try {
											// The DSL text is loaded into a LineTextSession. When
											// the session reports one item, that item decides
											// where the raw JSON goes: 'bool' merges into the
											// current bool, should, must, must_not or filter go
											// into a matching array, and anything else goes into a
											// must array.
											var session = new LineTextSession();
											session.SetKey(dsl);
											((TextSession)session).SetKey("/");
											if (session.GetCount() == 1) {
												String path = "/json";
												String clause = session.GetItem(0).ToLower();
												if (clause.Equals("bool")) {
													path += "/bool";
													((TextSession)session).SetKey(path);
													if (!node.GetElementName().Equals("bool")) {
														child = new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeKind, "");
														node.AddChild(child);
														node = child;
														child = new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeKind, "bool");
														node.AddChild(child);
														node = child;
													}
												} else {
													if (clause.Equals("should") || clause.Equals("must") || clause.Equals("must_not") || clause.Equals("filter")) {
														path = path + "/" + clause;
														((TextSession)session).SetKey(path);
														if (node.GetElementName().Equals("bool")) {
															child = new JsonNode(JsonNodeBase<JsonNode>.ArrayNodeKind, clause);
															node.AddChild(child);
															node = child;
														}
														if (!node.GetElementName().Equals(clause)) {
															child = new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeKind, "");
															node.AddChild(child);
															node = child;
															child = new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeKind, "bool");
															node.AddChild(child);
															node = child;
															child = new JsonNode(JsonNodeBase<JsonNode>.ArrayNodeKind, clause);
															node.AddChild(child);
															node = child;
														}
													} else {
														if (node.GetElementName().Equals("bool")) {
															child = new JsonNode(JsonNodeBase<JsonNode>.ArrayNodeKind, "must");
															node.AddChild(child);
															node = child;
														}
														if (!node.GetElementName().Equals("must") && !node.GetElementName().Equals("should")) {
															child = new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeKind, "");
															node.AddChild(child);
															node = child;
															child = new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeKind, "bool");
															node.AddChild(child);
															node = child;
															child = new JsonNode(JsonNodeBase<JsonNode>.ArrayNodeKind, "must");
															node.AddChild(child);
															node = child;
														}
													}
												}
												// The remaining text is stripped of a leading quoted
												// key up to its ':', of one outer pair of brackets,
												// and, under an object node, of outer braces, then
												// added as a raw JSON value; e.g. '[{"term":{}}]'
												// becomes '{"term":{}}'.
												dsl = session.GetValue().Trim();
												if (dsl[0] == '"') {
													dsl = StringUtil2.SubstringFrom(dsl, dsl.IndexOf(':') + 1).Trim();
												}
												if (dsl[0] == '[') {
													dsl = StringUtil2.SubstringRange(dsl, 1, dsl.Length - 1).Trim();
												}
												if (dsl[0] == '{' && node.GetNodeKind() == JsonNodeBase<JsonNode>.ObjectNodeKind) {
													dsl = StringUtil2.SubstringRange(dsl, 1, dsl.Length - 1).Trim();
												}
												child = new JsonNode(JsonNodeBase<JsonNode>.DefaultNodeKind, "", dsl, JsonNodeBase<JsonNode>.DefaultValueKind);
												node.AddChild(child);
											}
										} catch (Exception) {
											// Any failure while taking the DSL apart is reported
											// as invalid JSON.
											throw new LogException("ElasticsearchAttributeBuilder", "The DSLQUERY must be valid JSON.");
										}
									}
								} else {
									// Every other function takes exactly one parameter.
									if (function.GetParameters().Size() != 1) {
										throw new LogException("ElasticsearchAttributeBuilder", "Only one parameter can be used in the " + function.GetColumnName() + " function.");
									}
								}
							}
						}
						// Every function except DSLQUERY must name a plain column first, unless
						// its only argument is a literal value.
						if (!functionName.Equals("dslquery")) {
							if (function.GetParameters().Get(0) is SqlGeneralColumn) {
								column = (SqlColumn)function.GetParameters().Get(0);
							} else {
								if (!(function.GetParameters().Size() == 1 && function.GetParameters().Get(0) is SqlValueExpression)) {
									throw new LogException("ElasticsearchAttributeBuilder", function.GetColumnName() + " syntax is invalid.  The parameter must be a valid column.");
								}
							}
						}
						// isFunction marks functions from FunctionFieldMap; it prevents the
						// keyword sub-field swap and the query_string value adjustment further
						// down.
						if (!SpecialFunctionMap.ContainsKey(functionName)) {
							isFunction = true;
						}
					} else {
						// A plain comparison needs a column on one side; with none, the criterion
						// is flagged when possible and dropped.
						if (comparison.GetLeft() is SqlColumn) {
							column = (SqlColumn)comparison.GetLeft();
							value = comparison.GetRight();
						} else {
							if (comparison.GetRight() is SqlColumn) {
								column = (SqlColumn)comparison.GetRight();
								value = comparison.GetLeft();
							} else {
								if (evaluationResult != null) {
									evaluationResult.AddUnsupportedElement(criteria);
								}
								return null;
							}
						}
						// With an evaluation result, only literal values and value lists are
						// pushed down; comparisons against columns or expressions are flagged.
						if (!(value is SqlValueExpression || evaluationResult == null)) {
							if (!(value is SqlExpressionList)) {
								evaluationResult.AddUnsupportedElement(criteria);
								return null;
							}
						}
					}
					if (column != null) {
						var columnName = column.GetColumnName();
						var field = "";
						var dataType = 16;
						var analyzed = true;
						var serverFormat = "";
						var arrayType = "";
						var searchable = true;
						var joinRelation = "";
						if (StringUtil.ToBool(columns.GetExtraInfo2(columnName, "other:flattenedarray"), false)) {
							this.hasFlattenedArrays = true;
						}
						if (columns != null && columns.ContainsName(columnName)) {
							var ordinal = columns.OrdinalByName(columnName);
							columnName = columns.ColumnNameAt(ordinal);
							// field falls back to the column name when there is no source field;
							// analyzed and searchable default to true.
							field = StringUtil.DefaultIfEmpty(columns.GetExtraInfo3(ordinal, "other:sourcefield"), columnName);
							dataType = columns.DataTypeAt(ordinal);
							analyzed = StringUtil.ToBool(columns.GetExtraInfo3(ordinal, "other:analyzed"), true);
							serverFormat = StringUtil.DefaultIfEmpty(columns.GetExtraInfo3(ordinal, "other:serverformat"), "");
							arrayType = StringUtil.DefaultIfEmpty(columns.GetExtraInfo3(ordinal, "other:arraytype"), "");
							searchable = StringUtil.ToBool(columns.GetExtraInfo3(ordinal, "other:searchable"), true);
							joinRelation = StringUtil.DefaultIfEmpty(columns.GetExtraInfo3(ordinal, "other:joinrelation"), "");
						} else {
							if (evaluationResult != null) {
								evaluationResult.AddUnsupportedElement(criteria);
								return null;
							}
							throw new LogException("ElasticsearchAttributeBuilder", "'" + columnName + "' is not a valid column.");
						}
						// _score >= x only sets minScore and adds nothing to the query JSON; any
						// other operator is flagged or throws.
						if (columnName.Equals("_score")) {
							if (comparison.GetOperator() != ComparisonType.BIGGER_EQUAL) {
								if (evaluationResult != null) {
									evaluationResult.AddUnsupportedElement(criteria);
									return null;
								}
								throw new LogException("ElasticsearchAttributeBuilder", "The _score column is only filterable using the >= operator.");
							}
							try {
								var evaluated = value.Evaluate();
								minScore = evaluated.GetValueAsString("");
							} catch (Exception ex) {
								throw new LogException("ElasticsearchAttributeBuilder", ExceptionFormatter.GetMessage(ex));
							}
							return null;
						}
						// must_not for NOT, <>, NOT IN and IS with a 'NULL' value; should for IN,
						// so any one value matches; empty otherwise, which becomes must below.
						if (negate || comparison.GetOperator() == ComparisonType.NOT_EQUAL || comparison.GetOperator() == ComparisonType.NOT_IN || (comparison.GetOperator() == ComparisonType.IS && value.Evaluate().GetValueAsString("").Equals("NULL"))) {
							occur = "must_not";
						} else {
							if (comparison.GetOperator() == ComparisonType.IN) {
								occur = "should";
							}
						}
						// For type codes 6, 5 and 17 a NULL value becomes an exists test with the
						// occurrence flipped: = NULL becomes must_not exists, while <> NULL or NOT
						// becomes must exists.
						if (dataType == 6 || dataType == 5 || dataType == 17) {
							if (value.Evaluate().GetValueType() == SqlValueType.NULL) {
								queryType = "exists";
								if (negate || (comparison.GetOperator() == ComparisonType.NOT_EQUAL)) {
									occur = "must";
								} else {
									if (comparison.GetOperator() == ComparisonType.EQUAL) {
										occur = "must_not";
									}
								}
							}
						}
						// _id accepts only =, <>, IN and NOT IN, and uses an ids query.
						if (columnName.Equals("_id")) {
							if ((comparison.GetOperator() != ComparisonType.EQUAL && comparison.GetOperator() != ComparisonType.NOT_EQUAL && comparison.GetOperator() != ComparisonType.IN && comparison.GetOperator() != ComparisonType.NOT_IN)) {
								if (evaluationResult != null) {
									evaluationResult.AddUnsupportedElement(criteria);
									return null;
								}
								throw new LogException("ElasticsearchAttributeBuilder", "The " + comparison.GetOperatorAsString() + " operator is not available for the _id column.");
							}
							queryType = "ids";
						} else {
							// A join-relation column uses parent_id, with the relation name as the
							// type.
							if (!StringUtil.IsNullOrEmpty(joinRelation)) {
								queryType = "parent_id";
								field = joinRelation;
							} else {
								// <, <=, > and >= give a range query; combined with a function or
								// an exists test they throw.
								if (comparison.GetOperator() == ComparisonType.BIGGER || comparison.GetOperator() == ComparisonType.BIGGER_EQUAL || comparison.GetOperator() == ComparisonType.SMALLER || comparison.GetOperator() == ComparisonType.SMALLER_EQUAL) {
									if (!StringUtil.IsNullOrEmpty(queryType)) {
										throw new LogException("ElasticsearchAttributeBuilder", "The " + queryType.ToUpper() + " function cannot be used with >, >=, <, or <= operators.");
									}
									queryType = "range";
								} else {
									// LIKE and CONTAINS give a wildcard query, and cannot be
									// combined with a function.
									if (comparison.GetOperator() == ComparisonType.LIKE || comparison.GetOperator() == ComparisonType.CONTAINS) {
										if (!StringUtil.IsNullOrEmpty(queryType)) {
											throw new LogException("ElasticsearchAttributeBuilder", "The " + queryType.ToUpper() + " function cannot be used with the " + (comparison.GetOperator() == ComparisonType.CONTAINS ? "CONTAINS" : "LIKE") + " operator.");
										}
										queryType = "wildcard";
									} else {
										// IS NULL and IS NOT NULL give exists; the occurrence
										// chosen above makes IS NULL a must_not.
										if ((comparison.GetOperator() == ComparisonType.IS || comparison.GetOperator() == ComparisonType.IS_NOT) && value.Evaluate().GetValueAsString("").Equals("NULL")) {
											queryType = "exists";
										} else {
											// query_string is the default when nothing else set
											// the query type.
											if (StringUtil.IsNullOrEmpty(queryType)) {
												queryType = "query_string";
											}
										}
									}
								}
							}
						}
						var subField = GetSubFieldName(columns, columnName, "keyword");
						// The keyword sub-field replaces the field for exact matching, and the
						// field then counts as not analyzed, except for functions and for wildcard
						// on a field that is already not analyzed; e.g. 'name' with sub-field
						// 'raw' becomes 'name.raw'.
						if (!StringUtil.IsNullOrEmpty(subField) && (!isFunction) && (!(queryType.Equals("wildcard") && (!analyzed)))) {
							field = field + "." + subField;
							analyzed = false;
						}
						JsonNode clauseNode = null;
						// Nested arrays wrap the clause in {nested:{path, query:{bool:{}}}}, where
						// the path is the field without its last segment, e.g. 'items.price' gives
						// 'items'.
						if (arrayType.Equals("nested")) {
							if (node.GetElementName().Equals("bool")) {
								clauseNode = new JsonNode(JsonNodeBase<JsonNode>.ArrayNodeKind, "must");
								node.AddChild(clauseNode);
								node = clauseNode;
							}
							clauseNode = new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeKind, "");
							node.AddChild(clauseNode);
							node = clauseNode;
							clauseNode = new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeKind, "nested");
							node.AddChild(clauseNode);
							node = clauseNode;
							String nestedPath = field;
							int dotPos = field.LastIndexOf('.');
							if (dotPos > 0) {
								nestedPath = StringUtil2.SubstringRange(nestedPath, 0, dotPos);
							}
							clauseNode = new JsonNode(JsonNodeBase<JsonNode>.DefaultNodeKind, "path", nestedPath, JsonNodeBase<JsonNode>.StringValueKind);
							node.AddChild(clauseNode);
							clauseNode = new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeKind, "query");
							node.AddChild(clauseNode);
							node = clauseNode;
							if (searchable) {
								clauseNode = new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeKind, "bool");
								node.AddChild(clauseNode);
								node = clauseNode;
							}
						}
						// Columns marked not searchable throw for INARRAY, are flagged with an
						// evaluation result, throw when enhanced SQL is off, and otherwise get a
						// match_all placeholder.
						if (!searchable) {
							if (functionName.Equals("inarray")) {
								throw new LogException("ElasticsearchAttributeBuilder", "The INARRAY function is only valid for use on primitive arrays.");
							}
							if (evaluationResult != null) {
								evaluationResult.AddUnsupportedElement(criteria);
								return null;
							}
							if (!enhancedSqlEnabled) {
								throw new LogException("ElasticsearchAttributeBuilder", "SupportEnhancedSQL must be set to true to support filtering on aggregate columns.");
							}
							clauseNode = new JsonNode(JsonNodeBase<JsonNode>.DefaultNodeKind, "match_all", "{}", JsonNodeBase<JsonNode>.DefaultValueKind);
							node.AddChild(clauseNode);
							node = clauseNode;
						} else {
							// A primitive array compared without a function is flagged when an
							// evaluation result is attached.
							if (evaluationResult != null && arrayType.Equals("primitive") && StringUtil.IsNullOrEmpty(functionName)) {
								evaluationResult.AddUnsupportedElement(criteria);
								return null;
							}
							// At a bool node, opens the occurrence array (must by default). Inside
							// an array of a different occurrence, wraps a new bool with that
							// occurrence array. clauseNode ends as an empty object that receives
							// the query clause.
							if (node.GetElementName().Equals("bool")) {
								if (StringUtil.IsNullOrEmpty(occur)) {
									clauseNode = new JsonNode(JsonNodeBase<JsonNode>.ArrayNodeKind, "must");
								} else {
									clauseNode = new JsonNode(JsonNodeBase<JsonNode>.ArrayNodeKind, occur);
								}
								node.AddChild(clauseNode);
								node = clauseNode;
								clauseNode = new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeKind, "");
							} else {
								clauseNode = new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeKind, "");
								if (!StringUtil.IsNullOrEmpty(occur) && (!node.GetElementName().Equals(occur))) {
									node.AddChild(clauseNode);
									node = clauseNode;
									clauseNode = new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeKind, "bool");
									node.AddChild(clauseNode);
									node = clauseNode;
									clauseNode = new JsonNode(JsonNodeBase<JsonNode>.ArrayNodeKind, occur);
									node.AddChild(clauseNode);
									node = clauseNode;
									clauseNode = new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeKind, "");
								}
							}
							// Value lists (IN and NOT IN): each value is evaluated, run through
							// FormatDate for type codes 6, 5 and 17, then either collected into
							// one ids query or written as one clause per value.
							if (value is SqlExpressionList) {
								var values = new RecordList<string>();
								var list = (SqlExpressionList)value;
								for (var index = 0; index < list.GetExprList().Length; index++) {
									try {
										var evaluated = list.GetExprList()[index].Evaluate();
										if (!(dataType == 6 || dataType == 5 || dataType == 17)) {
											values.Add(evaluated.GetValueAsString(""));
										} else {
											values.Add(FormatDate(evaluated.GetValueAsString(""), serverFormat));
										}
									} catch (Exception ex) {
										throw new LogException("ElasticsearchAttributeBuilder", ExceptionFormatter.GetMessage(ex));
									}
								}
								// All ids go into a single node, e.g.
								// {"ids":{"values":["a","b"]}}.
								if (queryType.Equals("ids")) {
									var idsNode = new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeKind, queryType);
									clauseNode.AddChild(idsNode);
									var valuesNode = new JsonNode(JsonNodeBase<JsonNode>.ArrayNodeKind, "values");
									idsNode.AddChild(valuesNode);
									using (var items = values.CreateEnumerator()) {
										while (items.MoveNext()) {
											var item = items.Current;
											valuesNode.AddChild(new JsonNode(JsonNodeBase<JsonNode>.DefaultNodeKind, "", item, this.GetJsonValueKind(dataType)));
										}
									}
									node.AddChild(clauseNode);
								} else {
									String itemQueryType = queryType;
									String itemValue = "";
									bool grouped = false;
									using (var items = values.CreateEnumerator()) {
										while (items.MoveNext()) {
											var item = items.Current;
											itemValue = item;
											// query_string values are reshaped per item by
											// AdjustQueryValue, which can also change the query
											// type for that item.
											if (!isFunction && queryType.Equals("query_string")) {
												var adjusted = AdjustQueryValue(queryType, item, dataType, analyzed);
												itemQueryType = adjusted[0];
												itemValue = adjusted[1];
											}
											if (clauseNode.GetElementName().Equals("should") || clauseNode.GetElementName().Equals("must_not")) {
												child = new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeKind, "");
												this.AddQueryClause(child, itemQueryType, comparison.GetOperator(), field, itemValue, dataType, extraNodes);
												clauseNode.AddChild(child);
												grouped = true;
											} else {
												child = new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeKind, "");
												this.AddQueryClause(child, itemQueryType, comparison.GetOperator(), field, itemValue, dataType, extraNodes);
												node.AddChild(child);
											}
										}
									}
									if (grouped) {
										node.AddChild(clauseNode);
									}
								}
							} else {
								// Single value: evaluated, date-formatted when needed, then shaped
								// according to the query type.
								try {
									var evaluated = value.Evaluate();
									var item = evaluated.GetValueAsString("");
									// An empty value for _id is flagged when an evaluation result
									// is attached.
									if (evaluationResult != null && StringUtil.IsNullOrEmpty(item) && queryType.Equals("ids")) {
										evaluationResult.AddUnsupportedElement(criteria);
										return null;
									}
									if (dataType == 6 || dataType == 5 || dataType == 17) {
										if (!(evaluated.GetValueType() == SqlValueType.NULL)) {
											item = FormatDate(item, serverFormat);
										}
									}
									// LIKE without % or _ is an exact match: it becomes
									// query_string, on the keyword sub-field when the field is
									// analyzed and has one.
									if (queryType.Equals("wildcard")) {
										if ((comparison.GetOperator() != ComparisonType.CONTAINS && (!functionName.Equals("contains")) && (item.IndexOf('%') < 0 && item.IndexOf('_') < 0))) {
											subField = GetSubFieldName(columns, columnName, "keyword");
											if (analyzed && (!StringUtil.IsNullOrEmpty(subField)) && (!isFunction)) {
												field = field + "." + subField;
												analyzed = false;
											}
											queryType = "query_string";
										}
									}
									// An analyzed field keeps query_string with the value escaped,
									// and the criterion is flagged when escaping changed anything.
									// SQL wildcards then map to query syntax: % becomes * and _
									// becomes ?, so 'jo%n_' becomes 'jo*n?'; CONTAINS wraps the
									// value as *value*.
									if (queryType.Equals("wildcard")) {
										if (analyzed) {
											if (evaluationResult != null) {
												var escaped = EscapeQueryString(item);
												if (escaped.Length != item.Length) {
													evaluationResult.AddUnsupportedElement(criteria);
												}
												item = escaped;
											} else {
												item = EscapeQueryString(item);
											}
											queryType = "query_string";
										}
										if (comparison.GetOperator() != ComparisonType.CONTAINS && (!functionName.Equals("contains"))) {
											item = StringUtil.ReplaceAll(item, "%", "*");
											item = StringUtil.ReplaceAll(item, "_", "?");
										} else {
											item = "*" + item + "*";
										}
									} else {
										// Other query_string values go through AdjustQueryValue
										// for quoting and escaping.
										if (!isFunction && queryType.Equals("query_string")) {
											var adjusted = AdjustQueryValue(queryType, item, dataType, analyzed);
											queryType = adjusted[0];
											item = adjusted[1];
										}
									}
									this.AddQueryClause(clauseNode, queryType, comparison.GetOperator(), field, item, dataType, extraNodes);
									node.AddChild(clauseNode);
								} catch (Exception ex) {
									throw new LogException("ElasticsearchAttributeBuilder", ExceptionFormatter.GetMessage(ex));
								}
							}
						}
					}
				}
				// Only the call that owns the root writes JSON; nested calls return null.
				if (root != null) {
					var text = new SqlTextBuilder();
					root.WriteTo("", text, false);
					return text.ToString();
				} else {
					return null;
				}
			}
		}
		/// <summary>
		/// Builds {filter:{geo_...}} for the five geo functions. The first parameter must be a
		/// plain column, whose source field (or name) keys the geo node; the others must be literal
		/// values. Values starting with '[' or '{' are written as raw JSON, all others as strings.
		/// </summary>
		private JsonNode BuildGeoFilter(String function, SqlFormulaColumn formula, ColumnInfoCollection columns) {
			JsonNode filter = new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeKind, "filter");
			if (function.Equals("geo_distance")) {
				if (formula.GetParameters().Size() != 3) {
					throw new LogException("ElasticsearchAttributeBuilder", "The GEO_DISTANCE function must be in the form: GEO_DISTANCE(column, point_lat_lon, distance).");
				}
				JsonNode geoNode = new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeKind, "geo_distance");
				SqlColumn column = null;
				if (formula.GetParameters().Get(0) is SqlGeneralColumn) {
					column = (SqlColumn)formula.GetParameters().Get(0);
				} else {
					throw new LogException("ElasticsearchAttributeBuilder", formula.GetColumnName() + " syntax is invalid.  The parameter must be a valid column.");
				}
				if (formula.GetParameters().Get(1) is SqlValueExpression) {
					var point = ((SqlValueExpression)formula.GetParameters().Get(1)).Evaluate().GetValueAsString("");
					// e.g. GEO_DISTANCE(loc, '40,-70', '10km') gives
					// {"filter":{"geo_distance":{"loc":"40,-70","distance":"10km"}}}.
					geoNode.AddChild(new JsonNode(JsonNodeBase<JsonNode>.DefaultNodeKind, StringUtil.DefaultIfEmpty(columns.GetExtraInfo2(column.GetColumnName(), "other:sourcefield"), column.GetColumnName()), point, point.StartsWith("[") || point.StartsWith("{") ? JsonNodeBase<JsonNode>.DefaultValueKind : JsonNodeBase<JsonNode>.StringValueKind));
				} else {
					throw new LogException("ElasticsearchAttributeBuilder", "The 'point_lat_lon' parameter of the " + formula.GetColumnName() + " is not a valid value.");
				}
				if (formula.GetParameters().Get(2) is SqlValueExpression) {
					// '1mi' is the default handed to GetValueAsString for the distance.
					var distance = ((SqlValueExpression)formula.GetParameters().Get(2)).Evaluate().GetValueAsString("1mi");
					geoNode.AddChild(new JsonNode(JsonNodeBase<JsonNode>.DefaultNodeKind, "distance", distance, JsonNodeBase<JsonNode>.StringValueKind));
				} else {
					throw new LogException("ElasticsearchAttributeBuilder", "The 'distance' parameter of the " + formula.GetColumnName() + " is not a valid value.");
				}
				filter.AddChild(geoNode);
			} else {
				// geo_distance_range takes four parameters; '1mi' and '2mi' are the
				// GetValueAsString defaults for from and to.
				if (function.Equals("geo_distance_range")) {
					if (formula.GetParameters().Size() != 4) {
						throw new LogException("ElasticsearchAttributeBuilder", "The GEO_DISTANCE_RANGE function must be in the form: GEO_DISTANCE_RANGE(column, point_lat_lon, from_distance, to_distance).");
					}
					JsonNode geoNode = new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeKind, "geo_distance_range");
					SqlColumn column = null;
					if (formula.GetParameters().Get(0) is SqlGeneralColumn) {
						column = (SqlColumn)formula.GetParameters().Get(0);
					} else {
						throw new LogException("ElasticsearchAttributeBuilder", formula.GetColumnName() + " syntax is invalid.  The parameter must be a valid column.");
					}
					if (formula.GetParameters().Get(1) is SqlValueExpression) {
						var point = ((SqlValueExpression)formula.GetParameters().Get(1)).Evaluate().GetValueAsString("");
						geoNode.AddChild(new JsonNode(JsonNodeBase<JsonNode>.DefaultNodeKind, StringUtil.DefaultIfEmpty(columns.GetExtraInfo2(column.GetColumnName(), "other:sourcefield"), column.GetColumnName()), point, point.StartsWith("[") || point.StartsWith("{") ? JsonNodeBase<JsonNode>.DefaultValueKind : JsonNodeBase<JsonNode>.StringValueKind));
					} else {
						throw new LogException("ElasticsearchAttributeBuilder", "The 'point_lat_lon' parameter of the " + formula.GetColumnName() + " is not a valid value.");
					}
					if (formula.GetParameters().Get(2) is SqlValueExpression) {
						var distance = ((SqlValueExpression)formula.GetParameters().Get(2)).Evaluate().GetValueAsString("1mi");
						geoNode.AddChild(new JsonNode(JsonNodeBase<JsonNode>.DefaultNodeKind, "from", distance, JsonNodeBase<JsonNode>.StringValueKind));
					} else {
						throw new LogException("ElasticsearchAttributeBuilder", "The 'from_distance' parameter of the " + formula.GetColumnName() + " is not a valid value.");
					}
					if (formula.GetParameters().Get(3) is SqlValueExpression) {
						var distance = ((SqlValueExpression)formula.GetParameters().Get(3)).Evaluate().GetValueAsString("2mi");
						geoNode.AddChild(new JsonNode(JsonNodeBase<JsonNode>.DefaultNodeKind, "to", distance, JsonNodeBase<JsonNode>.StringValueKind));
					} else {
						throw new LogException("ElasticsearchAttributeBuilder", "The 'from_distance' parameter of the " + formula.GetColumnName() + " is not a valid value.");
					}
					filter.AddChild(geoNode);
				} else {
					if (function.Equals("geo_bounding_box")) {
						// Three parameters give top_left and bottom_right corners; five give top,
						// left, bottom and right as numbers.
						if (formula.GetParameters().Size() != 3 && formula.GetParameters().Size() != 5) {
							throw new LogException("ElasticsearchAttributeBuilder", "The GEO_BOUNDING_BOX function must be in one of the forms: GEO_BOUNDING_BOX(column, top_left, bottom_right) or GEO_BOUNDING_BOX(column, top, left, bottom, right).");
						}
						SqlColumn column = null;
						if (formula.GetParameters().Get(0) is SqlGeneralColumn) {
							column = (SqlColumn)formula.GetParameters().Get(0);
						} else {
							throw new LogException("ElasticsearchAttributeBuilder", formula.GetColumnName() + " syntax is invalid.  The parameter must be a valid column.");
						}
						JsonNode geoNode = new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeKind, "geo_bounding_box");
						JsonNode fieldNode = new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeKind, StringUtil.DefaultIfEmpty(columns.GetExtraInfo2(column.GetColumnName(), "other:sourcefield"), column.GetColumnName()));
						if (formula.GetParameters().Size() == 3) {
							if (formula.GetParameters().Get(1) is SqlValueExpression) {
								var corner = ((SqlValueExpression)formula.GetParameters().Get(1)).Evaluate().GetValueAsString("");
								fieldNode.AddChild(new JsonNode(JsonNodeBase<JsonNode>.DefaultNodeKind, "top_left", corner, corner.StartsWith("[") || corner.StartsWith("{") ? JsonNodeBase<JsonNode>.DefaultValueKind : JsonNodeBase<JsonNode>.StringValueKind));
							} else {
								throw new LogException("ElasticsearchAttributeBuilder", "The 'top_left' parameter of the " + formula.GetColumnName() + " is not a valid value.");
							}
							if (formula.GetParameters().Get(2) is SqlValueExpression) {
								var corner = ((SqlValueExpression)formula.GetParameters().Get(2)).Evaluate().GetValueAsString("");
								fieldNode.AddChild(new JsonNode(JsonNodeBase<JsonNode>.DefaultNodeKind, "bottom_right", corner, corner.StartsWith("[") || corner.StartsWith("{") ? JsonNodeBase<JsonNode>.DefaultValueKind : JsonNodeBase<JsonNode>.StringValueKind));
							} else {
								throw new LogException("ElasticsearchAttributeBuilder", "The 'top_left' parameter of the " + formula.GetColumnName() + " is not a valid value.");
							}
						} else {
							if (formula.GetParameters().Size() == 5) {
								if (formula.GetParameters().Get(1) is SqlValueExpression) {
									var edge = ((SqlValueExpression)formula.GetParameters().Get(1)).Evaluate().GetValueAsString("");
									fieldNode.AddChild(new JsonNode(JsonNodeBase<JsonNode>.DefaultNodeKind, "top", edge, JsonNodeBase<JsonNode>.NumberValueKind));
								} else {
									throw new LogException("ElasticsearchAttributeBuilder", "The 'top' parameter of the " + formula.GetColumnName() + " is not a valid value.");
								}
								if (formula.GetParameters().Get(2) is SqlValueExpression) {
									var edge = ((SqlValueExpression)formula.GetParameters().Get(2)).Evaluate().GetValueAsString("");
									fieldNode.AddChild(new JsonNode(JsonNodeBase<JsonNode>.DefaultNodeKind, "left", edge, JsonNodeBase<JsonNode>.NumberValueKind));
								} else {
									throw new LogException("ElasticsearchAttributeBuilder", "The 'left' parameter of the " + formula.GetColumnName() + " is not a valid value.");
								}
								if (formula.GetParameters().Get(3) is SqlValueExpression) {
									var edge = ((SqlValueExpression)formula.GetParameters().Get(3)).Evaluate().GetValueAsString("");
									fieldNode.AddChild(new JsonNode(JsonNodeBase<JsonNode>.DefaultNodeKind, "bottom", edge, JsonNodeBase<JsonNode>.NumberValueKind));
								} else {
									throw new LogException("ElasticsearchAttributeBuilder", "The 'bottom' parameter of the " + formula.GetColumnName() + " is not a valid value.");
								}
								if (formula.GetParameters().Get(4) is SqlValueExpression) {
									var edge = ((SqlValueExpression)formula.GetParameters().Get(4)).Evaluate().GetValueAsString("");
									fieldNode.AddChild(new JsonNode(JsonNodeBase<JsonNode>.DefaultNodeKind, "right", edge, JsonNodeBase<JsonNode>.NumberValueKind));
								} else {
									throw new LogException("ElasticsearchAttributeBuilder", "The 'right' parameter of the " + formula.GetColumnName() + " is not a valid value.");
								}
							}
						}
						geoNode.AddChild(fieldNode);
						filter.AddChild(geoNode);
					} else {
						// geo_shape takes a shape type, coordinates and an optional relation; the
						// shape goes under the field object.
						if (function.Equals("geo_shape")) {
							if (formula.GetParameters().Size() != 3 && formula.GetParameters().Size() != 4) {
								throw new LogException("ElasticsearchAttributeBuilder", "The GEO_SHAPE function must be in the form: GEO_SHAPE(column, shape_type, coordinates [, relation]).");
							}
							SqlColumn column = null;
							if (formula.GetParameters().Get(0) is SqlGeneralColumn) {
								column = (SqlColumn)formula.GetParameters().Get(0);
							} else {
								throw new LogException("ElasticsearchAttributeBuilder", formula.GetColumnName() + " syntax is invalid.  The parameter must be a valid column.");
							}
							JsonNode geoNode = new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeKind, "geo_shape");
							JsonNode fieldNode = new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeKind, StringUtil.DefaultIfEmpty(columns.GetExtraInfo2(column.GetColumnName(), "other:sourcefield"), column.GetColumnName()));
							JsonNode shapeNode = new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeKind, "shape");
							if (formula.GetParameters().Get(1) is SqlValueExpression) {
								shapeNode.AddChild(new JsonNode(JsonNodeBase<JsonNode>.DefaultNodeKind, "type", ((SqlValueExpression)formula.GetParameters().Get(1)).Evaluate().GetValueAsString("point"), JsonNodeBase<JsonNode>.StringValueKind));
							} else {
								throw new LogException("ElasticsearchAttributeBuilder", "The 'shape_type' parameter of the " + formula.GetColumnName() + " is not a valid value.");
							}
							if (formula.GetParameters().Get(2) is SqlValueExpression) {
								var coordinates = ((SqlValueExpression)formula.GetParameters().Get(2)).Evaluate().GetValueAsString("");
								shapeNode.AddChild(new JsonNode(JsonNodeBase<JsonNode>.DefaultNodeKind, "coordinates", coordinates, coordinates.StartsWith("[") || coordinates.StartsWith("{") ? JsonNodeBase<JsonNode>.DefaultValueKind : JsonNodeBase<JsonNode>.StringValueKind));
							} else {
								throw new LogException("ElasticsearchAttributeBuilder", "The 'coordinates' parameter of the " + formula.GetColumnName() + " is not a valid value.");
							}
							fieldNode.AddChild(shapeNode);
							if (formula.GetParameters().Size() == 4) {
								if (formula.GetParameters().Get(3) is SqlValueExpression) {
									fieldNode.AddChild(new JsonNode(JsonNodeBase<JsonNode>.DefaultNodeKind, "relation", ((SqlValueExpression)formula.GetParameters().Get(3)).Evaluate().GetValueAsString(""), JsonNodeBase<JsonNode>.StringValueKind));
								} else {
									throw new LogException("ElasticsearchAttributeBuilder", "The 'relation' parameter of the " + formula.GetColumnName() + " is not a valid value.");
								}
							}
							geoNode.AddChild(fieldNode);
							filter.AddChild(geoNode);
						} else {
							// geo_polygon takes the column and a points value.
							if (function.Equals("geo_polygon")) {
								if (formula.GetParameters().Size() != 2) {
									throw new LogException("ElasticsearchAttributeBuilder", "The GEO_POLYGON function must be in the form: GEO_POLYGON(column, points).");
								}
								SqlColumn column = null;
								if (formula.GetParameters().Get(0) is SqlGeneralColumn) {
									column = (SqlColumn)formula.GetParameters().Get(0);
								} else {
									throw new LogException("ElasticsearchAttributeBuilder", formula.GetColumnName() + " syntax is invalid.  The parameter must be a valid column.");
								}
								JsonNode geoNode = new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeKind, "geo_polygon");
								JsonNode fieldNode = new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeKind, StringUtil.DefaultIfEmpty(columns.GetExtraInfo2(column.GetColumnName(), "other:sourcefield"), column.GetColumnName()));
								if (formula.GetParameters().Get(1) is SqlValueExpression) {
									var points = ((SqlValueExpression)formula.GetParameters().Get(1)).Evaluate().GetValueAsString("");
									fieldNode.AddChild(new JsonNode(JsonNodeBase<JsonNode>.DefaultNodeKind, "points", points, points.StartsWith("[") || points.StartsWith("{") ? JsonNodeBase<JsonNode>.DefaultValueKind : JsonNodeBase<JsonNode>.StringValueKind));
								} else {
									throw new LogException("ElasticsearchAttributeBuilder", "The 'points' parameter of the " + formula.GetColumnName() + " is not a valid value.");
								}
								geoNode.AddChild(fieldNode);
								filter.AddChild(geoNode);
							} else {
								// Any other geo_ name throws.
								throw new LogException("ElasticsearchAttributeBuilder", "The " + formula.GetColumnName() + " is not a valid function.");
							}
						}
					}
				}
			}
			return filter;
		}
		/// <summary>
		/// Resolves the name to an ordinal and defers to GetSubFieldNameAt.
		/// </summary>
		private string GetSubFieldName(ColumnInfoCollection columns, string columnName, string fieldType) {
			var name = this.GetSubFieldNameAt(columns, columns.OrdinalByName(columnName), fieldType);
			return name;
		}
		/// <summary>
		/// 'other:fieldtypes' and 'other:fieldnames' are parallel ';'-separated lists; the name at
		/// the position of the first matching type is returned, e.g. types 'text;keyword' with
		/// names 'eng;raw' give 'raw' for 'keyword'. An empty string comes back when there are no
		/// types or no match.
		/// </summary>
		private string GetSubFieldNameAt(ColumnInfoCollection columns, int ordinal, string fieldType) {
			String name = "";
			if (!StringUtil.IsNullOrEmpty(columns.GetExtraInfo3(ordinal, "other:fieldtypes"))) {
				var types = StringUtil.Split(columns.GetExtraInfo3(ordinal, "other:fieldtypes"), false, ";");
				for (var index = 0; index < types.Length; index++) {
					if (types[index].Equals(fieldType)) {
						var names = StringUtil.Split(columns.GetExtraInfo3(ordinal, "other:fieldnames"), false, ";");
						name = names[index];
						break;
					}
				}
			}
			var result = name;
			return result;
		}
		/// <summary>
		/// Follows the left side of nested conditions, unwraps one NOT, then returns the resolved
		/// name of whichever comparison side is a column, left first; an empty string otherwise.
		/// </summary>
		private string GetFirstColumnName(SqlExpression expression) {
			while (expression is SqlCondition) {
				expression = ((SqlCondition)expression).GetLeft();
			}
			if (expression is SqlConditionNot) {
				expression = ((SqlConditionNot)expression).GetCondition();
			}
			var name = "";
			if (expression is SqlCriteria) {
				if (((SqlCriteria)expression).GetLeft() is SqlColumn) {
					name = ((SqlCriteria)expression).GetResolvedLeftName();
				} else {
					if (((SqlCriteria)expression).GetRight() is SqlColumn) {
						name = ((SqlCriteria)expression).GetResolvedRightName();
					}
				}
			}
			var result = name;
			return result;
		}
		/// <summary>
		/// For UPDATE and DELETE WHERE clauses: walks AND/OR trees and copies the compared value of
		/// a key column into 'docid', or of a column with a non-empty reference into 'routing', on
		/// the target. Functions throw; operators are not looked at, and NOT branches are skipped.
		/// </summary>
		public void ApplyDocumentKeys(IValueNode target, SqlExpression expression, ColumnInfoCollection columns) {
			if (expression is SqlCondition) {
				ApplyDocumentKeys(target, ((SqlCondition)expression).GetLeft(), columns);
				ApplyDocumentKeys(target, ((SqlCondition)expression).GetRight(), columns);
			} else {
				if (expression is SqlCriteria) {
					var criteria = (SqlCriteria)expression;
					SqlColumn column = null;
					var value = (SqlExpression)null;
					SqlFormulaColumn formula = null;
					if (criteria.GetLeft() is SqlFormulaColumn) {
						formula = (SqlFormulaColumn)criteria.GetLeft();
						value = criteria.GetRight();
					} else {
						if (criteria.GetRight() is SqlFormulaColumn) {
							formula = (SqlFormulaColumn)criteria.GetRight();
							value = criteria.GetLeft();
						}
					}
					if (formula != null) {
						throw new LogException("ElasticsearchAttributeBuilder", "Formulas cannot be used in the WHERE clause of UPDATE or DELETE statements.");
					}
					if (criteria.GetLeft() is SqlColumn) {
						column = (SqlColumn)criteria.GetLeft();
						value = criteria.GetRight();
					} else {
						if (criteria.GetRight() is SqlColumn) {
							column = (SqlColumn)criteria.GetRight();
							value = criteria.GetLeft();
						}
					}
					if (column != null) {
						try {
							SqlValue evaluated = value.Evaluate();
							// Key columns set 'docid'; other columns with a reference set
							// 'routing'; the rest are ignored.
							if (columns.IsKeyByName(column.GetColumnName())) {
								target.SetValue("docid", evaluated.GetValueAsString(""));
							} else {
								if (!StringUtil.IsNullOrEmpty(columns.ReferenceByName(column.GetColumnName()))) {
									target.SetValue("routing", evaluated.GetValueAsString(""));
								}
							}
						} catch (Exception ex) {
							throw new LogException("ElasticsearchAttributeBuilder", ExceptionFormatter.GetMessage(ex));
						}
					}
				}
			}
		}
		/// <summary>
		/// Backslash-escapes query_string special characters; the backslash itself goes first so
		/// the backslashes added later are not doubled. '&amp;&amp;' and '||' are escaped as pairs
		/// with one backslash, while a single &amp; or | is left alone; e.g. 'a-b c' becomes a\-b\
		/// c.
		/// </summary>
		private string EscapeQueryString(String value) {
			if (StringUtil.IsNullOrEmpty(value)) {
				return value;
			} else {
				if (value.IndexOf('\\') >= 0) {
					value = StringUtil.ReplaceAll(value, "\\", "\\\\");
				}
				if (value.IndexOf('+') >= 0) {
					value = StringUtil.ReplaceAll(value, "+", "\\+");
				}
				if (value.IndexOf('-') >= 0) {
					value = StringUtil.ReplaceAll(value, "-", "\\-");
				}
				if (value.IndexOf('=') >= 0) {
					value = StringUtil.ReplaceAll(value, "=", "\\=");
				}
				if (value.IndexOf("&&") >= 0) {
					value = StringUtil.ReplaceAll(value, "&&", "\\&&");
				}
				if (value.IndexOf("||") >= 0) {
					value = StringUtil.ReplaceAll(value, "||", "\\||");
				}
				if (value.IndexOf('>') >= 0) {
					value = StringUtil.ReplaceAll(value, ">", "\\>");
				}
				if (value.IndexOf('<') >= 0) {
					value = StringUtil.ReplaceAll(value, "<", "\\<");
				}
				if (value.IndexOf('!') >= 0) {
					value = StringUtil.ReplaceAll(value, "!", "\\!");
				}
				if (value.IndexOf('(') >= 0) {
					value = StringUtil.ReplaceAll(value, "(", "\\(");
				}
				if (value.IndexOf(')') >= 0) {
					value = StringUtil.ReplaceAll(value, ")", "\\)");
				}
				if (value.IndexOf('{') >= 0) {
					value = StringUtil.ReplaceAll(value, "{", "\\{");
				}
				if (value.IndexOf('}') >= 0) {
					value = StringUtil.ReplaceAll(value, "}", "\\}");
				}
				if (value.IndexOf('[') >= 0) {
					value = StringUtil.ReplaceAll(value, "[", "\\[");
				}
				if (value.IndexOf(']') >= 0) {
					value = StringUtil.ReplaceAll(value, "]", "\\]");
				}
				if (value.IndexOf('^') >= 0) {
					value = StringUtil.ReplaceAll(value, "^", "\\^");
				}
				if (value.IndexOf('"') >= 0) {
					value = StringUtil.ReplaceAll(value, "\"", "\\\"");
				}
				if (value.IndexOf('~') >= 0) {
					value = StringUtil.ReplaceAll(value, "~", "\\~");
				}
				if (value.IndexOf('*') >= 0) {
					value = StringUtil.ReplaceAll(value, "*", "\\*");
				}
				if (value.IndexOf('?') >= 0) {
					value = StringUtil.ReplaceAll(value, "?", "\\?");
				}
				if (value.IndexOf(':') >= 0) {
					value = StringUtil.ReplaceAll(value, ":", "\\:");
				}
				if (value.IndexOf('/') >= 0) {
					value = StringUtil.ReplaceAll(value, "/", "\\/");
				}
				if (value.IndexOf(' ') >= 0) {
					value = StringUtil.ReplaceAll(value, " ", "\\ ");
				}
				return value;
			}
		}
		/// <summary>
		/// Returns the query type and value to use. Only values of type code 16 are reshaped: with
		/// a space after the first character they become match_phrase when analyzed or wildcard
		/// when not, unescaped; otherwise they are escaped and quoted, and unanalyzed values expand
		/// to four case forms, e.g. 'bob' gives "bob" OR "BOB" OR "bob" OR "Bob". Values of other
		/// types are only escaped.
		/// </summary>
		private String[] AdjustQueryValue(String queryType, String value, int dataType, bool analyzed) {
			String[] result;
			if (dataType == 16) {
				if (value.IndexOf(' ') > 0) {
					if (analyzed) {
						queryType = "match_phrase";
					} else {
						queryType = "wildcard";
					}
				} else {
					if (queryType.Equals("query_string")) {
						value = EscapeQueryString(value);
					}
					if (analyzed) {
						value = "\"" + value + "\"";
					} else {
						if (StringUtil.IsNullOrEmpty(value)) {
							value = "\"" + value + "\"";
						} else {
							value = "\"" + value + "\" OR \"" + value.ToUpper() + "\" OR \"" + value.ToLower() + "\" OR \"" + StringUtil2.SubstringRange(value, 0, 1).ToUpper() + StringUtil2.SubstringFrom(value, 1).ToLower() + "\"";
						}
					}
				}
			} else {
				if (queryType.Equals("query_string")) {
					value = EscapeQueryString(value);
				}
			}
			String[] pair = {
					queryType,
					value
				};
			result = pair;
			return result;
		}
		/// <summary>
		/// Writes one query clause under parent: range as {range:{field:{gt|gte|lt|lte:value}}}
		/// (other operators leave the range empty), exists as {exists:{field}}, common with the
		/// extra nodes, ids with one value, query_string with default_field and query, match_all
		/// empty, parent_id with type and id, and anything else as {type:{field:value}}, e.g.
		/// {"term":{"status":"open"}}.
		/// </summary>
		private void AddQueryClause(JsonNode parent, String queryType, ComparisonType comparison, String field, String value, int dataType, RecordList<JsonNode> extraNodes) {
			JsonNode queryNode = new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeKind, queryType);
			parent.AddChild(queryNode);
			if (queryType.Equals("range")) {
				JsonNode rangeNode = new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeKind, field);
				if (comparison == ComparisonType.BIGGER) {
					rangeNode.AddChild(new JsonNode(JsonNodeBase<JsonNode>.DefaultNodeKind, "gt", value, this.GetJsonValueKind(dataType)));
				} else {
					if (comparison == ComparisonType.BIGGER_EQUAL) {
						rangeNode.AddChild(new JsonNode(JsonNodeBase<JsonNode>.DefaultNodeKind, "gte", value, this.GetJsonValueKind(dataType)));
					} else {
						if (comparison == ComparisonType.SMALLER) {
							rangeNode.AddChild(new JsonNode(JsonNodeBase<JsonNode>.DefaultNodeKind, "lt", value, this.GetJsonValueKind(dataType)));
						} else {
							if (comparison == ComparisonType.SMALLER_EQUAL) {
								rangeNode.AddChild(new JsonNode(JsonNodeBase<JsonNode>.DefaultNodeKind, "lte", value, this.GetJsonValueKind(dataType)));
							}
						}
					}
				}
				queryNode.AddChild(rangeNode);
			} else {
				if (queryType.Equals("exists")) {
					queryNode.AddChild(new JsonNode(JsonNodeBase<JsonNode>.DefaultNodeKind, "field", field, JsonNodeBase<JsonNode>.StringValueKind));
				} else {
					if (queryType.Equals("common")) {
						JsonNode commonNode = new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeKind, field);
						queryNode.AddChild(commonNode);
						commonNode.AddChild(new JsonNode(JsonNodeBase<JsonNode>.DefaultNodeKind, "query", value, JsonNodeBase<JsonNode>.StringValueKind));
						using (var extras = extraNodes.CreateEnumerator()) {
							while (extras.MoveNext()) {
								var extra = extras.Current;
								commonNode.AddChild(extra);
							}
						}
					} else {
						if (queryType.Equals("ids")) {
							JsonNode valuesNode = new JsonNode(JsonNodeBase<JsonNode>.ArrayNodeKind, "values");
							valuesNode.AddChild(new JsonNode(JsonNodeBase<JsonNode>.DefaultNodeKind, "", value, JsonNodeBase<JsonNode>.StringValueKind));
							queryNode.AddChild(valuesNode);
						} else {
							if (queryType.Equals("query_string")) {
								queryNode.AddChild(new JsonNode(JsonNodeBase<JsonNode>.DefaultNodeKind, "default_field", field, JsonNodeBase<JsonNode>.StringValueKind));
								queryNode.AddChild(new JsonNode(JsonNodeBase<JsonNode>.DefaultNodeKind, "query", value, JsonNodeBase<JsonNode>.StringValueKind));
							} else {
								if (!queryType.Equals("match_all")) {
									if (queryType.Equals("parent_id")) {
										queryNode.AddChild(new JsonNode(JsonNodeBase<JsonNode>.DefaultNodeKind, "type", field, JsonNodeBase<JsonNode>.StringValueKind));
										queryNode.AddChild(new JsonNode(JsonNodeBase<JsonNode>.DefaultNodeKind, "id", value, JsonNodeBase<JsonNode>.StringValueKind));
									} else {
										queryNode.AddChild(new JsonNode(JsonNodeBase<JsonNode>.DefaultNodeKind, field, value, this.GetJsonValueKind(dataType)));
									}
								}
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Parses value with FlexibleDateTime.ParseAuto and renders it in the first format of a
		/// '||'-separated list; every branch inside the loop returns, so only the first format is
		/// used. Named patterns come from DateFormatMap, epoch formats give numbers, week formats
		/// are assembled by hand, and any other text is converted as a custom pattern. An empty
		/// value gives null, and a list with no entries gives epoch milliseconds.
		/// </summary>
		public static String FormatDate(String value, String formats) {
			if (StringUtil.IsNullOrEmpty(value)) {
				return null;
			} else {
				if (formats == null) {
					formats = "";
				}
				FlexibleDateTime date = new FlexibleDateTime();
				date = date.ParseAuto(value);
				String[] formatList = StringUtil.Split(formats, true, "||");
				InitDateFormatMap();
				for (var index = 0; index < formatList.Length; index++) {
					var format = formatList[index].ToLower();
					if (DateFormatMap.ContainsKey(format)) {
						var pattern = DateFormatMap.GetItem(format);
						// The second argument is false for patterns ending in 'z' and true for all
						// others.
						var result = date.FormatInvariant(pattern, pattern[pattern.Length - 1] != 'z');
						return result;
					} else {
						if (format.Equals("epoch_millis")) {
							return StringUtil.LongToString(date.GetUnixMilliseconds());
						} else {
							if (format.Equals("epoch_second")) {
								return StringUtil.LongToString(date.GetUnixSeconds());
							} else {
								if (format.Equals("basic_week_date") || format.Equals("strict_basic_week_date")) {
									var result = StringUtil.IntToString(date.GetYear());
									// Year, the literal text -'W' with its quotes, week number and
									// day number are joined without padding, e.g. 2024, 5 and 3
									// give 2024-'W'5-3.
									result = result + "-'W'";
									result = result + StringUtil.IntToString(date.GetWeekOfYear());
									result = result + "-";
									result = result + StringUtil.IntToString(date.GetDayOfWeek());
									return result;
								} else {
									if (format.Equals("basic_week_date_time") || format.Equals("strict_basic_week_date_time")) {
										var result = StringUtil.IntToString(date.GetYear());
										result = result + "-'W'";
										result = result + StringUtil.IntToString(date.GetWeekOfYear());
										result = result + (StringUtil.IntToString(date.GetDayOfWeek()));
										result = result + ("'T'");
										result = result + (date.FormatInvariant("HH:mm:ss.fff z", true));
										return result;
									} else {
										if (format.Equals("basic_week_date_time_no_millis") || format.Equals("strict_basic_week_date_time_no_millis")) {
											var result = StringUtil.IntToString(date.GetYear());
											result = result + "-'W'";
											result = result + StringUtil.IntToString(date.GetWeekOfYear());
											result = result + (StringUtil.IntToString(date.GetDayOfWeek()));
											result = result + ("'T'");
											result = result + (date.FormatInvariant("HH:mm:ssZ", true));
											return result;
										} else {
											if (format.Equals("week_date") || format.Equals("strict_week_date")) {
												var result = StringUtil.IntToString(date.GetYear());
												result = result + ("-'W'");
												result = result + (StringUtil.IntToString(date.GetWeekOfYear()));
												result = result + "-";
												result = result + (StringUtil.IntToString(date.GetDayOfWeek()));
												return result;
											} else {
												if (format.Equals("week_date_time") || format.Equals("strict_week_date_time")) {
													var result = StringUtil.IntToString(date.GetYear());
													result = result + ("-'W'");
													result = result + (StringUtil.IntToString(date.GetWeekOfYear()));
													result = result + ("-");
													result = result + (StringUtil.IntToString(date.GetDayOfWeek()));
													result = result + ("'T'");
													result = result + (date.Format(""));
													return result;
												} else {
													if (format.Equals("week_date_time_no_millis") || format.Equals("strict_week_date_time_no_millis")) {
														var result = StringUtil.IntToString(date.GetYear());
														result = result + ("-'W'");
														result = result + (StringUtil.IntToString(date.GetWeekOfYear()));
														result = result + ("-");
														result = result + (StringUtil.IntToString(date.GetDayOfWeek()));
														result = result + ("'T'");
														result = result + (date.FormatInvariant("HH:mm:ssZZ", true));
														return result;
													} else {
														if (format.Equals("weekyear") || format.Equals("strict_weekyear")) {
															return StringUtil.IntToString(date.GetYear());
														} else {
															if (format.Equals("weekyear_week") || format.Equals("strict_weekyear_week")) {
																return StringUtil.IntToString(date.GetYear()) + "-'W'" + StringUtil.IntToString(date.GetWeekOfYear());
															} else {
																if (format.Equals("weekyear_week_day") || format.Equals("strict_weekyear_week_day")) {
																	var result = StringUtil.IntToString(date.GetYear());
																	result = result + ("-'W'");
																	result = result + (StringUtil.IntToString(date.GetWeekOfYear()));
																	result = result + ("-");
																	result = result + (StringUtil.IntToString(date.GetDayOfWeek()));
																	return result;
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
					// A name not handled above is treated as a custom pattern and converted by
					// FlexibleDateTime.ConvertFormatSpecifier.
					return date.FormatInvariant(FlexibleDateTime.ConvertFormatSpecifier(formatList[index]), true);
				}
				return StringUtil.LongToString(date.GetUnixMilliseconds());
			}
		}
		/// <summary>
		/// Converts a value held in one of the given server formats to yyyy-MM-dd'T'HH:mm:ss. A
		/// format found in DateFormatMap returns the value unchanged, epoch formats need a positive
		/// number, and week formats are rebuilt from fixed character positions. The first format
		/// that yields a date wins; if none does, an invariant parse is tried and the raw value is
		/// returned when that fails. Null stays null and "" stays "".
		/// </summary>
		public static String ParseDate(String value, String[] formats) {
			if (value == null) {
				return null;
			} else {
				if (value.Length == 0) {
					return "";
				} else {
					if (formats == null) {
						formats = new String[0];
					}
					FlexibleDateTime date = null;
					InitDateFormatMap();
					for (var index = 0; index < formats.Length; index++) {
						try {
							// Format names are used as given here, without lower-casing.
							if (DateFormatMap.ContainsKey(formats[index])) {
								return value;
							} else {
								if (formats[index].Equals("epoch_millis")) {
									var millis = StringUtil.ToLong(value, 0L);
									// Zero or a value ToLong cannot read (default 0) leaves date
									// null, so the next format is tried.
									if (millis > 0L) {
										date = FlexibleDateTime.FromUnixMilliseconds(millis, true);
									}
								} else {
									if (formats[index].Equals("epoch_second")) {
										var seconds = StringUtil.ToLong(value, 0L);
										if (seconds > 0L) {
											date = FlexibleDateTime.FromUnixSeconds(seconds, true);
										}
									} else {
										if (formats[index].StartsWith("basic_week_date") || formats[index].StartsWith("strict_basic_week_date")) {
											// Year, week and day come from the ranges (0,4), (7,9)
											// and (9,10); AddDays is then called on January 1 of
											// that year with week*7+day, e.g. week 5 and day 3
											// give 38.
											var year = StringUtil.ToInt(StringUtil2.SubstringRange(value, 0, 4), 0);
											var week = StringUtil.ToInt(StringUtil2.SubstringRange(value, 7, 9), 0);
											var day = StringUtil.ToInt(StringUtil2.SubstringRange(value, 9, 10), 0);
											date = new FlexibleDateTime(year, 1, 1, 0, 0, 0, 0);
											date.AddDays(week * 7 + day);
											if (formats[index].StartsWith("basic_week_date_time") || formats[index].StartsWith("strict_basic_week_date_time")) {
												var yearText = PadNumber(year, 4);
												var monthText = PadNumber(date.GetMonth(), 2);
												var dayText = PadNumber(date.GetDay(), 2);
												var hourText = PadNumber(StringUtil.ToInt(StringUtil2.SubstringRange(value, 13, 15), 0), 2);
												var minuteText = PadNumber(StringUtil.ToInt(StringUtil2.SubstringRange(value, 15, 17), 0), 2);
												var secondText = PadNumber(StringUtil.ToInt(StringUtil2.SubstringRange(value, 17, 19), 0), 2);
												var fraction = "";
												var zone = "";
												if (formats[index].Equals("basic_week_date_time_no_millis") || formats[index].Equals("strict_basic_week_date_time_no_millis")) {
													fraction = "000";
													zone = StringUtil2.SubstringFrom(value, 19);
												} else {
													fraction = PadNumber(StringUtil.ToInt(StringUtil2.SubstringRange(value, 20, 23), 0), 3);
													zone = StringUtil2.SubstringFrom(value, 23);
												}
												String[] parts = {
														yearText,
														"-",
														monthText,
														"-",
														dayText,
														"'T'",
														hourText,
														minuteText,
														secondText,
														".",
														fraction,
														zone
													};
												// The time parts are reassembled as
												// yyyy-MM-dd'T'HHmmss.fff plus the zone and parsed
												// exactly; no_millis variants use fraction 000 and
												// take the zone from position 19.
												date = FlexibleDateTime.ParseExact(String.Concat(parts), "yyyy-MM-dd'T'HHmmss.fffz");
											}
										} else {
											if (formats[index].StartsWith("week_date") || formats[index].StartsWith("strict_week_date")) {
												var year = StringUtil.ToInt(StringUtil2.SubstringRange(value, 0, 4), 0);
												// week_date variants read the ranges (0,4), (8,10)
												// and (11,12), and their time parts sit at later
												// positions.
												var week = StringUtil.ToInt(StringUtil2.SubstringRange(value, 8, 10), 0);
												var day = StringUtil.ToInt(StringUtil2.SubstringRange(value, 11, 12), 0);
												date = new FlexibleDateTime(year, 1, 1, 0, 0, 0, 0);
												date.AddDays(week * 7 + day);
												if (formats[index].StartsWith("week_date_time") || formats[index].StartsWith("strict_week_date_time")) {
													var yearText = PadNumber(year, 4);
													var monthText = PadNumber(date.GetMonth(), 2);
													var dayText = PadNumber(date.GetDay(), 2);
													var hourText = PadNumber(StringUtil.ToInt(StringUtil2.SubstringRange(value, 15, 17), 0), 2);
													var minuteText = PadNumber(StringUtil.ToInt(StringUtil2.SubstringRange(value, 18, 20), 0), 2);
													var secondText = PadNumber(StringUtil.ToInt(StringUtil2.SubstringRange(value, 21, 23), 0), 2);
													var fraction = "";
													var zone = "";
													if (formats[index].Equals("week_date_time_no_millis") || formats[index].Equals("strict_week_date_time_no_millis")) {
														fraction = "000";
														zone = StringUtil2.SubstringFrom(value, 23);
													} else {
														fraction = PadNumber(StringUtil.ToInt(StringUtil2.SubstringRange(value, 24, 27), 0), 3);
														zone = StringUtil2.SubstringFrom(value, 27);
													}
													String[] parts = {
															yearText,
															"-",
															monthText,
															"-",
															dayText,
															"'T'",
															hourText,
															minuteText,
															secondText,
															".",
															fraction,
															zone
														};
													date = FlexibleDateTime.ParseExact(String.Concat(parts), "yyyy-MM-dd'T'HHmmss.fffzz");
												}
											} else {
												// weekyear reads only the year; the _week and
												// _week_day variants add week*7 plus day, with day 0
												// when absent.
												if (formats[index].StartsWith("weekyear") || formats[index].StartsWith("strict_weekyear")) {
													var year = StringUtil.ToInt(StringUtil2.SubstringRange(value, 0, 4), 0);
													date = new FlexibleDateTime(year, 1, 1, 0, 0, 0, 0);
													if (formats[index].StartsWith("weekyear_week") || formats[index].StartsWith("strict_weekyear_week")) {
														var week = StringUtil.ToInt(StringUtil2.SubstringRange(value, 8, 10), 0);
														var day = 0;
														if (formats[index].Equals("weekyear_week_day") || formats[index].Equals("strict_weekyear_week_day")) {
															day = StringUtil.ToInt(StringUtil2.SubstringRange(value, 11, 12), 0);
														}
														date.AddDays(week * 7 + day);
													}
												}
											}
										}
									}
								}
							}
						} catch (Exception) {
							if (date != null) {
								return date.FormatInvariant("yyyy-MM-dd'T'HH:mm:ss", true);
							} else {
								continue;
							}
						}
						if (date != null) {
							return date.FormatInvariant("yyyy-MM-dd'T'HH:mm:ss", true);
						}
					}
					// None of the formats produced a date, so a general invariant parse is the
					// last resort.
					if (date == null) {
						try {
							date = FlexibleDateTime.ParseInvariant(value, true);
						} catch (Exception) {
							return value;
						}
					}
					return date.FormatInvariant("yyyy-MM-dd'T'HH:mm:ss", true);
				}
			}
		}
		/// <summary>
		/// Counts decimal digits by repeated division, then left-pads with zeros to width: 7 at
		/// width 3 gives '007', and 123 at width 2 stays '123'.
		/// </summary>
		private static string PadNumber(int number, int width) {
			int digits = 1;
			int divisor = 10;
			while (true) {
				if (number / divisor > 0) {
					digits++;
				} else {
					break;
				}
				divisor *= 10;
			}
			SqlTextBuilder builder = new SqlTextBuilder();
			for (divisor = digits; divisor < width; divisor++) {
				builder.Append("0");
			}
			builder.Append(number);
			String result = builder.ToString();
			return result;
		}
		/// <summary>
		/// Type code 3 maps to a JSON boolean, codes 2, 7, 8, 10, 11, 12 and 15 to numbers, and
		/// every other code to strings.
		/// </summary>
		public int GetJsonValueKind(int dataType) {
			int kind;
			switch (dataType) {
			case 3: {
					kind = JsonNodeBase<JsonNode>.BooleanValueKind;
					break;
				}

			case 2:
			case 7:
			case 8:
			case 10:
			case 11:
			case 12:
			case 15: {
					kind = JsonNodeBase<JsonNode>.NumberValueKind;
					break;
				}

			default: {
					kind = JsonNodeBase<JsonNode>.StringValueKind;
					break;
				}

			}
			return kind;
		}
		/// <summary>
		/// Built once, on first call. Maps predicate functions to the query type BuildCriteria
		/// writes; FILTER and DSLQUERY map to empty strings because BuildCriteria builds their JSON
		/// itself, and the geo functions map to match_all.
		/// </summary>
		public static void InitFunctionFieldMap() {
			if (FunctionFieldMap != null) {
				return;
			}
			FunctionFieldMap = new TypedHashtable<string, string>();
			FunctionFieldMap.Put("filter", "");
			FunctionFieldMap.Put("dslquery", "");
			FunctionFieldMap.Put("common", "common");
			FunctionFieldMap.Put("match", "match");
			FunctionFieldMap.Put("match_phrase", "match_phrase");
			FunctionFieldMap.Put("match_phrase_prefix", "match_phrase_prefix");
			FunctionFieldMap.Put("regexp", "regexp");
			FunctionFieldMap.Put("term", "term");
			FunctionFieldMap.Put("geo_distance", "match_all");
			FunctionFieldMap.Put("geo_distance_range", "match_all");
			FunctionFieldMap.Put("geo_bounding_box", "match_all");
			FunctionFieldMap.Put("geo_shape", "match_all");
			FunctionFieldMap.Put("geo_polygon", "match_all");
		}
		/// <summary>
		/// INARRAY keeps the default query type and CONTAINS forces wildcard; functions in this map
		/// do not set isFunction in BuildCriteria.
		/// </summary>
		public static void InitSpecialFunctionMap() {
			if (SpecialFunctionMap != null) {
				return;
			}
			SpecialFunctionMap = new TypedHashtable<string, string>();
			SpecialFunctionMap.Put("inarray", "");
			SpecialFunctionMap.Put("contains", "wildcard");
		}
		/// <summary>
		/// Lower-case server date format names mapped to FlexibleDateTime patterns; FormatDate
		/// renders with them, and ParseDate passes values in these formats through unchanged.
		/// </summary>
		public static void InitDateFormatMap() {
			if (DateFormatMap != null) {
				return;
			}
			DateFormatMap = new TypedHashtable<string, string>();
			DateFormatMap.Put("date_optional_time", "yyyy-MM-dd'T'HH:mm:ss.fffzzzz");
			DateFormatMap.Put("strict_date_optional_time", "yyyy-MM-dd'T'HH:mm:ss.fffzzzz");
			DateFormatMap.Put("basic_date", "yyyyMMdd");
			DateFormatMap.Put("basic_date_time", "yyyyMMdd'T'HHmmss.fffzz");
			DateFormatMap.Put("basic_date_time_no_millis", "yyyyMMdd'T'HHmmsszz");
			DateFormatMap.Put("basic_ordinal_date", "yyyyDDD");
			DateFormatMap.Put("basic_ordinal_date_time", "yyyyDDD'T'HHmmss.fffzz");
			DateFormatMap.Put("basic_ordinal_date_time_no_millis", "yyyyDDD'T'HHmmsszz");
			DateFormatMap.Put("basic_time", "HHmmss.fffzz");
			DateFormatMap.Put("basic_time_no_millis", "HHmmsszz");
			DateFormatMap.Put("basic_t_time", "'T'HHmmss.fffzz");
			DateFormatMap.Put("basic_t_time_no_millis", "'T'HHmmssZ");
			DateFormatMap.Put("date", "yyyy-MM-dd");
			DateFormatMap.Put("strict_date", "yyyy-MM-dd");
			DateFormatMap.Put("date_hour", "yyyy-MM-dd'T'HH");
			DateFormatMap.Put("strict_date_hour", "yyyy-MM-dd'T'HH");
			DateFormatMap.Put("date_hour_minute", "yyyy-MM-dd'T'HH:mm");
			DateFormatMap.Put("strict_date_hour_minute", "yyyy-MM-dd'T'HH:mm");
			DateFormatMap.Put("date_hour_minute_second", "yyyy-MM-dd'T'HH:mm:ss");
			DateFormatMap.Put("strict_date_hour_minute_second", "yyyy-MM-dd'T'HH:mm:ss");
			DateFormatMap.Put("date_hour_minute_second_fraction", "yyyy-MM-dd'T'HH:mm:ss.fff");
			DateFormatMap.Put("strict_date_hour_minute_second_fraction", "yyyy-MM-dd'T'HH:mm:ss.fff");
			DateFormatMap.Put("date_hour_minute_second_millis", "yyyy-MM-dd'T'HH:mm:ss.fff");
			DateFormatMap.Put("strict_date_hour_minute_second_millis", "yyyy-MM-dd'T'HH:mm:ss.fff");
			DateFormatMap.Put("date_time", "yyyy-MM-dd'T'HH:mm:ss.fffzzzz");
			DateFormatMap.Put("strict_date_time", "yyyy-MM-dd'T'HH:mm:ss.fffzzzz");
			DateFormatMap.Put("date_time_no_millis", "yyyy-MM-dd'T'HH:mm:sszzzz");
			DateFormatMap.Put("strict_date_time_no_millis", "yyyy-MM-dd'T'HH:mm:sszzzz");
			DateFormatMap.Put("yyyy-mm-dd hh:mm:ss z", "yyyy-MM-dd hh:mm:ss z");
			DateFormatMap.Put("yyyy-mm-dd hh:mm z", "yyyy-MM-dd hh:mm z");
			DateFormatMap.Put("hour", "HH");
			DateFormatMap.Put("strict_hour", "HH");
			DateFormatMap.Put("hour_minute", "HH:mm");
			DateFormatMap.Put("strict_hour_minute", "HH:mm");
			DateFormatMap.Put("hour_minute_second", "HH:mm:ss");
			DateFormatMap.Put("strict_hour_minute_second", "HH:mm:ss");
			DateFormatMap.Put("hour_minute_second_fraction", "HH:mm:ss.fff");
			DateFormatMap.Put("strict_hour_minute_second_fraction", "HH:mm:ss.fff");
			DateFormatMap.Put("hour_minute_second_millis", "HH:mm:ss.fff");
			DateFormatMap.Put("strict_hour_minute_second_millis", "HH:mm:ss.fff");
			DateFormatMap.Put("ordinal_date", "yyyy-DDD");
			DateFormatMap.Put("strict_ordinal_date", "yyyy-DDD");
			DateFormatMap.Put("ordinal_date_time", "yyyy-DDD'T'HH:mm:ss.fffzzzz");
			DateFormatMap.Put("strict_ordinal_date_time", "yyyy-DDD'T'HH:mm:ss.fffzzzz");
			DateFormatMap.Put("ordinal_date_time_no_millis", "yyyy-DDD'T'HH:mm:sszzzz");
			DateFormatMap.Put("strict_ordinal_date_time_no_millis", "yyyy-DDD'T'HH:mm:sszzzz");
			DateFormatMap.Put("time", "HH:mm:ss.fffzzzz");
			DateFormatMap.Put("strict_time", "HH:mm:ss.fffzzzz");
			DateFormatMap.Put("time_no_millis", "HH:mm:sszzzz");
			DateFormatMap.Put("strict_time_no_millis", "HH:mm:sszzzz");
			DateFormatMap.Put("t_time", "'T'HH:mm:ss.fffzzzz");
			DateFormatMap.Put("strict_t_time", "'T'HH:mm:ss.fffzzzz");
			DateFormatMap.Put("t_time_no_millis", "'T'HH:mm:sszzzz");
			DateFormatMap.Put("strict_t_time_no_millis", "'T'HH:mm:sszzzz");
			DateFormatMap.Put("year", "yyyy");
			DateFormatMap.Put("strict_year", "yyyy");
			DateFormatMap.Put("year_month", "yyyy-MM");
			DateFormatMap.Put("strict_year_month", "yyyy-MM");
			DateFormatMap.Put("year_month_day", "yyyy-MM-dd");
			DateFormatMap.Put("strict_year_month_day", "yyyy-MM-dd");
		}
		/// <summary>
		/// Only decides whether BuildProjection removes duplicates from the _source list.
		/// </summary>
		public bool ScriptingAllowed = false;
		/// <summary>
		/// Stays at Version2 until SetServerVersion is called.
		/// </summary>
		private double serverVersion = ElasticsearchConnection2.Version2;
		private ScriptingEngine scriptEngine = new ScriptingEngine();
		/// <summary>
		/// Null means strict mode, where many unsupported constructs throw instead of being
		/// recorded.
		/// </summary>
		private ElasticsearchEvaluationResult evaluationResult = null;
		private bool enhancedSqlEnabled = true;
		/// <summary>
		/// Recreated by each BuildProjection; holds the top-level aggregation and composite nodes.
		/// </summary>
		private GrowList<QueryNode2> aggregations = null;
		private GrowList<QueryNode2> scriptFields = null;
		private string sourceFields = "";
		private bool hasSubFieldColumns = false;
		private string sortClause = "";
		/// <summary>
		/// -1 until BuildProjection sees a SELECT; then the LIMIT, or int.MaxValue when none was
		/// given.
		/// </summary>
		private int limit = -1;
		/// <summary>
		/// -1 until BuildProjection sees a SELECT; then the OFFSET when positive, else 0.
		/// </summary>
		private int offset = -1;
		private int pageSize = 1000;
		private bool canPage = true;
		private bool canScroll = true;
		private bool hasSpecialColumns = false;
		/// <summary>
		/// Set during BuildCriteria whenever a flattened-array column is touched; cleared only by
		/// BuildQuery under client-side evaluation.
		/// </summary>
		private bool hasFlattenedArrays = false;
		private String documentAlias = "";
		private String minScore = "";
		private SqlFormulaColumn countColumn = null;
		/// <summary>
		/// Lower-cased GROUP BY keys, with the keyword sub-field for plain columns, mapped to their
		/// bucket nodes; recreated by each BuildGroupBy.
		/// </summary>
		internal TypedHashtable<string, QueryNode2> GroupByAggregations = null;
		/// <summary>
		/// Parallel to OrderBySpecs: index i in both lists is the same ORDER BY item, so every
		/// removal is done on both.
		/// </summary>
		internal GrowList<String> OrderByColumns = null;
		internal GrowList<SqlOrderSpec> OrderBySpecs = null;
		/// <summary>
		/// Shared across calls and never cleared; filled when terms buckets get a 'missing' value.
		/// </summary>
		internal TypedHashtable<string, string> MissingValues = new TypedHashtable<string, string>();
		/// <summary>
		/// Name of the composite aggregation, also used in the JSON path its buckets are read from.
		/// </summary>
		public static String CompositeBucketName = "composite_bucket";
		/// <summary>
		/// Static maps shared by every instance, each built once by its Init method.
		/// </summary>
		internal static TypedHashtable<string, string> FunctionFieldMap = null;
		internal static TypedHashtable<string, string> SpecialFunctionMap = null;
		internal static TypedHashtable<string, string> DateFormatMap = null;
	}
}
