/*
 * Evaluates a function whose first argument is a column by parsing that column's text once into a
 * ParserSession. The session is kept in the context's row state under the column's lowercased
 * name, and later evaluations that find it under that key reuse it without reading the column
 * again. The function receives the session's LineTextSession in place of argument 0, followed by
 * the other arguments evaluated for the current row. ParserSession implements ICleanable, and its
 * Release disposes the parser.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
    internal sealed class CachedFunctionFormula : FunctionFormula {
        public CachedFunctionFormula(EvdeFen.Sql.SqlFormulaColumn aliasFor, string functionName, RecordList<IFormula> bytecode) : base(aliasFor, functionName, bytecode) {
        }

        public override object Evaluate(FormulaEvaluationContext c, IResultSet row) {
            object functionParameters;
            if (this.GetArgumentCount() > 0) {
                IFormula paramsBytecode = this.GetArgumentFormula(0);

                if (paramsBytecode is ColumnFormula) {
                    string tableNameAsVariable = ((ColumnFormula) paramsBytecode).GetNormalizedName();

                    CachedFunctionFormula.ParserSession state = (CachedFunctionFormula.ParserSession) c.GetRowState(tableNameAsVariable);

                    // Only the first evaluation for a key reads the column. The value must be a
                    // string or the cast throws, and when StringUtil.Xh returns true for it the
                    // call returns null without storing a session.
                    if (state == null) {
                        string json = (string) paramsBytecode.Evaluate(c, row);

                        if (StringUtil.Xh(json)) {
                            return null;
                        }

                        state = new CachedFunctionFormula.ParserSession();

                        state.Process(json);

                        c.SetRowState(tableNameAsVariable, state);
                    }

                    IFunction f = this.GetFunction(c);

                    // argumentValues belongs to this instance and is overwritten on every call.
                    this.argumentValues[0] = state.parser;

                    for (int i = 1; i < this.argumentValues.Length; i++) {
                        this.argumentValues[i] = this.GetArgumentFormula(i).Evaluate(c, row);
                    }

                    functionParameters = f.Evaluate(this.CreateEvaluationContext(c), this.argumentValues);
                } else {
                    functionParameters = base.Evaluate(c, row);
                }
            } else {
                functionParameters = null;
            }

            return functionParameters;
        }

        internal sealed class ParserSession : ICleanable {
            public readonly LineTextSession parser;

            public ParserSession() {
                this.parser = new LineTextSession((IListener) null);

                this.parser.SetFlag(true);

                this.parser.Translate("CacheContent=False");
                this.parser.Translate("FireEventsOnBrackets=True");
                this.parser.Translate("StringProcessingOptions=1");
            }

            public void Process(string json) {
                this.parser.SetKey(json);
            }

            public void Release() {
                this.parser.Dispose();
            }
        }
    }
}
