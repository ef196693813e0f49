using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using WebReports.Api.Common;
using WebReports.Api.Data;
using WebReports.Api.Reports;

namespace WebReports.Api.Execute
{
    /// <summary>
    /// The select statement of a report: the fields its cells, filters and sorts use, from its data objects
    /// joined by the setup's joins, filtered (values as parameters) and sorted; and the run of it.
    /// </summary>
    public partial class ReportQuery
    {
        public DataSource DataSource { get; private set; }
        public string Sql { get; private set; }
        /// <summary>Selected fields (Entity.Column), in column order of the result rows.</summary>
        public List<string> Fields { get; } = new List<string>();
        public List<KeyValuePair<string, object>> Values { get; } = new List<KeyValuePair<string, object>>();

        private string open = "\"", close = "\"";
        private string paramPrefix = "@";
        private EntityCollection entities;

        /// <summary>Fields a report reads, Entity.Column, in order of first use (a formula's data cell, as a formula filter's dropdown reads it: the formula).</summary>
        public static List<string> GetReportFields(Report report)
        {
            var fields = new List<string>();
            Action<string> add = f =>
            {
                f = (f ?? "").Trim();
                if (!f.StartsWith("=")) f = f.TrimStart('[', '{').TrimEnd(']', '}');
                if (f != "" && !fields.Contains(f)) fields.Add(f);
            };
            foreach (var cell in report.Rows.SelectMany(r => r.Cells))
            {
                if (cell.Type == CellType.Data) add(cell.Text);
                else if (cell.Type == CellType.Formula) new CellFormula(cell.Text).Fields.ForEach(add);
                foreach (var conditional in cell.ConditionalFormats) new CellFormula(conditional[0]).Fields.ForEach(add);
                if (cell.LinkedReportData.HasData) cell.LinkedReportData.FieldPairs.ForEach(p => add(p[0]));
            }
            // a filter's or sort's formula (=...) reads its fields
            Action<string> addText = t => { if (t != null && t.StartsWith("=")) new CellFormula(t).Fields.ForEach(add); else add(t); };
            (report.ExecFilters ?? report.Filters).ForEach(f => addText(f.FilterText));
            report.RunSorts.ForEach(s => addText(s.SortText));
            report.GroupFilters.ForEach(g => add(g.Name));
            return fields;
        }

        /// <param name="parameters">The run's parameter values; null: the setup's.</param>
        /// <param name="isRun">a run's statement: its filter SQL and statement go through the SQL server events</param>
        public static ReportQuery Build(PageInfo pageInfo, Report report, ParameterCollection parameters, bool isRun = false)
        {
            var setup = pageInfo.SetupData;
            var q = new ReportQuery { entities = setup.Entities };
            parameters = parameters ?? setup.Parameters;
            q.runParameters = parameters;
            q.Fields.AddRange(GetReportFields(report));
            if (q.Fields.Count == 0) throw new Exception("The report uses no data fields.");
            var entities = new List<Entity>();
            foreach (var f in q.Fields.SelectMany(f => f.StartsWith("=") ? new CellFormula(f).Fields : new List<string> { f }))
            {
                var entity = setup.Entities.GetEntity(Split(f)[0], true);
                if (!entities.Contains(entity)) entities.Add(entity);
            }
            q.DataSource = setup.DataSources.GetItem(entities[0].DataSourceId);
            if (q.DataSource == null) throw new Exception("Unknown data source " + entities[0].DataSourceId + " of data object " + entities[0].Name);
            if (entities.Any(e => e.DataSourceId != q.DataSource.Id)) throw new Exception("The report's data objects lie in more than one data source.");
            q.ApplyRole(setup.Roles, entities);
            q.setup = setup;
            if (entities.Any(e => IsReadWhole(q.DataSource, e))) q.loaded = entities;
            else q.SetDialect();

            var sql = new StringBuilder("SELECT ");
            sql.Append(string.Join(", ", q.Fields.Select(q.Column)));
            sql.Append(" FROM ").Append(q.Source(entities[0]));
            var joined = new List<Entity> { entities[0] };
            while (joined.Count < entities.Count)
            {
                var found = false;
                foreach (var join in report.Joins.Concat(setup.Joins))
                {
                    var from = entities.Find(e => Eq(e.Name, join.EntityFromName));
                    var to = entities.Find(e => Eq(e.Name, join.EntityToName));
                    if (from == null || to == null || joined.Contains(from) == joined.Contains(to)) continue;
                    var type = join.Type;
                    if (!joined.Contains(from))
                    {
                        var t = from; from = to; to = t;
                        type = type == JoinType.LeftOuter ? JoinType.RightOuter : type == JoinType.RightOuter ? JoinType.LeftOuter : type;
                    }
                    sql.Append(type == JoinType.LeftOuter ? " LEFT OUTER JOIN " : type == JoinType.RightOuter ? " RIGHT OUTER JOIN " : type == JoinType.FullOuter ? " FULL OUTER JOIN " : " INNER JOIN ");
                    sql.Append(q.Source(to)).Append(" ON ");
                    sql.Append(string.Join(" AND ", join.JoinColumns.Select(c => q.Column(c.FromColumn.EntityName + "." + c.FromColumn.KeyName) + " = " + q.Column(c.ToColumn.EntityName + "." + c.ToColumn.KeyName))));
                    joined.Add(to);
                    found = true;
                }
                if (!found) throw new Exception("No join links " + string.Join(", ", entities.Except(joined).Select(e => e.Name)) + " to " + entities[0].Name + ".");
            }

            var where = new StringBuilder();
            // the same and/or and brackets, x for each filter (and where nothing stands between): the rows' test (ReportQuery.Formulas.cs)
            var shape = new StringBuilder();
            Filter previous = null;
            // Filters grouped only by GroupWithNext (no closing counts) close their parenthesis after the next filter.
            var withNext = (report.ExecFilters ?? report.Filters).All(f => f.GroupEndCnt == 0);
            foreach (var filter in report.ExecFilters ?? report.Filters)
            {
                bool or = previous != null && !(filter.AndFlag && previous.AndOrWithNext == wrFilterAndOrWithNext.And);
                int close = filter.GroupEndCnt + (withNext && previous != null ? previous.GroupStartCnt : 0);
                if (where.Length > 0) where.Append(or ? " OR " : " AND ");
                where.Append('(', filter.GroupStartCnt).Append(q.Condition(filter, parameters)).Append(')', close);
                shape.Append(or ? "|" : "").Append('(', filter.GroupStartCnt).Append('x').Append(')', close);
                previous = filter;
            }
            if (withNext && previous != null) where.Append(')', previous.GroupStartCnt);
            if (withNext && previous != null) shape.Append(')', previous.GroupStartCnt);
            // a formula filter the statement can't hold (1 = 1 there: it keeps every row the filters may) or-ed with others:
            // each row is tested by the whole expression
            if (q.rowFilters.Count > 0 && shape.ToString().Contains("|"))
                q.FilterRowsBy(shape.ToString(), (report.ExecFilters ?? report.Filters).Select(f => q.RowFilter(f, parameters)).ToList());
            string filterSql = isRun ? q.FireSqlEvent(pageInfo, report, Programmability.ServerEventType.OnFilterSqlStatmentConstructed, where.ToString()) : where.ToString();
            if (filterSql.Length > 0) sql.Append(" WHERE ").Append(filterSql);
            if (report.RunSorts.Any(s => s.IsFormula && !new Filter(pageInfo, s.SortText).CanTranslateFormulaToSql()))
                q.rowSorts = report.RunSorts;
            else if (report.RunSorts.Count > 0)
                sql.Append(" ORDER BY ").Append(string.Join(", ", report.RunSorts.Select(s => q.Column(s.SortText) + (s.AscendingFlag ? " ASC" : " DESC"))));
            q.Sql = isRun ? q.FireSqlEvent(pageInfo, report, Programmability.ServerEventType.OnExecuteSqlStatementConstructed, sql.ToString()) : sql.ToString();
            return q;
        }

        /// <summary>The source's quotes and parameter marks.</summary>
        private void SetDialect()
        {
            switch ((DataSource.DbType ?? "").ToLowerInvariant())
            {
                case "mysql": open = close = "`"; break;
                case "mssql": open = "["; close = "]"; break;
                case "odbc": case "db2": case "informix": paramPrefix = "?"; break;
                case "oracle": paramPrefix = ":"; break;
            }
        }

        private static bool Eq(string a, string b) { return string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }

        private static string[] Split(string field)
        {
            var i = field.IndexOf('.');
            if (i <= 0) throw new Exception("Field '" + field + "' is not written as DataObject.Column.");
            return new[] { field.Substring(0, i), field.Substring(i + 1) };
        }

        private string Quote(string name) { return string.Join(".", name.Split('.').Select(p => open + p + close)); }

        private string Column(string field)
        {
            // a formula the source computes (Filter.CanTranslateFormulaToSql): its fields as the source's columns
            if (field.StartsWith("="))
                return "(" + Regex.Replace(field.Substring(1), @"[\[{]([^\[\]{}]+)[\]}]", m => Column(m.Groups[1].Value)) + ")";
            var p = Split(field.Trim().TrimStart('[', '{').TrimEnd(']', '}'));
            // a column named by its alias (as the designers' field lists name it) is read as its column
            var entity = entities.GetEntity(p[0], false, true);
            var alias = entity == null ? null : entity.ColumnMetadatas.Find(m => Eq(m.MnemonicName, p[1]));
            return open + entities.GetMnemonicFromId(p[0]) + close + "." + open + (alias == null ? p[1] : alias.ColumnName) + close;
        }

        private string Source(Entity e)
        {
            string own = OwnSource(e);
            return RoleRows(e, own ?? (string.IsNullOrWhiteSpace(e.SqlStmt) ? Quote(e.DbName) : "(" + BindSqlParameters(e.SqlStmt) + ")")) + " " + open + e.Name + close;
        }

        private string AddValue(Filter filter, string text, ParameterCollection parameters)
        {
            if (text != null && text.Length > 2 && text.StartsWith("@") && text.EndsWith("@"))
            {
                var p = parameters == null ? null : parameters.Find(x => Eq(x.Name, text.Trim('@')));
                if (p == null) throw new Exception("No value for parameter " + text);
                text = p.Value;
            }
            // a filter function's value (=StartOfYear()) is the function's result
            text = setup == null ? text : setup.GetFilterFunctionValue(text);
            object value = text;
            var inv = CultureInfo.InvariantCulture;
            switch ((wrDataType)filter.DataType)
            {
                case wrDataType.Integer: case wrDataType.Int64: value = long.Parse(text, inv); break;
                case wrDataType.Numeric: case wrDataType.Float: case wrDataType.Decimal: case wrDataType.Double: case wrDataType.Currency: value = decimal.Parse(text, inv); break;
                case wrDataType.Date: case wrDataType.DateTime: value = DateTime.Parse(text, inv); break;
                case wrDataType.Boolean: value = text == "1" || Eq(text, "true"); break;
                case wrDataType.Guid: value = new Guid(text); break;
            }
            var name = "p" + Values.Count;
            Values.Add(new KeyValuePair<string, object>(name, value));
            return paramPrefix == "?" ? "?" : paramPrefix + name;
        }

        private string Condition(Filter f, ParameterCollection parameters)
        {
            if (f.IsFormula && !f.CanTranslateFormulaToSql())
            {
                rowFilters.Add(RowFilter(f, parameters));
                return "1 = 1";
            }
            var col = Column(f.FilterText);
            var vals = f.Values.Where(v => v != null && v != "").ToList();
            Func<string, string> like = pattern => AddValueRaw(pattern.Replace("{0}", EscapeLike(Resolve(vals[0], parameters))));
            switch (f.Operator)
            {
                case wrFilterOperator.NotEqualTo: return col + " <> " + AddValue(f, vals[0], parameters);
                case wrFilterOperator.GreaterThan: return col + " > " + AddValue(f, vals[0], parameters);
                case wrFilterOperator.GreaterThanOrEqualTo: return col + " >= " + AddValue(f, vals[0], parameters);
                case wrFilterOperator.LessThan: return col + " < " + AddValue(f, vals[0], parameters);
                case wrFilterOperator.LessThanOrEqualTo: return col + " <= " + AddValue(f, vals[0], parameters);
                case wrFilterOperator.Between: return col + " BETWEEN " + AddValue(f, vals[0], parameters) + " AND " + AddValue(f, vals[1], parameters);
                case wrFilterOperator.NotBetween: return col + " NOT BETWEEN " + AddValue(f, vals[0], parameters) + " AND " + AddValue(f, vals[1], parameters);
                case wrFilterOperator.OneOf: return col + " IN (" + string.Join(", ", vals.Select(v => AddValue(f, v, parameters))) + ")";
                case wrFilterOperator.NotOneOf: return col + " NOT IN (" + string.Join(", ", vals.Select(v => AddValue(f, v, parameters))) + ")";
                case wrFilterOperator.StartsWith: return col + " LIKE " + like("{0}%");
                case wrFilterOperator.NotStartsWith: return col + " NOT LIKE " + like("{0}%");
                case wrFilterOperator.EndsWith: return col + " LIKE " + like("%{0}");
                case wrFilterOperator.NotEndsWith: return col + " NOT LIKE " + like("%{0}");
                case wrFilterOperator.Contains: return col + " LIKE " + like("%{0}%");
                case wrFilterOperator.NotContains: return col + " NOT LIKE " + like("%{0}%");
                default: return col + " = " + AddValue(f, vals[0], parameters);
            }
        }

        private static string Resolve(string text, ParameterCollection parameters)
        {
            var p = text.Length > 2 && text.StartsWith("@") && text.EndsWith("@") && parameters != null ? parameters.Find(x => Eq(x.Name, text.Trim('@'))) : null;
            return p == null ? text : p.Value;
        }

        private static string EscapeLike(string s) { return s.Replace("\\", "\\\\").Replace("%", "\\%").Replace("_", "\\_"); }

        private string AddValueRaw(string value)
        {
            var name = "p" + Values.Count;
            Values.Add(new KeyValuePair<string, object>(name, value));
            return paramPrefix == "?" ? "?" : paramPrefix + name;
        }

        /// <summary>The statement with its values written in, for showing to the report designer.</summary>
        public string SqlWithValues()
        {
            var sql = Sql;
            foreach (var v in Values.AsEnumerable().Reverse())
                sql = sql.Replace(paramPrefix + v.Key, v.Value is string || v.Value is DateTime ? "'" + Convert.ToString(v.Value, CultureInfo.InvariantCulture).Replace("'", "''") + "'" : Convert.ToString(v.Value, CultureInfo.InvariantCulture));
            return sql;
        }

        /// <summary>Opens a connection to the data source by its type.</summary>
        public static DbConnection Open(DataSource dataSource)
        {
            DbConnection conn;
            switch ((dataSource.DbType ?? "").ToLowerInvariant())
            {
                case "postgres": conn = new Npgsql.NpgsqlConnection(dataSource.DataConnStr); break;
                case "mysql": conn = new MySqlConnector.MySqlConnection(dataSource.DataConnStr); break;
                case "mssql": conn = new System.Data.SqlClient.SqlConnection(dataSource.DataConnStr); break;
                case "odbc": case "db2": case "informix": conn = new System.Data.Odbc.OdbcConnection(dataSource.DataConnStr); break;
                case "oracle": conn = new Oracle.DataAccess.Client.OracleConnection(dataSource.DataConnStr); break;
                case "sqlite":
                    var type = Type.GetType("Mono.Data.Sqlite.SqliteConnection, Mono.Data.Sqlite", true);
                    conn = (DbConnection)Activator.CreateInstance(type, dataSource.DataConnStr);
                    break;
                default: throw new NotSupportedException("No database provider for data source type '" + dataSource.DbType + "' here.");
            }
            conn.Open();
            return conn;
        }

        /// <summary>
        /// Runs the statement; onCommand receives the running command so that a cancel can stop it. With a
        /// limit, rows from skip on are read up to one past the limit (so the caller sees that more exist).
        /// </summary>
        public List<object[]> Run(Action<DbCommand> onCommand, int skip = 0, int limit = 0, Action<DbDataReader> onReader = null)
        {
            var rows = new List<object[]>();
            using (var conn = loaded != null ? OpenLoaded() : Open(DataSource))
            using (var cmd = conn.CreateCommand())
            {
                cmd.CommandText = Sql;
                foreach (var v in Values)
                {
                    var p = cmd.CreateParameter();
                    p.ParameterName = paramPrefix == "?" ? v.Key : paramPrefix + v.Key;
                    p.Value = v.Value ?? DBNull.Value;
                    // A text value (a filter of no given data type) goes untyped, so PostgreSQL reads it as the column's type.
                    if (p is Npgsql.NpgsqlParameter && v.Value is string) ((Npgsql.NpgsqlParameter)p).NpgsqlDbType = NpgsqlTypes.NpgsqlDbType.Unknown;
                    cmd.Parameters.Add(p);
                }
                if (onCommand != null) onCommand(cmd);
                using (var reader = cmd.ExecuteReader())
                {
                    if (onReader != null) onReader(reader);
                    for (int n = 0; reader.Read() && (rowSorts != null || limit == 0 || rows.Count <= limit); )
                    {
                        var row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        for (int i = 0; loaded != null && i < row.Length; i++)
                        {
                            // an in-memory decimal column (Fill: NUMERIC(38,scale)) takes its scale back
                            var typeName = row[i] is decimal ? reader.GetDataTypeName(i) : "";
                            if (typeName.StartsWith("NUMERIC(38,"))
                                row[i] = (decimal)row[i] + new decimal(0, 0, 0, false, byte.Parse(typeName.Substring(11).TrimEnd(')')));
                        }
                        if (!rowFilters.All(keep => keep(row)) || rowSorts == null && n++ < skip) continue;
                        rows.Add(row);
                    }
                }
            }
            return rowSorts == null ? rows : Sorted(rows).Skip(skip).Take(limit == 0 ? rows.Count : limit + 1).ToList();
        }
    }
}
