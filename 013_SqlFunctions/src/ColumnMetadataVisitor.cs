namespace SqlFunctions {
    using EvdeFen.Sql;

    /// <summary>
    /// Class ColumnMetadataVisitor.
    /// Implements the <see cref="EvdeFen.Sql.ISqlQueryVisitor" />.
    /// </summary>
    /// <seealso cref="EvdeFen.Sql.ISqlQueryVisitor" />
    internal sealed class ColumnMetadataVisitor : ISqlQueryVisitor {
        private ConnectionBase connection;
        private ColumnDefinition2[] updateColumnInfoArr;
        private int index;

        /// <summary>
        /// Initializes a new instance of the <see cref="ColumnMetadataVisitor" /> class.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="updateColumnInfoArr">The column definitions.</param>
        public ColumnMetadataVisitor(ConnectionBase connection, ColumnDefinition2[] updateColumnInfoArr) {
            this.connection = connection;
            this.updateColumnInfoArr = updateColumnInfoArr;
            this.index = 0;
        }

        /// <summary>
        /// Visits the specified statement.
        /// </summary>
        /// <param name="statement">The statement.</param>
        public void Visit(SqlStatement statement) {
        }

        /// <summary>
        /// Visits the specified column.
        /// </summary>
        /// <param name="column">The column.</param>
        public void Visit(SqlColumn column) {
            // The size text supplies precision, scale and length. The two "0" arguments are the
            // fallback values.
            int[] precisionScaleLength = SchemaDefinitions.GetColumnSizes(this.updateColumnInfoArr[this.index].Size, "0", "0");
            // The index walks the column definitions in the order columns are visited, so the
            // visit order must match the array. A column past the end throws
            // IndexOutOfRangeException.
            var metaData = new SqlColumnMeta(new MetaInfo(-1, "", "", "", "", this.updateColumnInfoArr[this.index].Name, this.updateColumnInfoArr[this.index].Name, this.updateColumnInfoArr[this.index].Size, 0, precisionScaleLength[0], precisionScaleLength[1], precisionScaleLength[2], false, false, false, true, true, false, false, null, null, null));
            column.SetMetadata(metaData);
            metaData.EvaluateConstant = false;
            metaData.EvaluateFormula = false;
            metaData.OriginalName = this.updateColumnInfoArr[this.index].Name;

            if (column is SqlConstantColumn) {
                metaData.SqlConstant = column.Evaluate();
                // A constant is evaluated on its own only when no definition formula overrides it.
                metaData.EvaluateConstant = this.updateColumnInfoArr[this.index].Formula == null;
            }

            if (column is SqlFormulaColumn) {
                metaData.Formula = FormulaEvaluator.Create((IConnectionExt)this.connection, null, (SqlFormulaColumn)column, null, null, "Disable");
                metaData.EvaluateFormula = true;
            }

            // A formula from the column definition takes precedence over one built from a formula
            // column, because it is assigned last.
            if (this.updateColumnInfoArr[this.index].Formula != null) {
                metaData.Formula = this.updateColumnInfoArr[this.index].Formula;
                metaData.EvaluateFormula = true;
            }

            // The index advances once per visited column, whatever its kind.
            this.index++;
        }

        /// <summary>
        /// Visits the specified condition.
        /// </summary>
        /// <param name="condition">The condition.</param>
        public void Visit(SqlConditionNode condition) {
        }

        /// <summary>
        /// Visits the specified table.
        /// </summary>
        /// <param name="table">The table.</param>
        public void Visit(SqlTable table) {
        }
    }
}
