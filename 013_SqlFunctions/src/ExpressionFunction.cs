/*
 * Evaluates an EXPR call in one of two shapes. With three arguments, an operator symbol and two
 * operands are built into a SqlOperationExpression and evaluated. Otherwise, a single string is
 * parsed as an expression and evaluated to a string. ParseOperator is shared by Evaluate and
 * Prepare, and Prepare derives a result type code from the argument bindings.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
	class ExpressionFunction : ArgumentCheckedFunctionBase
	{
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
			return this.serverSide;
		}

		/// <summary>
		/// Maps ||, +, -, *, / and % to their operation types and throws the localized syntax error
		/// for anything else, such as '^'; op must not be null.
		/// </summary>
		public static SqlOperationType ParseOperator(string op)
		{
			if (op.Equals("||"))
			{
				return SqlOperationType.CONCAT;
			}
			if (op.Equals("+"))
			{
				return SqlOperationType.PLUS;
			}
			if (op.Equals("-"))
			{
				return SqlOperationType.MINUS;
			}
			if (op.Equals("*"))
			{
				return SqlOperationType.MULTIPLY;
			}
			if (op.Equals("/"))
			{
				return SqlOperationType.DIVIDE;
			}
			if (!op.Equals("%"))
			{
				throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Invalid expression syntax {0}.", new object[]
				{
					op
				}));
			}
			return SqlOperationType.MODULUS;
		}

		public override bool IsStatelessFunction()
		{
			return true;
		}

		public override object Evaluate(object[] args)
		{
			ValidateArgs(args);
			if (args.Length == 3)
			{
				string oper = (args[0] != null) ? args[0].ToString() : "";
				SqlOperationType operation = ExpressionFunction.ParseOperator(oper);
				SqlValue lValue;
				// NULL operands become NULL-typed SqlValues; other operands keep the SQL type
				// derived from their object but travel as their ToString text.
				if (IsNullValue(args[1]))
				{
					lValue = new SqlValue(SqlValueType.NULL, (string)null);
				}
				else
				{
					lValue = new SqlValue(SqlUtilities.GetSqlValueTypeFromObject(args[1]), args[1].ToString());
				}
				SqlValue rValue;
				if (IsNullValue(args[2]))
				{
					rValue = new SqlValue(SqlValueType.NULL, (string)null);
				}
				else
				{
					rValue = new SqlValue(SqlUtilities.GetSqlValueTypeFromObject(args[2]), args[2].ToString());
				}
				SqlOperationExpression sqlOperationExpression = new SqlOperationExpression(operation, new SqlValueExpression(lValue), new SqlValueExpression(rValue));
				SqlValue sqlValue = sqlOperationExpression.Evaluate();
				if (sqlValue.GetValueType() == SqlValueType.NULL)
				{
					return null;
				}
				return sqlValue.GetOriginalValue();
			}
			else
			{
				// Non-string single arguments, including null, are returned unchanged, and an
				// empty string is returned without parsing.
				if (!(args[0] is string))
				{
					return args[0];
				}
				string exp = (string)args[0];
				if (Utilities.IsNullOrEmpty(exp))
				{
					return exp;
				}
				try
				{
					return Expression.Parse(exp).EvaluateToString(null);
				}
				catch (ParseException pe)
				{
					string str = "";
					// When the parse position is positive, the message gets the expression on its
					// own line with a caret under it: position 3 in '1+*2' gives two spaces then
					// ^, under the '*'.
					if (pe.GetPosition() > 0)
					{
						str += Utilities.NewLine + exp + Utilities.NewLine;
						for (int i = 0; i < pe.GetPosition() - 1; i++)
						{
							str += " ";
						}
						str += "^";
					}
					throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Invalid expression syntax {0}.", new object[]
					{
						str
					}));
				}
			}
		}

		public override IFunctionArg Prepare(IFunctionArg[] args)
		{
			// -99 stays the type code when no rule below applies, for example with two arguments.
			int num = -99;
			if (args.Length == 3 && args[0].GetStaticBinding() != null)
			{
				SqlOperationType operation;
				try
				{
					operation = ExpressionFunction.ParseOperator(args[0].GetStaticBinding().GetValueAsString(null));
				}
				catch (Exception e)
				{
					// Operator errors at this stage are rethrown as a DetailedException with an
					// empty context and the original message.
					throw new DetailedException("", Utilities.GetExceptionMessage(e));
				}
				if (operation == SqlOperationType.CONCAT)
				{
					num = 16;
				}
				else if (operation == SqlOperationType.PLUS)
				{
					// For PLUS, a type code of 16 on either operand's static binding, then on the
					// first operand's dynamic binding, then on the second's, makes the result 16.
					// Otherwise it is 8, as for every operator besides CONCAT.
					if ((args[1].GetStaticBinding() != null && args[1].GetStaticBinding().GetDataType() == 16) || (args[2].GetStaticBinding() != null && args[2].GetStaticBinding().GetDataType() == 16))
					{
						num = 16;
					}
					else if (args[1].GetDynamicBinding() != null && args[1].GetDynamicBinding().GetDataType() == 16)
					{
						num = 16;
					}
					else if (args[2].GetDynamicBinding() != null && args[2].GetDynamicBinding().GetDataType() == 16)
					{
						num = 16;
					}
					else
					{
						num = 8;
					}
				}
				else
				{
					num = 8;
				}
			}
			else if (args.Length == 1 && args[0].GetDynamicBinding() != null)
			{
				num = args[0].GetDynamicBinding().GetDataType();
			}
			return new FunctionArgument(new MetaInfo(-1, "", "", "", "", GetName(), GetName(), num, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null), null);
		}
	}
}
