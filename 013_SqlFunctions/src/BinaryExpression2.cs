/*
 * Evaluates a two-operand node of the tree against the same parameter values for both children. It
 * computes numerically when both values are numbers. When either is not, it compares or joins them
 * as text if the C_STR_OPT bit is set, and returns "#Error!" if not. operand2 holds the left
 * operand and operand1 the right one, because Expression.ReduceOne pops the right operand first,
 * so every case reads y as left and x as right. Comparisons and logical operators give int 1 or 0.
 */
using System;
using System.Text.RegularExpressions;

namespace SqlFunctions
{
	sealed class BinaryExpression2 : Expression
	{
		int operation;
		Expression operand1;
		Expression operand2;

		public BinaryExpression2(int op, Expression _operand1, Expression _operand2, int option) : base(option)
		{
			operand1 = _operand1;
			operand2 = _operand2;
			operation = op;
		}
		protected internal override object Evaluate(string[] values)
		{
			// Setting C_TNUMERIC_OPT makes value leaves return their text instead of a parsed
			// double, so the pattern operators see raw text; the bit stays set on the children
			// afterwards.
			if (operation == C_EEQ ||operation == C_NEEQ)
			{
				operand1.flags |= C_TNUMERIC_OPT;
				operand2.flags |= C_TNUMERIC_OPT;
			}

			//first try to evaluate the 2 operands here
			object operand1Value = operand1.Evaluate(values);
			object operand2Value = operand2.Evaluate(values);

			if (IsNumber(operand1Value) == false || IsNumber(operand2Value) == false)
			{
				if (IsNumeric() == false) 
				{
					return "#Error!";
				}
				else 
				{
					return EvaluateStringCondition(IsNumber(operand1Value) ? Utilities.DoubleToString(ToNumber(operand1Value)) : operand1Value.ToString(),
						IsNumber(operand2Value) ? Utilities.DoubleToString(ToNumber(operand2Value)) : operand2Value.ToString());
				}
			}
			double operand1_dval = ToNumber(operand1Value);
			double operand2_dval = ToNumber(operand2Value);
			return EvaluateNumericCondition(operand1_dval, operand2_dval);
		}

		private object EvaluateStringCondition(string x, string y) 
		{
			// Concatenation for + puts the left operand first: "ab" + "cd" gives "abcd".
			String ret = y + x;

			switch (operation) 
			{
				case C_PLUS:
					return ret;
				case C_LT:
					// String.CompareTo is culture-sensitive, so text ordering follows the current
					// culture.
					return (y.CompareTo(x) < 0) ? 1 : 0;
				case C_LEQ:
					return (y.CompareTo(x) > 0) ? 0 : 1;
				case C_GEQ:
					return (y.CompareTo(x) < 0) ? 0 : 1;
				case C_GT:
					return (y.CompareTo(x) > 0) ? 1 : 0;
				case C_EQ:
					return (y.Equals(x)) ? 1 : 0;
				case C_NEQ:
					return (y.Equals(x)) ? 0 : 1;
				case C_EEQ:
					// For =~ the left text is matched against the right as a wildcard pattern; for
					// =# the right is a regular expression searched anywhere in the left, and an
					// invalid pattern makes the Regex constructor throw.
					return WildcardMatcher.IsMatch(y, x) ? 1 : 0;
				case C_NEEQ:
					return new Regex(x).Match(y).Success ? 1 : 0;
				case C_AND:
					try 
					{
						// If strict boolean parsing of either side throws, the fallback counts any
						// non-empty string as true.
						int ret1 = (Utilities.ParseBoolStrict(y, false) && Utilities.ParseBoolStrict(x, false)) ? 1 : 0;
						return ret1;
					}
					catch (Exception) 
					{
						return (! (Utilities.IsNullOrEmpty(y) || Utilities.IsNullOrEmpty(x))) ? 1 : 0;
					}
				case C_OR:
					try 
					{
						int ret1 = (Utilities.ParseBoolStrict(y, false) || Utilities.ParseBoolStrict(x, false)) ? 1 : 0;
						return ret1;
					}
					catch (Exception) 
					{
						return (Utilities.IsNullOrEmpty(y) && Utilities.IsNullOrEmpty(x)) ? 0 : 1;
					}
				default:
					return "#Error!";
			}
		}

		private object EvaluateNumericCondition(double x, double y) {
			switch (operation) 
			{
				case C_AND:
					// Only strictly positive values count as true, so -1 && 1 gives 0.
					return ((y > 0) && (x > 0))? 1 : 0;
				case C_OR:
					return ((y > 0) || (x > 0))? 1 : 0;
				case C_EXP:
					return Math.Pow(y, x);
				case C_MULTI:
					return y * x;
				case C_DIV:
					return y / x;
				case C_MOD:
					return y % x;
				case C_IDIV:
					// The int cast truncates toward zero: 7 \ 2 gives 3 and -7 \ 2 gives -3.
					return (int)(y / x);
				case C_PLUS:
					return y + x;
				case C_MINUS:
					return y - x;
				case C_LT:
					return (y < x)? 1 : 0;
				case C_LEQ:
					return (y <= x)? 1 : 0;
				case C_GEQ:
					return (y >= x)? 1 : 0;
				case C_GT:
					return (y > x)? 1 : 0;
				case C_EQ:
					return (y == x)? 1 : 0;
				case C_NEQ:
					return (y != x) ? 1 : 0;
				case C_BIT_AND:
					// Both sides are truncated to int first, so 6.9 & 3 is 6 & 3, which is 2.
					int x1 = (int)x;
					int y1 = (int)y;
					return (y1 & (x1));
				case C_BIT_XOR:
					x1 = (int)x;
					y1 = (int)y;
					return (y1 ^ (x1));
				case C_BIT_OR:
					x1 = (int)x;
					y1 = (int)y;
					return (y1 | (x1));
				default:
					return "#Error!";
			}
		}

		/// <summary>
		/// Reports the left operand's position, which resolves recursively to the leftmost leaf of
		/// this subtree.
		/// </summary>
		public override int GetTokenIndex()
		{
			int tempVal = operand2.GetTokenIndex();
			return tempVal ;
		}
	}
}
