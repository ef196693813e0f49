/*
 * Evaluates one SQL function call inside the result-set chain. When the resolved function is
 * server-side, it reads an already present column value; otherwise it evaluates the argument
 * formulas and invokes the function on them. The function, the result type and the function
 * evaluation context are each created on first use and cached, so an instance stays bound to what
 * the first context supplied. FormulaFactory creates instances, and subclasses reach the arguments
 * through GetArgumentCount, GetArgumentFormula and the argumentValues buffer.
 */
using System;
using System.Data;
using System.Data.SqlTypes;

namespace SqlFunctions {
    using EvdeFen.Sql;

    internal class FunctionFormula : FormulaBase {
        private readonly String functionName;
        private readonly RecordList<IFormula> arguments;
        private IFunction function;
        private ResultDataType resultDataType;
        /// <summary>
        /// Sized once from the argument count and overwritten on every non-server-side Evaluate, so
        /// the array handed to the function holds only the current row's values.
        /// </summary>
        protected internal readonly object[] argumentValues;
        private FunctionEvaluationContext evaluationContext;
        protected internal readonly SqlFormulaColumn formulaColumn;

        public FunctionFormula(SqlFormulaColumn column, String name, RecordList<IFormula> functionArguments) {
            formulaColumn = column;
            functionName = name;
            arguments = functionArguments;
            this.function = null;
            // A null argument list gives a zero-length buffer, so Evaluate then passes the
            // function no values.
            argumentValues = new object[((arguments == null) ? 0 : arguments.CountItems())];
            evaluationContext = null;
        }

        public override object Evaluate(FormulaEvaluationContext context, IResultSet resultSet) {
            IFunction target = GetFunction(context);
            // Server-side functions are not recomputed. The value is read at the ordinal of the
            // column the context's metadata maps to formulaColumn, and if no such column exists an
            // error naming the alias is thrown.
            if (target.IsServerSideFunction()) {
                ColumnInfo column = context.GetMetadata(formulaColumn);
                if (column == null) {
                    throw ErrorFactory.o("Formula", "Unable to find the '{0}' column in the ResultSet.", new object[] { formulaColumn.GetAlias() });
                }
                return resultSet.GetValue(column.GetOrdinal());
            } else {
                int[] parameterTypes = null;
                if (target is ScalarFunctionBase) {
                    parameterTypes = ((ScalarFunctionBase) target).GetParameterTypes();
                }
                for (int index = 0; index < argumentValues.Length; index++) {
                    IFormula argument = arguments.GetAt(index);
                    object value = argument.Evaluate(context, resultSet);
                    // Converts a value only when all of these hold: the context accepts source
                    // datetime strings, the argument is a ColumnFormula typed DATETIME, the
                    // parameter type at this position is DATETIME_STRING, and the value arrived as
                    // a String. Positions beyond the declared parameter types are passed on
                    // unchanged.
                    if (parameterTypes != null && index < parameterTypes.Length) {
                        if (context.GetAcceptSourceDateTimeString()) {
                            if ((argument is ColumnFormula) && argument.GetResultDataType(context).DataType == SqlDataType.DATETIME) {
                                int parameterType = parameterTypes[index];
                                if (parameterType == SqlDataType.DATETIME_STRING && value is String) {
                                    value = context.GetConverter().GetValueAsMIRORELDateTime(value, null);
                                }
                            }
                        }
                    }
                    argumentValues[index] = value;
                }

                return target.Evaluate(CreateEvaluationContext(context), argumentValues);
            }
        }

        public override ResultDataType GetResultDataType(FormulaEvaluationContext context) {
            // When the function's return type is -99 and it is an aggregate, the first argument
            // type that is not -99 is used, so an aggregate over a DATETIME column reports
            // DATETIME. Otherwise, or when no argument qualifies, the sizes come from
            // SqlSchemaHelper.GetColumnSizes for the return type.
            if (resultDataType == null) {
                IDataConnection connection = context.GetConnection();
                IFunction target = GetFunction(context);
                int returnType = target.GetReturnDataType();
                if (-99 == returnType) {
                    if (target.IsAggregateFunction() && arguments != null) {
                        for (int index = 0; index < arguments.CountItems(); index++) {
                            ResultDataType argumentType = arguments.GetAt(index).GetResultDataType(context);
                            if (-99 != argumentType.DataType) {
                                resultDataType = argumentType;
                                break;
                            }
                        }
                    }
                }
                if (resultDataType == null) {
                    int[] sizes = SqlSchemaHelper.GetColumnSizes(connection, returnType, null, null, null, false);
                    resultDataType = new ResultDataType(returnType, sizes[0], sizes[1], sizes[2]);
                }
            }
            return resultDataType;
        }

        public override IFunction GetFunction(FormulaEvaluationContext context) {
            // Resolves only once. A null result raises the not-supported error naming
            // functionName.
            if (this.function == null) {
                try {
                    this.function = context.GetFunction(formulaColumn);
                } catch (Exception ex) {
                    throw ex;
                }
                if (this.function == null) {
                    throw ErrorFactory.o("Formula", "The function '{0}' is not supported.", new object[] { this.functionName });
                }
            }
            return this.function;
        }

        public override bool ResultIsConstant() {
            // Before the function is resolved, the answer depends only on the argument formulas,
            // and is true when there are none. After GetFunction has run, it also needs a
            // pre-evaluatable function and evaluatable parameters, so the answer can change once
            // resolution has happened.
            if (this.function == null) {
                bool constant = true;
                if (arguments == null) {
                    return constant;
                }
                ItemEnumerator<IFormula> enumerator = arguments.CreateEnumerator();
                try {
                    while (enumerator.MoveNext()) {
                        IFormula argument = enumerator.Current;
                        if (!argument.ResultIsConstant()) {
                            constant = false;
                            break;
                        }
                    }
                } finally {
                    if (enumerator != null) {
                        ((IDisposable) enumerator).Dispose();
                    }
                }
                return constant;
            }
            if (!this.function.IsPreEvaluatable()) {
                return false;
            }
            return AreParametersEvaluatable(formulaColumn);
        }

        protected internal int GetArgumentCount() {
            return (arguments != null) ? arguments.CountItems() : 0;
        }

        protected internal IFormula GetArgumentFormula(int index) {
            return arguments.GetAt(index);
        }

        protected internal FunctionEvaluationContext CreateEvaluationContext(FormulaEvaluationContext context) {
            // Built on first use from the first context's connection and reused for every later
            // call.
            if (evaluationContext == null) {
                evaluationContext = new SqlEvaluationContext((IDataSession) context.GetConnection(), arguments);
            }
            return evaluationContext;
        }

        /// <summary>
        /// Checks parameters recursively: nested formula columns must qualify themselves, and null
        /// parameters are skipped. A null column yields false.
        /// </summary>
        private static bool AreParametersEvaluatable(SqlFormulaColumn column) {
            if (column != null) {
                SqlCollection<SqlExpression> parameters = column.GetParameters();
                for (int index = 0; index < parameters.Size(); index++) {
                    SqlExpression parameter = (SqlExpression) parameters.Get(index);
                    if (parameter is SqlFormulaColumn) {
                        if (!AreParametersEvaluatable((SqlFormulaColumn) parameter)) {
                            return false;
                        }
                    } else if (parameter != null && (!parameter.IsEvaluatable())) {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }
    }
}
