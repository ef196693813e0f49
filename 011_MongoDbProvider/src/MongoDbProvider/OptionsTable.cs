/*
 * Lists configuration options as a two-column Name/Value virtual table named sys_options.
 * LoadOptionRows walks every DbOptions enum value and emits one row for each option whose
 * configured value is non-null and of a supported type. GetRows then narrows those rows only when
 * the query's criteria is a single comparison whose left side is a column. FilterRows understands
 * LIKE and =; any other operator matches no rows.
 */
using System;


using EvdeFen.Sql;



namespace MongoDbProvider
{
    internal sealed class OptionsTable : SysTableBase
    {
        /// <summary>
        /// These ordinals index the columns array and must stay below columnOffset (2).
        /// </summary>
        public static readonly int NameColumn = 0;
        public static readonly int ValueColumn = 1;

        public OptionsTable() : base("sys_options")
        {
            this.columnOffset = 2;
            this.configColumns = new ColumnFactory[0];
            this.columns = new ColumnInfo[this.columnOffset + this.configColumns.Length];
            this.columns[NameColumn] = CreateVarcharColumn(NameColumn, "Name", 255);
            this.columns[ValueColumn] = CreateVarcharColumn(ValueColumn, "Value", 2000);

            InitializeColumns();
        }
        public override ItemList<ResultRow> GetRows(IDataAccess dataAccess, SqlQueryStatement query,
                                  QueryParameterCollection parameters)
        {
            // All option rows are built first; the filter is applied to that full list afterwards.
            ItemList<ResultRow> rows = LoadOptionRows();
            SqlCriteria sqlCriteria;

            SqlConditionNode criteria = query.GetCriteria();
            // Any other criteria shape, including no criteria at all, returns every option row
            // unfiltered.
            if (criteria is SqlCriteria)
            {
                sqlCriteria = (SqlCriteria)criteria;
                // Filtering needs a column on the left, an operator text and a right operand;
                // otherwise all rows are returned.
                if (sqlCriteria.GetLeft() is SqlGeneralColumn && sqlCriteria.GetOperatorAsString() != null && sqlCriteria.GetRight() != null)
                {
                    try
                    {

                        // The right operand is evaluated and compared as a string against each
                        // row's value for the named column.
                        return FilterRows(
                            sqlCriteria.GetResolvedLeftName(),
                                sqlCriteria.GetOperatorAsString(), sqlCriteria.GetRight().Evaluate().GetValueAsString(null), rows);
                    }
                    catch (Exception ex)
                    {
                        // Any failure during filtering is rethrown as a ResolverException that
                        // wraps the original exception.
                        throw new ResolverException("", ExceptionFormatter.k(ex), ex);
                    }
                }
            }
            return rows;
        }

        /// <summary>
        /// Rows whose value for the column is null are always dropped. An operator other than LIKE
        /// or = leaves isMatch false, so the result is empty.
        /// </summary>
        private static ItemList<ResultRow> FilterRows(String left, String op, String value, ItemList<ResultRow> rows)
        {
            ItemList<ResultRow> filteredRows = new ItemList<ResultRow>();
            using (ItemEnumerator<ResultRow> iter = rows.c())
            {
                while (iter.MoveNext())
                {
                    ResultRow row = iter.Current;
                    String propVal = (String)row.lC(left);
                    if (propVal != null)
                    {
                        bool isMatch = false;
                        // The LIKE check goes through NameEquality.c, while = is an exact string
                        // comparison of the operator text.
                        if (NameEquality.c(op, "LIKE"))
                        {
                            isMatch = LikePattern.n(propVal, StringUtil.cI(value));
                        }
                        else if (op.Equals("="))
                        {
                            isMatch = NameEquality.c(propVal, value);
                        }
                        if (isMatch)
                        {
                            filteredRows.Add(row);
                        }
                    }
                }
            }
            return filteredRows;
        }


        private ResultRow CreateRow(String name, String value)
        {
            RowValues row = new RowValues(this.columns.Length);
            row.u(this.columns.Length);

            row.D(NameColumn, name);
            row.D(ValueColumn, value);

            ResultRow data = new ResultRow2(new ResultEnvelope("", new RowContext(false, columnIndex, row, null)), true);
            return data;
        }
        private ItemList<ResultRow> LoadOptionRows()
        {
            ItemList<ResultRow> flatrows = new ItemList<ResultRow>();

            // Options are emitted in the order Enum.GetValues returns them, which is by underlying
            // value.
            Array dbOptions = Enum.GetValues(typeof(DbOptions));
            if (dbOptions != null)
            {
                for (int loopIndex1 = 0; loopIndex1 < dbOptions.Length; loopIndex1++)
                {
                    DbOptions dbOption = (DbOptions)dbOptions.GetValue(loopIndex1);
                    Object configValue = ConfigAccess.ConfigReader.GetConfigAsObject(dbOption);
                    if (configValue != null)
                    {
                        // Scalar values are rendered with ToString, so a bool option shows as
                        // "True" or "False".
                        if (configValue is String || configValue is bool || configValue is int)
                        {
                            flatrows.Add(CreateRow(Enum.GetName(typeof(DbOptions), dbOption), configValue.ToString()));
                        }
                        else if (configValue is String[])
                        {
                            TextBuffer optValue = new TextBuffer();
                            String[] tables = (String[])configValue;
                            for (int loopIndex2 = 0; loopIndex2 < tables.Length; loopIndex2++)
                            {
                                if (loopIndex2 != 0)
                                {
                                    optValue.lz(",");
                                }
                                optValue.lz(tables[loopIndex2]);
                            }
                            flatrows.Add(CreateRow(Enum.GetName(typeof(DbOptions), dbOption), optValue.ToString()));
                        }
                    }
                }
            }
            return flatrows;
        }
    }
}
