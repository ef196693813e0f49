/*
 * Evaluates a function whose first argument is a column by handing the function a per-column
 * JsonParser2 instead of the column's value. The parser lives in a RowConnectionState stored in
 * the evaluation context under the column's lower-cased name. It is created from the column's text
 * on first use and reused while the context holds it, and the remaining arguments are evaluated
 * normally.
 */
using EvdeFen.Sql;

namespace MongoDbProvider {
  /// <summary>
  /// Represents an IFormula for an SQLFunction
  /// </summary>
  internal sealed class CachedFunctionFormula : FunctionFormula {

    public CachedFunctionFormula(EvdeFen.Sql.SqlFormulaColumn column, string name, ItemList<IFormula> children)
      : base(column, name, children) {
    }


    public override object Evaluate(FormulaEvaluationContext context, IResultSet result) {
      if (this.GetArgumentCount() <= 0x0) {
        return null;
      }

      IFormula first = this.GetArgument(0x0);

      // if this one is a column, assume it is the first
      // argument to a cache build routine
      if (first is ColumnFormula) {
        string columnName = ((ColumnFormula) first).GetLowerColumnName();
        CachedFunctionFormula.RowConnectionState state = (CachedFunctionFormula.RowConnectionState) context.GetRowState(columnName);
        if (state == null) {
          // The column value must be a string or null, or the cast fails. Empty text gives null
          // without storing any state, so the next evaluation tries again.
          string text = (string) first.Evaluate(context, result);
          if (StringUtil.IsEmpty(text)) {
            return null;
          }
          state = new CachedFunctionFormula.RowConnectionState();
          state.SetConnectionString(text);
          context.SetRowState(columnName, state);
        }

        IFunction function = GetFunction(context);
        // In this branch argument 0 is the state's parser, whatever text the column held.
        arguments[0x0] = state.Connection;
        for (int n = 0x1; n < arguments.Length; n++) {
          arguments[n] = this.GetArgument(n).Evaluate(context, result);
        }

        object value = function.Evaluate(GetFunctionContext(context), arguments);
        return value;
      }

      return base.Evaluate(context, result);
    }

    internal sealed class RowConnectionState : IResettable {
      public readonly JsonParser2 Connection;

      /// <summary>
      /// The parser is given three option strings before any connection string reaches it.
      /// </summary>
      public RowConnectionState() {
        this.Connection = new JsonParser2(null);
        this.Connection.j(true);
        this.Connection.L("CacheContent=False");
        this.Connection.L("FireEventsOnBrackets=True");
        this.Connection.L("StringProcessingOptions=1");
      }

      public void SetConnectionString(string connectionString) {
        this.Connection.l(connectionString);
      }

      public void ClearTokens() {
        this.Connection.Dispose();
      }
    }
  }
}
