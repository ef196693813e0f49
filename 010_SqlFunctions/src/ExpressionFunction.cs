/*
 * Implements the EXPR scalar function in two modes. With three arguments it applies the binary
 * operator named by the first argument to the other two through SqlOperationExpression. With fewer
 * arguments it evaluates only the first one, parsing it through ExpressionNode when it is a
 * non-empty string. ToOperationType is used by both Evaluate and Prepare, so the two accept the
 * same operator set. Prepare works out the result type code before evaluation from a constant
 * operator and the argument bindings, and keeps -99 when it cannot tell. The allow_counter flag
 * given at construction is the value IsServerSideFunction returns.
 */
namespace SqlFunctions {	using System;
	using System.Text;

	using SqlOperationExpression = EvdeFen.Sql.SqlOperationExpression;
	using SqlOperationType = EvdeFen.Sql.SqlOperationType;
	using SqlValue = EvdeFen.Sql.SqlValue;
	using SqlValueType = EvdeFen.Sql.SqlValueType;
	using SqlUtilities = EvdeFen.Sql.SqlUtilities;
	using IFunctionArg = EvdeFen.Sql.IFunctionArg;
	using MetaInfo = EvdeFen.Sql.MetaInfo;
	using FunctionEvaluationContext = EvdeFen.Sql.FunctionEvaluationContext;

	internal class ExpressionFunction : ScalarFunctionBase
	{
		/// <summary>
		/// Set only by the constructor and returned unchanged by IsServerSideFunction.
		/// </summary>
		private bool allow_counter = false;

		public ExpressionFunction() : this(false)
		{
		}

		public ExpressionFunction(bool allow_counter) : base("EXPR", -99, 1, 3)
		{
			this.allow_counter = allow_counter;
		}

		public override bool IsServerSideFunction()
		{
			return allow_counter;
		}

		/// <summary>
		/// Maps the String expression to corresponding SqlOperationType.
		/// </summary>
		///
		/// <param name="condition"> </param>
		/// <returns> return sql operationtype. </returns>
		public static SqlOperationType ToOperationType(string condition)
		{
			// Matches exact text only: surrounding spaces or any symbol outside the seven listed
			// ones fall through to the error at the end.
			if (condition.Equals("||"))
			{
				return SqlOperationType.CONCAT;
			}
			else if (condition.Equals("+"))
			{
				return SqlOperationType.PLUS;
			}
			else if (condition.Equals("-"))
			{
				return SqlOperationType.MINUS;
			}
			else if (condition.Equals("*"))
			{
				return SqlOperationType.MULTIPLY;
			}
			else if (condition.Equals("/"))
			{
				return SqlOperationType.DIVIDE;
			}
			else if (condition.Equals("%"))
			{
				return SqlOperationType.MODULUS;
			}
			else if (condition.Equals("&"))
			{
				return SqlOperationType.BitwiseAND;
			}
			else
			{
				// The unmatched text is placed into the message, so "^" gives the error "Invalid
				// expression syntax ^.".
				throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("Invalid expression syntax {0}.", condition));
			}
		}
		//
		// Evaluates expression of SqlOperation with "with
		// parameters(isOperationType Char, arg1, arg2)", eg: ("+", 1,
		// 2)=3 ("*", avg(col1), 2)
		//
		public override bool HandlesNullArguments()
		{
			// Returning true means null arguments reach Evaluate, which turns them into SQL NULL
			// operands itself.
			return true;
		}

		public override System.Object Evaluate(FunctionEvaluationContext fec, object[] args)
		{
			ValidateArgumentCount(args);

			if (args.Length == 3)
			{
				// A null operator becomes "", which ToOperationType rejects with the
				// invalid-syntax error.
				string concat = args[0] == null ? "" : args[0].ToString();
				SqlOperationType operation = ToOperationType(concat);
				SqlValue arg1;
				// A null operand is passed on as an explicit NULL SqlValue, so
				// SqlOperationExpression decides how NULL combines with the other operand.
				if (IsNullValue(args[1]))
				{
					arg1 = new SqlValue(SqlValueType.NULL, null);
				}
				else
				{
					arg1 = SqlUtilities.GetSqlValueFromObject(args[1]);
				}
				SqlValue arg2;
				if (IsNullValue(args[2]))
				{
					arg2 = new SqlValue(SqlValueType.NULL, null);
				}
				else
				{
					arg2 = SqlUtilities.GetSqlValueFromObject(args[2]);
				}
				SqlValue result = SqlOperationExpression.Evaluate(operation, arg1, arg2);

				// A NULL result is given back as a plain null; otherwise the underlying value of
				// the result is returned, e.g. ("+", 1, 2) gives 3.
				if (result.GetValueType() == EvdeFen.Sql.SqlValueType.NULL)
				{
					return null;
				}
				else
				{
					return result.GetOriginalValue();
				}
			}
			else
			{
				// In this branch only args[0] is used; any other arguments are ignored.
				if (args[0] is string)
				{
					String str = ((string) args[0]);
					// A null or empty string is returned as it is and is not parsed.
					if (StringUtil.IsNullOrEmpty(str))
					{
						return str;
					}
					else
					{
						try
						{
							return ExpressionNode.Parse(str).EvaluateToString(null);
						}
						catch (ExpressionException e)
						{
							System.Text.StringBuilder msg = new System.Text.StringBuilder();
							// Builds a caret marker under the failing character: for position 3
							// the expression is followed by a new line, two spaces and "^". A
							// position of 0 or less adds no marker.
							if (e.GetPosition() > 0)
							{
								msg.Append(StringUtil.NewLine).Append(str).Append(StringUtil.NewLine);
								for (int i = 0; i < e.GetPosition() - 1; i++)
								{
									msg.Append(" ");
								}
								msg.Append("^");
							}

							throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("Invalid expression syntax {0}.", msg.ToString()));
						}
					}
				}
				else
				{
					// Values that are not strings, such as numbers or dates, pass through
					// unchanged.
					return args[0];
				}
			}
		}

		public override IFunctionArg Prepare(IFunctionArg[] args)
		{
			// -99 is the result type when neither branch below can determine a type.
			int resultType = -99;

			// we can calculate function return type when first agrument is
			// constant string
			if (args.Length == 3 && args[0].GetStaticBinding() != null)
			{
				SqlOperationType operation;
				try
				{
					operation = ToOperationType(args[0].GetStaticBinding().GetValueAsString(null));
				}
				catch (Exception e)
				{
					// Any failure from ToOperationType is wrapped again as a LogException with an
					// empty code and the text of the original exception.
					throw new LogException("", StringUtil.ExceptionToString(e));
				}

				if (operation == SqlOperationType.CONCAT)
				{
					resultType = 16;
				}
				else if (operation == SqlOperationType.PLUS)
				{
					// For "+", a type code of 16 on either operand makes the result 16. Constant
					// bindings of both operands are checked first, then the dynamic binding of the
					// second argument, then that of the third.
					if ((args[1].GetStaticBinding() != null && args[1].GetStaticBinding().GetDataType() == 16) ||
						(args[2].GetStaticBinding() != null && args[2].GetStaticBinding().GetDataType() == 16))
					{
						resultType = 16;
					}
					else if (args[1].GetDynamicBinding() != null && args[1].GetDynamicBinding().GetDataType() == 16)
					{
						resultType = 16;
					}
					else if (args[2].GetDynamicBinding() != null && args[2].GetDynamicBinding().GetDataType() == 16)
					{
						resultType = 16;
					}
					else
					{
						resultType = 8;
					}
				}
				else
				{
					// Every operator other than "||" and "+" gets type code 8.
					resultType = 8;
				}
			}
			else if (args.Length == 1 && args[0].GetDynamicBinding() != null)
			{
				// With one argument the result type is that argument's dynamic type code; a
				// constant single argument leaves -99.
				resultType = args[0].GetDynamicBinding().GetDataType();
			}

			// The result type computed above is the only part of this metadata that depends on the
			// arguments.
			IFunctionArg rowFuncArg = new FunctionArgument(new MetaInfo(- 1, "", "", "", "", GetName(), GetName(), resultType, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null), null);

			return rowFuncArg;
		}
	}
}
