/*
 * Reads one SqlColumn's value from a result set row and reports that column's type from the
 * context metadata. The column's position in the row is found on first use by matching aliases
 * against the result set's ColumnInfo array. That position is then cached in columnIndex, as are
 * the result type and the lowercased name. Missing metadata or an unmatched column throws an error
 * naming the alias, or the column name when there is no alias.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
    internal class ColumnFormula : FormulaBase {
        private readonly SqlColumn column;
        private int columnIndex;
        private ResultDataType resultDataType;
        private string normalizedName;

        public ColumnFormula(SqlColumn c) {
            this.column = c;
            // -1 marks an index not yet found. It is replaced by the first match and never reset,
            // so later rows are read at that position whatever their metadata.
            this.columnIndex = -1;
        }

        public override object Evaluate(FormulaEvaluationContext h, IResultSet s) {
            object value = s.GetValue(this.FindColumnIndex(s.GetMetadata()));

            return value;
        }

        public override ResultDataType GetResultDataType(FormulaEvaluationContext h) {
            if (this.resultDataType == null) {
                ColumnInfo md = h.GetMetadata(this.column);

                if (md == null) {
                    string tmp0113 = "";

                    string tmp0115 = "The column '{0}' was not found.";

                    object[] args = new object[1];

                    args[0] = this.column.HasAlias() ? this.column.GetAlias() : this.column.GetColumnName();

                    throw ErrorFactory.o(tmp0113, tmp0115, args);
                }

                this.resultDataType = new ResultDataType(md.GetDataType(), md.GetColumnSize(), md.GetPrecision(), md.GetScale());
            }

            ResultDataType tmp0118 = this.resultDataType;

            return tmp0118;
        }

        public string GetNormalizedName() {
            if (this.normalizedName == null) {
                // ToLower uses the current culture. CachedFunctionFormula uses this name as its
                // row-state key.
                this.normalizedName = this.column.GetColumnName().ToLower();
            }

            string tmp0120 = this.normalizedName;

            return tmp0120;
        }

        private int FindColumnIndex(ColumnInfo[] columnInfo) {
            if (this.columnIndex == -1) {
                if (columnInfo != null) {
                    SqlTable table = this.column.GetTable();
                    string alias = this.column.GetAlias();

                    for (int i = 0; i < columnInfo.Length; i++) {
                        ColumnInfo ci = columnInfo[i];
                        // An entry is skipped on table alias only when both the column's table and
                        // the entry carry an alias and StringUtil.sx rejects the pair. Otherwise
                        // only the column alias is tested, and the first passing entry wins.
                        if (table != null) {
                            string tableAlias = table.GetAlias();
                            if (tableAlias != null && ci.GetTableAlias() != null) {
                                if (!StringUtil.sx(tableAlias, ci.GetTableAlias())) {
                                    continue;
                                }
                            }
                        }
                        if (StringUtil.sx(alias, ci.GetColumnAlias())) {
                            this.columnIndex = i;
                            break;
                        }
                    }
                }
            }

            if (this.columnIndex == -1) {
                string tmp0131 = "Formula";

                string tmp0133 = "Unable to find the '{0}' column in the ResultSet.";

                object[] args = new object[1];

                args[0] = this.column.HasAlias() ? this.column.GetAlias() : this.column.GetColumnName();

                throw ErrorFactory.o(tmp0131, tmp0133, args);
            }

            int tmp0134 = this.columnIndex;

            return tmp0134;
        }
    }
}
