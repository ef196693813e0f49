/*
 * Implements the EXPR function. With three arguments it applies one binary operator, named by a
 * symbol string, to two values through SqlOperationExpression; with one argument it parses a
 * string as a whole expression through FunctionFactory and evaluates it. ToOperationType turns the
 * symbol into an SqlOperationType and is shared by Evaluate at run time and by Prepare, which
 * predicts the result type code before evaluation. Syntax errors on either path are raised as
 * ResolverException built through ErrorMessages.
 */
using System;
using EvdeFen.Sql;

namespace MongoDbProvider
{
    /**
      * EXPR(op, a, b)
      *
      * <li>op: the operator</li>
      * <li>a: the first operand</li>
      * <li>b: the second operand</li>
      * Evaluates the given binary operation using the relavant type casting rules.
      * With a single string argument, the string is parsed and evaluated as an expression.
      *
      */
    internal class ExpressionFunction : SqlFunctionBase
    { // QExpression
        /// <summary>
        /// Returned by IsServerSideFunction. The constructor fixes it per instance, and the
        /// parameterless constructor sets it to false.
        /// </summary>
        private bool serverSide;

        public ExpressionFunction() : this(false)
        {
        }

        public ExpressionFunction(bool serverSide) : base("EXPR", -99, 1, 3)
        {
            this.serverSide = serverSide;
        }

        public override bool IsServerSideFunction()
        {
            bool result = serverSide;
            return result;
        }

        /// <summary>
        /// Recognizes exactly seven symbols, compared case-sensitively and without trimming: ||, +,
        /// -, *, /, % and &amp;. Anything else, including an empty string, throws the "Invalid
        /// expression syntax" error with the symbol as its argument. A null op fails on the Equals
        /// call instead.
        /// </summary>
        public static SqlOperationType ToOperationType(string op)
        {
            SqlOperationType type;
            bool check = !op.Equals("||");
            if (!check)
            {
                type = SqlOperationType.CONCAT;
            }
            else
            {
                check = !op.Equals("+");
                if (!check)
                {
                    type = SqlOperationType.PLUS;
                }
                else
                {
                    check = !op.Equals("-");
                    if (!check)
                    {
                        type = SqlOperationType.MINUS;
                    }
                    else
                    {
                        check = !op.Equals("*");
                        if (!check)
                        {
                            type = SqlOperationType.MULTIPLY;
                        }
                        else
                        {
                            check = !op.Equals("/");
                            if (!check)
                            {
                                type = SqlOperationType.DIVIDE;
                            }
                            else
                            {
                                check = !op.Equals("%");
                                if (!check)
                                {
                                    type = SqlOperationType.MODULUS;
                                }
                                else
                                {
                                    check = !op.Equals("&");
                                    if (!check)
                                    {
                                        type = SqlOperationType.BitwiseAND;
                                    }
                                    else
                                    {
                                        string category = "Function";
                                        string message = "Invalid expression syntax {0}.";
                                        object[] parameters = new object[1];
                                        parameters[0] = op;
                                        throw ErrorMessages.CreateException(category, ErrorMessages.FormatMessage(message, parameters));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return type;
        }

        /// <summary>
        /// Reports that the same arguments always give the same result.
        /// </summary>
        public override bool IsDeterministic()
        {
            bool result = true;
            return result;
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args)
        {
            CheckArguments(args);
            object result = null;
            // Exactly three arguments select the operator path. Any other count goes to the
            // single-expression path, which reads only args[0].
            bool check = !(args.Length == 3);
            if (!check)
            {
                // A null operator becomes the empty string, which ToOperationType rejects with a
                // syntax error.
                string opText = args[0] != null ? args[0].ToString() : "";
                SqlOperationType op = ExpressionFunction.ToOperationType(opText);
                check = !this.IsNull(args[1]);
                SqlValue left;
                if (!check)
                {
                    // SQL nulls are passed on as a NULL-typed SqlValue rather than C# null, so
                    // SqlOperationExpression decides how each operator treats a null operand.
                    left = new SqlValue(SqlValueType.NULL, (string)null);
                } else
                {
                    left = SqlUtilities.GetSqlValueFromObject(args[1]);
                }

                check = !this.IsNull(args[2]);
                SqlValue right;
                if (!check)
                {
                    right = new SqlValue(SqlValueType.NULL, (string)null);
                } else
                {
                    right = SqlUtilities.GetSqlValueFromObject(args[2]);
                }

                SqlValue value = SqlOperationExpression.Evaluate(op, left, right);
                // A NULL-typed outcome is turned back into C# null. Otherwise the underlying
                // original value is returned, not the SqlValue wrapper.
                check = !(value.GetValueType() == SqlValueType.NULL);
                if (!check)
                {
                    result = null;
                }
                else
                {
                    result = value.GetOriginalValue();
                }
            } else
            {
                check = !(args[0] is string);
                if (!check)
                {
                    string expression = (string)args[0];
                    // An empty expression string is returned as it is instead of being parsed.
                    check = !StringUtil.IsEmpty(expression);
                    if (!check)
                    {
                        result = expression;
                    }
                    else
                    {
                        try
                        {
                            // The parsed expression is evaluated with null passed to Evaluate, so
                            // this call supplies it nothing from the current context.
                            result = FunctionFactory.Parse(expression).Evaluate(null);
                        }
                        catch (ParseException ex)
                        {
                            string detail = "";
                            // With a positive error offset, the detail shows the expression on its
                            // own line with a caret beneath it. Offset 5 gives four spaces and
                            // then '^', placing the caret under the fifth character. An offset of
                            // zero or less leaves the detail empty.
                            check = ex.GetErrorOffset() <= 0;
                            if (!check)
                            {
                                detail = detail + StringUtil.NewLine + expression + StringUtil.NewLine;
                                for (int i = 0; i < ex.GetErrorOffset() - 1; i++)
                                {
                                    detail += " ";
                                }

                                detail += "^";
                            }

                            string category = "Function";
                            string message = "Invalid expression syntax {0}.";
                            object[] parameters = new object[1];
                            parameters[0] = detail;
                            throw ErrorMessages.CreateException(category, ErrorMessages.FormatMessage(message, parameters));
                        }
                    }
                }
                else
                {
                    // A single argument that is not a string is passed through unchanged as the
                    // result.
                    result = args[0];
                }
            }

            return result;
        }

        /// <summary>
        /// Predicts the result type code from the bound arguments without evaluating them. The code
        /// starts at -99 and changes only when the operator, or the single argument's type, is
        /// known in advance.
        /// </summary>
        public override IFunctionArg Prepare(IFunctionArg[] args)
        {
            int dataType = -99;
            // The operator can be known here only when it has a static binding. A dynamically
            // bound operator leaves the type at -99.
            bool check = args.Length != 3 || args[0].GetStaticBinding() == null;
            if (!check)
            {
                SqlOperationType op;
                try
                {
                    op = ExpressionFunction.ToOperationType(args[0].GetStaticBinding().GetValueAsString((string)null));
                } catch (Exception ex)
                {
                    // Any failure from ToOperationType, including its syntax error, is raised
                    // again as a ResolverException with an empty category.
                    throw new ResolverException("", StringUtil.GetExceptionMessage(ex));
                }

                check = !(op == SqlOperationType.CONCAT);
                if (!check)
                {
                    dataType = 16;
                }
                else
                {
                    check = !(op == SqlOperationType.PLUS);
                    if (!check)
                    {
                        // For '+', type code 16 wins when either operand has it, checking static
                        // bindings first and then dynamic ones. For example, a static 16 on the
                        // left and any other type on the right gives 16. Only when neither operand
                        // shows 16 does the result become 8.
                        check = (args[1].GetStaticBinding() == null || args[1].GetStaticBinding().GetDataType() != 16) && (args[2].GetStaticBinding() == null || !(args[2].GetStaticBinding().GetDataType() == 16));
                        if (!check)
                        {
                            dataType = 16;
                        }
                        else
                        {
                            check = args[1].GetDynamicBinding() == null || !(args[1].GetDynamicBinding().GetDataType() == 16);
                            if (!check)
                            {
                                dataType = 16;
                            }
                            else
                            {
                                check = args[2].GetDynamicBinding() == null || !(args[2].GetDynamicBinding().GetDataType() == 16);
                                if (!check)
                                {
                                    dataType = 16;
                                }
                                else
                                {
                                    dataType = 8;
                                }
                            }
                        }
                    }
                    else
                    {
                        // The remaining five operators (MINUS, MULTIPLY, DIVIDE, MODULUS and
                        // BitwiseAND) are given code 8.
                        dataType = 8;
                    }
                }
            } else
            {
                // With one argument, the result takes that argument's dynamic type. If it has
                // none, or if there are two arguments, the code stays -99.
                check = args.Length != 1 || args[0].GetDynamicBinding() == null;
                if (!check)
                {
                    dataType = args[0].GetDynamicBinding().GetDataType();
                }
            }

            // Only the data type and the function name vary in this MetaInfo; the other fields are
            // fixed positional values.
            IFunctionArg result = new FunctionArgument(new MetaInfo(-1, "", "", "", "", GetName(), GetName(), dataType, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null), null);
            return result;
        }
    }
}
