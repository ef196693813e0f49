/*
 * Applies negation, logical not or bitwise complement to one child's value. Numbers follow numeric
 * rules: !x is 1 only when x is zero or less, and ~5 truncates to int and gives -6. With C_STR_OPT
 * set, ! also accepts the strings "true" and "false" and returns a bool. Anything else yields
 * "#Error!".
 */
namespace SqlFunctions
{
	sealed class UnaryExpression : Expression
	{
		int operation;
		Expression operand;

		public UnaryExpression(int op, Expression _operand, int option) : base(option)
		{
			operation = op;
			operand = _operand;
		}
		protected internal override object Evaluate(string[] values)
		{
			object operandValue = operand.Evaluate(values);
			object result;

			if (IsNumber(operandValue) == true)
			{
				double operand_dval = ToNumber(operandValue);

				switch (operation)
				{
					case C_OPERATOR:
						result = 0 - operand_dval;
						break;
					case NOT_OPERATOR:
						result = (operand_dval > 0) ? 0 : 1;
						break;
					case N_OPERATOR:
						int iVal = (int) operand_dval;
						result = ~iVal;
						break;
					default:
						result = "#Error!";
						break;
				}

				return result;
			}

			if (operation == NOT_OPERATOR && IsNumeric() && operandValue != null)
			{
				if (Utilities.EqualsInvariant((string)operandValue, "true"))
				{
					return false;
				}
				if (Utilities.EqualsInvariant((string)operandValue, "false"))
				{
					return true;
				}
			}

			return "#Error!";
		}

		public override int GetTokenIndex()
		{
			int tempVal = operand.GetTokenIndex();
			return tempVal ;
		}
	}
}
