/*
 * Rewrites numeric literals in a parsed statement so their text matches the connection's culture.
 * As an SqlModifier visitor, it handles value-bearing select columns and comparisons between a
 * column and a literal. Both paths meet in Update, which acts only on NUMBER literals held as
 * strings when the connection culture differs from the invariant culture. Update looks up the
 * column's data type in the statement's table metadata and reformats the text through Format. The
 * visited statement and clause come from the base class fields _statement and _clause.
 */
using System;
using System.Globalization;

using EvdeFen.Sql;

namespace SqlFunctions {
  /// <summary>
  /// Modify FORMAT value
  /// </summary>
  internal class ValueTypeNormalizer : SqlModifier {

    /// <summary>
    /// Database
    /// </summary>
    private ConnectionBase connection;

    public ValueTypeNormalizer(ConnectionBase database) {
      connection = database;
    }

    /// <summary>
    /// Visit the column
    /// </summary>
    override protected SqlColumn Visit(SqlColumn column) {
      // Only general columns in the select list that carry a value expression are rewritten.
      // Update returns a replacement column for them.
      if (_clause == CLAUSE_TYPE.COLUMNS && column is SqlGeneralColumn){
        SqlGeneralColumn c = (SqlGeneralColumn)column;
        if (c.GetValueExpr() != null){
          return (SqlColumn)Update(c, null);
        }
      }

      return base.Visit(column);
    }

    /// <summary>
    /// Visit the condition node
    /// </summary>
    override protected SqlConditionNode Visit(SqlConditionNode node) {
      // A literal on the left is first rebuilt with a type taken from its runtime value: null,
      // numeric, boolean, or otherwise string.
      if (node is SqlCriteria){
        SqlCriteria c = (SqlCriteria)node;
        SqlExpression left = c.GetLeft();
        SqlExpression right = c.GetRight();
        if (TokenSkipper.IsValueExpression(left)){
          SqlValueExpression lv = (SqlValueExpression)left;
          if (lv != null){
            SqlValue value = lv.Evaluate();
            Object o = value.GetOriginalValue();
            if (o == null){
              left = new SqlValueExpression(SqlValue.GetNullValueInstance());
            } else if (DataHelper.IsNumericValue(o)){
              left = new SqlValueExpression(SqlValueType.NUMBER, value.GetValueAsString(null));
            } else if (o is Boolean){
              left = new SqlValueExpression(SqlValueType.BOOLEAN, value.GetValueAsString(null));
            } else {
              left = new SqlValueExpression(SqlValueType.STRING, value.GetValueAsString(null));
            }
          }
        }

        // A column compared with a literal is handled whichever side each is on. Only the literal
        // is replaced.
        if (left is SqlGeneralColumn && right is SqlValueExpression){
          right = Update(((SqlGeneralColumn)left), ((SqlValueExpression)right));
        } else if (left is SqlValueExpression && right is SqlGeneralColumn){
          left = Update(((SqlGeneralColumn)right), ((SqlValueExpression)left));
        }

        // Sides are compared by reference. The node is rebuilt only when a side was replaced, and
        // a rebuilt left literal always counts as replaced.
        if (left != c.GetLeft() || right != c.GetRight()) {
          return new SqlCriteria(left, c.GetOperator(), c.GetCustomOp(), right);
        }
      }
      return node;
    }

    /// <summary>
    /// Modify for format value
    /// </summary>
    private SqlExpression Update(SqlGeneralColumn column, SqlValueExpression value) {
      // ret is true when a criteria literal was passed in, so a value expression is returned. When
      // no literal is passed, the column's own value expression is used and a column is returned.
      bool ret = true;
      if (value == null) {
        if (column.GetValueExpr() is SqlValueExpression){
          value = (SqlValueExpression)column.GetValueExpr();
        }
        ret = false;
      }

      // Parameters are left alone, since their text isn't a literal to reformat.
      if (value != null && !value.IsParameter()){
        SqlValue val = value == null ? null : value.Evaluate();
        if (val != null && (val.GetValueType() != SqlValueType.NULL)){
          Object oValue = val.GetOriginalValue();
          CultureInfo sCTIF = connection.GetMetadataOptions().GetCulture();
          CultureInfo iCTIF = CultureInfo.InvariantCulture;
          if (oValue is String && IsNumber(val.GetValueType()) && !Equals(sCTIF, iCTIF)) {
            SqlTable fTable = _statement.GetResolvedTable(column.GetTable() == null ? null : column.GetTable().GetAlias());
            // Table metadata is looked up by the resolved table's lowercased name.
            ColumnInfoCollection pTable = connection.GetStatementTables(_statement).GetTableColumns(fTable.GetName().ToLower());
            string fValue = Format(pTable, column.GetColumnName(), (String)oValue, iCTIF, sCTIF);
            // Example: with a double column and a connection culture using a comma decimal
            // separator, "1.5" is parsed with the invariant culture and rewritten as "1,5". An
            // unchanged text returns the original.
            if (!((String)oValue).Equals(fValue)) {
              value = new SqlValueExpression(null, new SqlValue(val.GetValueType(), fValue, sCTIF));
              if (ret) return value;
              return column.HasAlias() ? new SqlGeneralColumn(column.GetTable(), column.GetColumnName(), column.GetAlias(), value) : new SqlGeneralColumn(column.GetTable(), column.GetColumnName(), value);
            }
          }
        }
      }

      if (ret){
        return value;
      } else {
        return column;
      }
    }

    private bool Equals(CultureInfo source, CultureInfo target) {
        // Two null cultures count as equal.
        if (source == null) return target == null;
        return source.Equals(target);
    }

    private string Format(ColumnInfoCollection table, string field, String value, CultureInfo source, CultureInfo target) {
      String result = value;
      // Empty text or missing table metadata returns the value unchanged. A column absent from the
      // metadata keeps type 16, which is not reformatted.
      if (value != null && value.Length > 0 && table != null && table.GetCount() > 0){
        String nValue = value;
        int idx = 16;

        if (table.ContainsName(field)) {
            try {
                idx = table.GetDataTypeByName(field);
            } catch (Exception) {
                // If the metadata lookup throws, the value is returned unchanged.
                return nValue;
            }
        }
        // Type 8 is parsed as double and type 7 as decimal. Text that fails to parse keeps its
        // original form.
        if (idx == 8) {
            try {
                NumberFormatInfo f = source.NumberFormat;
                double n = Double.Parse(value, f);
                nValue = FormatDouble(n, target);
            } catch (Exception ex) {
            }
        } else if (idx == 7) {
            try {
                NumberFormatInfo f = source.NumberFormat;
                decimal n = Decimal.Parse(nValue, f);
                nValue = FormatDecimal(n, target);
            } catch (Exception ex) {
            }
        }
        result = nValue;
      }
      return result;
    }

    private static bool IsNumber(SqlValueType type) {
      if (type == SqlValueType.NUMBER) {
          return true;
      }
      return false;
    }

    public static string FormatDouble(double source, CultureInfo target) {
      // A null format string gives the general format in the target culture.
      string result = source.ToString(null, target);
      return result;
    }

    public static string FormatDecimal(decimal source, CultureInfo target) {
      string result = source.ToString(null, target);
      return result;
    }

  }
}
