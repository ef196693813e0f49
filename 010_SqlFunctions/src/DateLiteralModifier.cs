/*
 * Rewrites parsed SQL trees before they are sent to a data source. FormulaToValueModifier
 * evaluates formula and operation expressions that report a constant result and replaces them with
 * literal values. In the select list, it also runs EXISTS subqueries on the connection and
 * substitutes a boolean result. DateLiteralModifier renames scalar functions written with an "fn "
 * prefix, and turns comparisons against named relative-date literals such as TODAY into
 * comparisons against concrete range bounds. It finds each literal through DateLiteralRegistry, a
 * process-wide list of DateLiteral subclasses that is built once and computes its bounds from the
 * current clock at each call. SetOptions must be called before a DateLiteralModifier visits
 * columns, because that path reads the session without a null check.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
	/// <summary>
	/// Folds constant sub-expressions into values. Anything that is not constant, or that fails to
	/// evaluate, is left for the base visitor to walk as usual.
	/// </summary>
	class FormulaToValueModifier : SqlModifier {
		private readonly DataConnection connection;
		private FormulaEvaluationContext evaluationContext;
		private IFormulaBuilder formulaBuilder;
		public FormulaToValueModifier(DataConnection conn) {
			connection = conn;
			// The context is built on a placeholder table named "dummy" with null extra arguments,
			// so no row data is available during evaluation. For that reason only expressions that
			// report a constant result are ever evaluated.
			evaluationContext = new SqlFormulaContext(conn, new SqlTable("dummy"), null, null);
			formulaBuilder = conn.GetFormulaBuilder();
		}
		protected override SqlExpression Visit(SqlExpression expr) {
			// When TryEvaluateConstant returns null, control falls through to base.Visit, so the
			// expression's children are still visited.
			if ((expr is SqlFormulaColumn) || (expr is SqlOperationColumn) || (expr is SqlOperationExpression)) {
				SqlValueExpression val = TryEvaluateConstant(expr);
				if (val != null) {
					return val;
				}
			} else if ((expr is SqlConditionExists) && (_clause == CLAUSE_TYPE.COLUMNS)) {
				// EXISTS is replaced only inside the select list (CLAUSE_TYPE.COLUMNS). Elsewhere
				// it stays in the SQL sent on. The subquery is executed right now, during the
				// rewrite, not when the outer query runs.
				SqlConditionExists query = (SqlConditionExists)expr;
				SqlQueryStatement st = query.GetSubQuery();
				if (st != null) {
					SqlBuilder sb = SqlBuilder.CreateBuilder();
					// Parameter values are written into the SQL text. The command built from that
					// text is then executed with a null argument.
					sb.GetBuildOptions().SetResolveParameterValues(true);
					sb.SetStatement(st);
					String q = sb.Build();
					DataQueryBase conn = new CommandFactory().CreateCommand(connection, 1, q);
					IResultSet rset = conn.ExecuteQuery2(null);
					bool hasRow;
					// The result set is closed even if Next throws.
					try {
						hasRow = rset.Next();
					} finally {
						rset.Close();
					}
					// Only the first Next is needed: one row is enough to make EXISTS true, and an
					// empty result gives false.
					if (hasRow) {
						return new SqlValueExpression(SqlValueType.BOOLEAN, "true");
					}
					return new SqlValueExpression(SqlValueType.BOOLEAN, "false");
				}
			}
			// Reached also when the EXISTS node has no subquery, which leaves it untouched.
			return base.Visit(expr);
		}
		/// <summary>
		/// Only select-list columns are rewritten. A general column whose value is a formula is
		/// rebuilt with the same table and name around the visited expression. That result is
		/// returned without passing through base.Visit.
		/// </summary>
		protected override SqlColumn Visit(SqlColumn col) {
			if (_clause == CLAUSE_TYPE.COLUMNS) {
				if (col is SqlGeneralColumn) {
					SqlGeneralColumn gc = (SqlGeneralColumn)col;
					SqlExpression expr = gc.GetValueExpr();
					if ((expr != null) && (expr is SqlFormulaColumn)) {
						return new SqlGeneralColumn(gc.GetTable(), gc.GetColumnName(), Visit(expr));
					}
				} else if ((col is SqlFormulaColumn) || (col is SqlOperationColumn)) {
					// The column becomes a SqlConstantColumn that keeps the original alias, so
					// result column names do not change.
					SqlValueExpression val = TryEvaluateConstant(col);
					if (val != null) {
						return new SqlConstantColumn(col.GetAlias(), val);
					}
				}
			}
			return base.Visit(col);
		}
		/// <summary>
		/// Returns a literal for a constant expression, or null. For a formula column, the function
		/// must resolve in the placeholder context, and any exception while resolving counts as
		/// "not constant". Server-side and aggregate functions are excluded even when
		/// ResultIsConstant is true. The value is typed by GetResultDataType and carries the
		/// connection's source date-time formats. Any exception during evaluation is swallowed and
		/// yields null, so the caller keeps the original expression.
		/// </summary>
		private SqlValueExpression TryEvaluateConstant(SqlExpression ex) {
			bool isConstant = false;
			IFormula formula = this.formulaBuilder.Build(ex);
			if (ex is SqlFormulaColumn) {
				IFunction fun = null;
				try {
				fun = formula.GetFunction(evaluationContext);
				}catch (Exception e) {
					fun = null;
				}
				isConstant = (fun != null) && !fun.IsServerSideFunction() && !fun.IsAggregateFunction() && formula.ResultIsConstant();
			} else if ((ex is SqlOperationColumn) || (ex is SqlOperationExpression)) {
				// Operation columns and expressions need no function lookup; the formula's own
				// constant flag decides.
				isConstant = formula.ResultIsConstant();
			}
			if (isConstant) {
				try {
					object val = formula.Evaluate(evaluationContext, null);
					ResultDataType rt = formula.GetResultDataType(evaluationContext);
					return new SqlValueExpression(new SqlValue(rt.DataType, val, connection.GetSourceDateTimeFormats()));
				} catch (Exception ex2) {
				}
			}
			return null;
		}
	}
	/// <summary>
	/// Holds no state and overrides nothing; constructing it has no effect.
	/// </summary>
	class DefaultModifier {
		public DefaultModifier() {
		}
	}
	/// <summary>
	/// Rewrites function names and date-literal comparisons. The session given to SetOptions
	/// supplies the option flags and is passed to DateLiteralRegistry on lookups.
	/// </summary>
	class DateLiteralModifier : SqlModifier {
		protected internal IDataSession options;
		public void SetOptions(IDataSession session) {
			options = session;
		}
		protected override SqlColumn Visit(SqlColumn col) {
			// Renaming is governed by the AllowScalarFunctions option, which defaults to true when
			// unset.
			if (options.GetBoolOption(DbOptions.AllowScalarFunctions, true)) {
				if ((col is SqlFormulaColumn) && ((SqlFormulaColumn)col).IsScalarFunction()) {
					String name = col.GetColumnName();
					String nn = "";
					SqlCollection<SqlExpression> pr = ((SqlFormulaColumn)col).GetParameters();
					// Only names starting with the exact text "fn " are changed. nn first receives
					// what StringUtil2.U returns for the part after the prefix. Four names are
					// then remapped, for example "fn UCASE" to "UPPER". A name such as "fn CONCAT"
					// is not remapped, so it is rebuilt from the result of StringUtil2.U alone.
					if (name.StartsWith("fn ")) {
						nn = StringUtil2.U(name, "fn ".Length, name.Length);
						if (StringUtil.sx("UCASE", nn)) {
							nn = "UPPER";
						} else if (StringUtil.sx("LCASE", nn)) {
							nn = "LOWER";
						} else if (StringUtil.sx("TIMESTAMPADD", nn)) {
							nn = "DATEADD";
							// The interval argument is rewritten in place inside pr. pr is the
							// same collection that the rebuilt column receives.
							NormalizeIntervalParameter(pr);
						} else if (StringUtil.sx("TIMESTAMPDIFF", nn)) {
							nn = "DATEDIFF";
							NormalizeIntervalParameter(pr);
						}
					}
					// The replacement keeps the alias, the possibly modified parameter list and
					// the OVER clause. Names without the "fn " prefix leave nn as initialised, and
					// the column is returned unchanged.
					if (!StringUtil.Xh(nn)) {
						col = new SqlFormulaColumn(nn, col.GetAlias(), pr, ((SqlFormulaColumn)col).GetOverClause());
					}
				}
			}
			return base.Visit(col);
		}
		protected override SqlConditionNode Visit(SqlConditionNode cond) {
			// For each comparison, the optional CAST rewrite runs first, under the named session
			// property, which defaults to false. The date-literal rewrite then sees its result.
			// The date-literal rewrite may return an AND of two criteria, which base.Visit then
			// walks.
			if (cond is SqlCriteria) {
				if ((options != null) && options.GetBoolProperty("EnablePowerBICriteriaModifier", false)) {
					cond = RewriteTimeCasts((SqlCriteria)cond);
				}
				cond = RewriteCriteria((SqlCriteria)cond);
			}
			return base.Visit(cond);
		}
		/// <summary>
		/// Replaces a date literal in a &lt;, &gt; or = comparison with the bounds of its half-open
		/// range [RangeStart, RangeEnd). Other operators, and comparisons without a literal, return
		/// cc unchanged. For example, col = TODAY becomes col &gt;= today 00:00 AND col &lt;
		/// tomorrow 00:00.
		/// </summary>
		protected internal virtual SqlConditionNode RewriteCriteria(SqlCriteria cc) {
			ComparisonType type = cc.GetOperator();
			SqlExpression left = cc.GetLeft();
			SqlExpression right = cc.GetRight();
			SqlExpression lOth = null;
			SqlExpression rOth = null;
			bool lFound = false;
			bool rFound = false;
			SqlConditionNode rep = null;
			// x < literal compares x against the range start. literal < x becomes end <= x: TODAY
			// < col turns into tomorrow 00:00 <= col. With literals on both sides, the left end is
			// compared with <= to the right start.
			if (type == ComparisonType.SMALLER) {
				if (left is SqlFormulaColumn) {
					DateLiteral sw = DateLiteralRegistry.FindLiteralHandler((SqlFormulaColumn)left, options);
					if (sw != null) {
						lOth = sw.RangeEnd();
						lFound = true;
					}
				}
				if (right is SqlFormulaColumn) {
					DateLiteral sw = DateLiteralRegistry.FindLiteralHandler((SqlFormulaColumn)right, options);
					if (sw != null) {
						rOth = sw.RangeStart();
						rFound = true;
					}
				}
				if (lFound && !rFound) {
					rep = new SqlCriteria(lOth, ComparisonType.SMALLER_EQUAL, cc.GetCustomOp(), right, cc.GetEscape());
				} else if (!lFound && rFound) {
					rep = new SqlCriteria(left, type, cc.GetCustomOp(), rOth, cc.GetEscape());
				} else if (lFound && rFound) {
					rep = new SqlCriteria(lOth, ComparisonType.SMALLER_EQUAL, cc.GetCustomOp(), rOth, cc.GetEscape());
				}
			} else if (type == ComparisonType.BIGGER) {
				if (left is SqlFormulaColumn) {
					DateLiteral sw = DateLiteralRegistry.FindLiteralHandler((SqlFormulaColumn)left, options);
					if (sw != null) {
						lOth = sw.RangeStart();
						lFound = true;
					}
				}
				if (right is SqlFormulaColumn) {
					DateLiteral sw = DateLiteralRegistry.FindLiteralHandler((SqlFormulaColumn)right, options);
					if (sw != null) {
						rOth = sw.RangeEnd();
						rFound = true;
					}
				}
				if (lFound && !rFound) {
					rep = new SqlCriteria(lOth, type, cc.GetCustomOp(), right, cc.GetEscape());
				} else if (!lFound && rFound) {
					rep = new SqlCriteria(left, ComparisonType.BIGGER_EQUAL, cc.GetCustomOp(), rOth, cc.GetEscape());
				} else if (lFound && rFound) {
					rep = new SqlCriteria(lOth, ComparisonType.BIGGER_EQUAL, cc.GetCustomOp(), rOth, cc.GetEscape());
				}
			} else if (type == ComparisonType.EQUAL) {
				if (left is SqlFormulaColumn) {
					DateLiteral sw = DateLiteralRegistry.FindLiteralHandler((SqlFormulaColumn)left, options);
					if (sw != null) {
						lOth = sw.RangeStart();
						rOth = sw.RangeEnd();
						lFound = true;
					}
				}
				if (right is SqlFormulaColumn) {
					DateLiteral sw = DateLiteralRegistry.FindLiteralHandler((SqlFormulaColumn)right, options);
					if (sw != null) {
						lOth = sw.RangeStart();
						rOth = sw.RangeEnd();
						rFound = true;
					}
				}
				if (lFound && !rFound) {
					SqlCriteria lc = new SqlCriteria(right, ComparisonType.BIGGER_EQUAL, cc.GetCustomOp(), lOth, cc.GetEscape());
					SqlCriteria rc =  new SqlCriteria(right, ComparisonType.SMALLER, cc.GetCustomOp(), rOth, cc.GetEscape());
					rep = new SqlCondition(lc, SqlLogicalOperator.And, rc);
				} else if (!lFound && rFound) {
					SqlCriteria lc = new SqlCriteria(left, ComparisonType.BIGGER_EQUAL, cc.GetCustomOp(), lOth, cc.GetEscape());
					SqlCriteria rc =  new SqlCriteria(left, ComparisonType.SMALLER, cc.GetCustomOp(), rOth, cc.GetEscape());
					rep = new SqlCondition(lc, SqlLogicalOperator.And, rc);
				} else if (lFound && rFound) {
					// Two literals compared with = throw instead of being rewritten.
					throw new Exception(ExceptionFactory.b("Equals is not supported in date literals."));
				}
			}
			if (rep != null) {
				return rep;
			}
			return cc;
		}
		/// <summary>
		/// Creates a fresh instance of the same runtime type through its parameterless constructor.
		/// The session is not copied, so SetOptions must be called on the clone before it visits
		/// anything. A subclass without a public parameterless constructor makes this throw.
		/// </summary>
		public static DateLiteralModifier CloneModifier(DateLiteralModifier modifier) {
			if (modifier == null) {
				return null;
			}
			return (DateLiteralModifier)Activator.CreateInstance(modifier.GetType());
		}
		/// <summary>
		/// Turns CAST(x, …) = '1899-12-30 hh:mm:ss' into x compared with CAST('hh:mm:ss', 'TIME').
		/// This applies only when the CAST's first cast argument equals 6. Substring(11) removes
		/// the 11-character date prefix: "1899-12-30 13:45:00" yields "13:45:00".
		/// </summary>
		private static SqlCriteria RewriteTimeCasts(SqlCriteria cr) {
			SqlExpression le = cr.GetLeft();
			SqlExpression ri = cr.GetRight();
			if ((le is SqlFormulaColumn) && StringUtil.sx("CAST", ((SqlFormulaColumn)le).GetColumnName())
				&& ((ri is SqlValueExpression) || (ri is SqlExpressionList))) {
				SqlFormulaColumn fl = ((SqlFormulaColumn)le);
				if ((fl.GetParameters().Size() >= 2) && (CastFunction.GetCastArguments(fl)[0] == 6)) {
					// le is reassigned before the right side is checked. That is harmless, because
					// every bail-out below returns the original cr.
					le = fl.GetParameters().Get(0);
					if ((ri is SqlValueExpression) && ((SqlValueExpression)ri).GetParameterValueAsString().StartsWith("1899-12-30 ")) {
						SqlCollection<SqlExpression> gde = new SqlCollection<SqlExpression>();
						gde.Add(new SqlValueExpression(SqlValueType.STRING, ((SqlValueExpression)ri).GetParameterValueAsString().Substring(11)));
						gde.Add(new SqlValueExpression(SqlValueType.STRING, "TIME"));
						ri = new SqlFormulaColumn("CAST", gde);
					} else if (ri is SqlExpressionList) {
						// A list is rewritten only if every element carries the date prefix. A
						// single element without it returns the original criteria unchanged.
						SqlExpressionList di = ((SqlExpressionList)ri);
						SqlExpression[] pw = new SqlExpression[di.GetExprList().Length];
						for (int k = 0; k < di.GetExprList().Length; k++) {
							SqlExpression exr = di.GetExprList()[k];
							if ((exr is SqlValueExpression) && ((SqlValueExpression)exr).GetParameterValueAsString().StartsWith("1899-12-30 ")) {
								SqlCollection<SqlExpression> gdx = new SqlCollection<SqlExpression>();
								gdx.Add(new SqlValueExpression(SqlValueType.STRING, ((SqlValueExpression)exr).GetParameterValueAsString().Substring(11)));
								gdx.Add(new SqlValueExpression(SqlValueType.STRING, "TIME"));
								pw[k] = new SqlFormulaColumn("CAST", gdx);
							} else {
								return cr;
							}
						}
						ri = new SqlExpressionList(pw);
					} else {
						return cr;
					}
					// The operator, custom operator and escape are carried over; only the operands
					// change.
					cr = new SqlCriteria(le, cr.GetOperator(), cr.GetCustomOp(), ri, cr.GetEscape());
				}
			}
			return cr;
		}
		/// <summary>
		/// Replaces a SQL_TSI_* interval keyword in the first parameter with a lower-case unit
		/// name, for example SQL_TSI_QUARTER with "quarter". The collection is modified in place. A
		/// first parameter that is not a SqlLiteralExpression, or a keyword outside the nine
		/// listed, is left as is.
		/// </summary>
		private void NormalizeIntervalParameter(SqlCollection<SqlExpression> pr) {
			if ((pr != null) && (pr.Size() > 0) && (pr.Get(0) is SqlLiteralExpression)) {
				String lt = ((SqlLiteralExpression)pr.Get(0)).GetLiteralValue();
				String nn = "";
				if (StringUtil.sx(lt, "SQL_TSI_FRAC_SECOND")) {
					nn = "millisecond";
				} else if (StringUtil.sx(lt, "SQL_TSI_SECOND")) {
					nn = "second";
				} else if (StringUtil.sx(lt, "SQL_TSI_MINUTE")) {
					nn = "minute";
				} else if (StringUtil.sx(lt, "SQL_TSI_HOUR")) {
					nn = "hour";
				} else if (StringUtil.sx(lt, "SQL_TSI_DAY")) {
					nn = "day";
				} else if (StringUtil.sx(lt, "SQL_TSI_WEEK")) {
					nn = "week";
				} else if (StringUtil.sx(lt, "SQL_TSI_MONTH")) {
					nn = "month";
				} else if (StringUtil.sx(lt, "SQL_TSI_QUARTER")) {
					nn = "quarter";
				} else if (StringUtil.sx(lt, "SQL_TSI_YEAR")) {
					nn = "year";
				}
				if (!StringUtil.Xh(nn)) {
					pr.Set(0, new SqlValueExpression(SqlValueType.STRING, nn));
				}
			}
		}
	}
	/// <summary>
	/// Process-wide, lazily built list of date-literal handlers, shared by all sessions.
	/// </summary>
	sealed class DateLiteralRegistry {
		/// <summary>
		/// Stays null until the first build succeeds. Instances are created with the session of
		/// that first call, and every later lookup reuses them with that session's options.
		/// </summary>
		protected internal static RecordList<DateLiteral> handlers;
		private const int NumericDataType = 11;
		private static object syncRoot = new object();
		/// <summary>
		/// Volatile and set only after all handlers are added. A thread that reads true without
		/// taking the lock therefore sees the complete list.
		/// </summary>
		private static volatile bool handlersReady;
		protected internal static void EnsureHandlers(IDataSession session) {
			if (handlersReady) {
				return;
			}
			// The list is built only when the AllowDateLiterals setting is "All", which is its
			// default. With any other setting, handlers stays null, the ready flag stays false,
			// and the setting is read again on every call.
			String allowed = ProviderSetup.OptionBuilder.GetConfigAsString(DbOptions.AllowDateLiterals, "All");
			if (StringUtil.Xh(allowed)) {
				return;
			}
			// Double-checked lock: the outer ready test avoids locking once the list is complete,
			// and the inner test stops two threads both building it.
			lock(syncRoot) {
			if (handlers == null) {
				if (StringUtil.sx("All", allowed)) {
					handlers = new RecordList<DateLiteral>();
					handlers.Add(new YesterdayLiteral(session));
					handlers.Add(new TodayLiteral(session));
					handlers.Add(new TomorrowLiteral(session));
					handlers.Add(new LastWeekLiteral(session));
					handlers.Add(new ThisWeekLiteral(session));
					handlers.Add(new NextWeekLiteral(session));
					handlers.Add(new LastMonthLiteral(session));
					handlers.Add(new ThisMonthLiteral(session));
					handlers.Add(new NextMonthLiteral(session));
					handlers.Add(new LastQuarterRange(session));
					handlers.Add(new ThisQuarterRange(session));
					handlers.Add(new NextQuarterRange(session));
					handlers.Add(new LastYearLiteral(session));
					handlers.Add(new ThisYearLiteral(session));
					handlers.Add(new NextYearLiteral(session));
					handlers.Add(new Last90DaysRange(session));
					handlers.Add(new Next90DaysRange(session));
					handlers.Add(new LastNDaysRange(session));
					handlers.Add(new NextNDaysRange(session));
					handlers.Add(new LastNWeeksRange(session));
					handlers.Add(new NextNWeeksRange(session));
					handlers.Add(new LastNMonthsRange(session));
					handlers.Add(new NextNMonthsRange(session));
					handlers.Add(new LastNQuartersRange(session));
					handlers.Add(new NextNQuartersRange(session));
					handlers.Add(new LastNYearsRange(session));
					handlers.Add(new NextNYearsRange(session));
					handlersReady = true;
				}
			}
		}
		}
		/// <summary>
		/// Scans the handlers in registration order and returns the first whose LiteralName matches
		/// the column name. It returns null when nothing matches, when the name is null, or when no
		/// list was built. A literal written without parameters gets the shared instance.
		/// </summary>
		protected internal static DateLiteral FindLiteralHandler(SqlFormulaColumn column, IDataSession session) {
			if ((column != null) && (column.GetColumnName() != null)) {
				EnsureHandlers(session);
				if (handlers != null) {
					for (int k = 0; k < handlers.CountItems(); k++) {
						DateLiteral handler = handlers.GetAt(k);
						if (StringUtil.sx(column.GetColumnName(), handler.LiteralName())) {
							SqlCollection<SqlExpression> pr = column.GetParameters();
							if (pr.Size() > 0) {
								// The first parameter is evaluated before the parameter count is
								// checked. A literal with two parameters still reaches the throw
								// below.
								SqlValue val = pr.Get(0).Evaluate();
								// A parameterised literal must have exactly one numeric parameter
								// greater than zero; anything else throws. The offset is stored on
								// a new instance of the handler, so each call keeps its own value.
								if ((pr.Size() == 1) && (val.GetDataType() == NumericDataType) && (val.GetValueAsInt(0) > 0)) {
									// The copy is built with the shared handler's options through
									// a constructor taking a session. Every DateLiteral subclass
									// needs such a constructor.
									handler = (DateLiteral)Activator.CreateInstance(handler.GetType(), handler.options);
									handler.SetOffset(val.GetValueAsInt(1));
								} else {
									throw new Exception(String.Format(ExceptionFactory.b("Invalid parameter in literal '{0}'"), column.GetColumnName()));
								}
							}
							return handler;
						}
					}
				}
			}
			return null;
		}
	}
	/// <summary>
	/// Describes one named relative period as a half-open range: RangeStart is included and
	/// RangeEnd is excluded, which is how RewriteCriteria uses the two bounds. Both bounds are
	/// recomputed from the current time on every call. The value passes through the session's
	/// parameter type map before being wrapped as a DATETIME literal.
	/// </summary>
	abstract class DateLiteral {
		protected internal IDataSession options;
		/// <summary>
		/// Set by DateLiteralRegistry from the literal's numeric parameter on a per-call copy.
		/// </summary>
		protected internal int offset;
		public abstract String LiteralName();
		public abstract SqlValueExpression RangeStart();
		public abstract SqlValueExpression RangeEnd();
		protected internal DateLiteral(IDataSession session) {
			options = session;
		}
		protected internal void SetOffset(int value) {
			offset = value;
		}
	}
	/// <summary>
	/// Range from today 00:00 to tomorrow 00:00. Each bound drops the time of day by rebuilding the
	/// date from year, month and day with zero hours, minutes and seconds.
	/// </summary>
	sealed class TodayLiteral : DateLiteral {
		public TodayLiteral(IDataSession session) : base(session) {}
		public override String LiteralName() {
			return "TODAY";
		}
		public override SqlValueExpression RangeStart() {
			FlexibleDateTime ol = new FlexibleDateTime();
			ol = new FlexibleDateTime(ol.GetYear(), ol.GetMonth(), ol.GetDay(), 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, options.GetParameterTypeMap().qX(ol));
		}
		public override SqlValueExpression RangeEnd() {
			FlexibleDateTime ol = new FlexibleDateTime();
			ol.AddDays(1);
			ol = new FlexibleDateTime(ol.GetYear(), ol.GetMonth(), ol.GetDay(), 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, options.GetParameterTypeMap().qX(ol));
		}
	}
	/// <summary>
	/// Range from yesterday 00:00 to today 00:00.
	/// </summary>
	sealed class YesterdayLiteral : DateLiteral {
		public YesterdayLiteral(IDataSession session) : base(session) {}
		public override String LiteralName() {
			return "YESTERDAY";
		}
		public override SqlValueExpression RangeStart() {
			FlexibleDateTime ol = new FlexibleDateTime();
			ol.AddDays(-1);
			ol = new FlexibleDateTime(ol.GetYear(), ol.GetMonth(), ol.GetDay(), 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, options.GetParameterTypeMap().qX(ol));
		}
		public override SqlValueExpression RangeEnd() {
			FlexibleDateTime ol = new FlexibleDateTime();
			ol = new FlexibleDateTime(ol.GetYear(), ol.GetMonth(), ol.GetDay(), 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, options.GetParameterTypeMap().qX(ol));
		}
	}
	/// <summary>
	/// Range from tomorrow 00:00 to the day after tomorrow 00:00.
	/// </summary>
	sealed class TomorrowLiteral : DateLiteral {
		public TomorrowLiteral(IDataSession session) : base(session) {}
		public override String LiteralName() {
			return "TOMORROW";
		}
		public override SqlValueExpression RangeStart() {
			FlexibleDateTime ol = new FlexibleDateTime();
			ol.AddDays(1);
			ol = new FlexibleDateTime(ol.GetYear(), ol.GetMonth(), ol.GetDay(), 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, options.GetParameterTypeMap().qX(ol));
		}
		public override SqlValueExpression RangeEnd() {
			FlexibleDateTime ol = new FlexibleDateTime();
			ol.AddDays(2);
			ol = new FlexibleDateTime(ol.GetYear(), ol.GetMonth(), ol.GetDay(), 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, options.GetParameterTypeMap().qX(ol));
		}
	}
	/// <summary>
	/// With d = GetDayOfWeek(), the range runs from today minus (d + 7) days to today minus d days,
	/// both at 00:00. For example, on the 17th with d = 3 it is the 7th to the 14th. Which weekday
	/// starts the week depends on which day GetDayOfWeek reports as 0.
	/// </summary>
	sealed class LastWeekLiteral : DateLiteral {
		public LastWeekLiteral(IDataSession session) : base(session) {}
		public override String LiteralName() {
			return "LAST_WEEK";
		}
		public override SqlValueExpression RangeStart() {
			FlexibleDateTime ol = new FlexibleDateTime();
			ol.AddDays(-1 * (ol.GetDayOfWeek()+7));
			ol = new FlexibleDateTime(ol.GetYear(), ol.GetMonth(), ol.GetDay(), 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, options.GetParameterTypeMap().qX(ol));
		}
		public override SqlValueExpression RangeEnd() {
			FlexibleDateTime ol = new FlexibleDateTime();
			ol.AddDays(-1 * ol.GetDayOfWeek());
			ol = new FlexibleDateTime(ol.GetYear(), ol.GetMonth(), ol.GetDay(), 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, options.GetParameterTypeMap().qX(ol));
		}
	}
	/// <summary>
	/// Range from today minus d days to today plus (7 − d) days. On the 17th with d = 3 that is the
	/// 14th to the 21st.
	/// </summary>
	sealed class ThisWeekLiteral : DateLiteral {
		public ThisWeekLiteral(IDataSession session) : base(session) {}
		public override String LiteralName() {
			return "THIS_WEEK";
		}
		public override SqlValueExpression RangeStart() {
			FlexibleDateTime ol = new FlexibleDateTime();
			ol.AddDays(-1 * ol.GetDayOfWeek());
			ol = new FlexibleDateTime(ol.GetYear(), ol.GetMonth(), ol.GetDay(), 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, options.GetParameterTypeMap().qX(ol));
		}
		public override SqlValueExpression RangeEnd() {
			FlexibleDateTime ol = new FlexibleDateTime();
			ol.AddDays(7 - ol.GetDayOfWeek());
			ol = new FlexibleDateTime(ol.GetYear(), ol.GetMonth(), ol.GetDay(), 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, options.GetParameterTypeMap().qX(ol));
		}
	}
	/// <summary>
	/// Range from today plus (7 − d) days to today plus (14 − d) days. On the 17th with d = 3 that
	/// is the 21st to the 28th.
	/// </summary>
	sealed class NextWeekLiteral : DateLiteral {
		public NextWeekLiteral(IDataSession session) : base(session) {}
		public override String LiteralName() {
			return "NEXT_WEEK";
		}
		public override SqlValueExpression RangeStart() {
			FlexibleDateTime ol = new FlexibleDateTime();
			ol.AddDays(7 - ol.GetDayOfWeek());
			ol = new FlexibleDateTime(ol.GetYear(), ol.GetMonth(), ol.GetDay(), 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, options.GetParameterTypeMap().qX(ol));
		}
		public override SqlValueExpression RangeEnd() {
			FlexibleDateTime ol = new FlexibleDateTime();
			ol.AddDays(7 - ol.GetDayOfWeek() + 7);
			ol = new FlexibleDateTime(ol.GetYear(), ol.GetMonth(), ol.GetDay(), 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, options.GetParameterTypeMap().qX(ol));
		}
	}
	/// <summary>
	/// Range from the first of the previous month to the first of the current month. On 15 March
	/// that is 1 February to 1 March; in January, AddMonths moves the start back into December of
	/// the prior year.
	/// </summary>
	sealed class LastMonthLiteral : DateLiteral {
		public LastMonthLiteral(IDataSession session) : base(session) {}
		public override String LiteralName() {
			return "LAST_MONTH";
		}
		public override SqlValueExpression RangeStart() {
			FlexibleDateTime ol = new FlexibleDateTime();
			ol.AddMonths(-1);
			ol = new FlexibleDateTime(ol.GetYear(), ol.GetMonth(), 1, 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, options.GetParameterTypeMap().qX(ol));
		}
		public override SqlValueExpression RangeEnd() {
			FlexibleDateTime ol = new FlexibleDateTime();
			ol = new FlexibleDateTime(ol.GetYear(), ol.GetMonth(), 1, 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, options.GetParameterTypeMap().qX(ol));
		}
	}
	/// <summary>
	/// Range from the first of the current month to the first of the next. On 20 December the end
	/// is 1 January of the next year.
	/// </summary>
	sealed class ThisMonthLiteral : DateLiteral {
		public ThisMonthLiteral(IDataSession session) : base(session) {}
		public override String LiteralName() {
			return "THIS_MONTH";
		}
		public override SqlValueExpression RangeStart() {
			FlexibleDateTime ol = new FlexibleDateTime();
			ol = new FlexibleDateTime(ol.GetYear(), ol.GetMonth(), 1, 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, options.GetParameterTypeMap().qX(ol));
		}
		public override SqlValueExpression RangeEnd() {
			FlexibleDateTime ol = new FlexibleDateTime();
			ol.AddMonths(1);
			ol = new FlexibleDateTime(ol.GetYear(), ol.GetMonth(), 1, 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, options.GetParameterTypeMap().qX(ol));
		}
	}
	/// <summary>
	/// Range from the first of the next month to the first of the month after that. On 20 November
	/// that is 1 December to 1 January.
	/// </summary>
	sealed class NextMonthLiteral : DateLiteral {
		public NextMonthLiteral(IDataSession session) : base(session) {}
		public override String LiteralName() {
			return "NEXT_MONTH";
		}
		public override SqlValueExpression RangeStart() {
			FlexibleDateTime ol = new FlexibleDateTime();
			ol.AddMonths(1);
			ol = new FlexibleDateTime(ol.GetYear(), ol.GetMonth(), 1, 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, options.GetParameterTypeMap().qX(ol));
		}
		public override SqlValueExpression RangeEnd() {
			FlexibleDateTime ol = new FlexibleDateTime();
			ol.AddMonths(2);
			ol = new FlexibleDateTime(ol.GetYear(), ol.GetMonth(), 1, 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, options.GetParameterTypeMap().qX(ol));
		}
	}
	/// <summary>
	/// Range from 1 January of the previous year to 1 January of the current year.
	/// </summary>
	sealed class LastYearLiteral : DateLiteral {
		public LastYearLiteral(IDataSession session) : base(session) {}
		public override String LiteralName() {
			return "LAST_YEAR";
		}
		public override SqlValueExpression RangeStart() {
			FlexibleDateTime ol = new FlexibleDateTime();
			ol.AddYears(-1);
			ol = new FlexibleDateTime(ol.GetYear(), 1, 1, 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, options.GetParameterTypeMap().qX(ol));
		}
		public override SqlValueExpression RangeEnd() {
			FlexibleDateTime ol = new FlexibleDateTime();
			ol = new FlexibleDateTime(ol.GetYear(), 1, 1, 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, options.GetParameterTypeMap().qX(ol));
		}
	}
	/// <summary>
	/// Range from 1 January of the current year to 1 January of the next.
	/// </summary>
	sealed class ThisYearLiteral : DateLiteral {
		public ThisYearLiteral(IDataSession session) : base(session) {}
		public override String LiteralName() {
			return "THIS_YEAR";
		}
		public override SqlValueExpression RangeStart() {
			FlexibleDateTime ol = new FlexibleDateTime();
			ol = new FlexibleDateTime(ol.GetYear(), 1, 1, 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, options.GetParameterTypeMap().qX(ol));
		}
		public override SqlValueExpression RangeEnd() {
			FlexibleDateTime ol = new FlexibleDateTime();
			ol.AddYears(1);
			ol = new FlexibleDateTime(ol.GetYear(), 1, 1, 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, options.GetParameterTypeMap().qX(ol));
		}
	}
	/// <summary>
	/// Range from 1 January of the next year to 1 January of the year after.
	/// </summary>
	sealed class NextYearLiteral : DateLiteral {
		public NextYearLiteral(IDataSession session) : base(session) {}
		public override String LiteralName() {
			return "NEXT_YEAR";
		}
		public override SqlValueExpression RangeStart() {
			FlexibleDateTime ol = new FlexibleDateTime();
			ol.AddYears(1);
			ol = new FlexibleDateTime(ol.GetYear(), 1, 1, 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, options.GetParameterTypeMap().qX(ol));
		}
		public override SqlValueExpression RangeEnd() {
			FlexibleDateTime ol = new FlexibleDateTime();
			ol.AddYears(2);
			ol = new FlexibleDateTime(ol.GetYear(), 1, 1, 0, 0, 0);
			return new SqlValueExpression(SqlValueType.DATETIME, options.GetParameterTypeMap().qX(ol));
		}
	}
}
