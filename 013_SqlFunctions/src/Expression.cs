/*
 * Base of the expression tree and its parser. ParseTokens runs an operator-precedence pass over
 * Tokenizer3's tokens. Operands become ValueExpression or StringLiteralExpression leaves on one
 * stack, and operator codes wait on a second stack. Each reduction wraps the top operands in a
 * UnaryExpression or BinaryExpression2. The option bits given to parsing are copied into every
 * node's flags. The returned root keeps its top operator in operatorCode, and EvaluateToString
 * evaluates the tree against positional parameter values and uses that code to decide whether a
 * number prints as true or false.
 */
using System;

namespace SqlFunctions 
{
	abstract class Expression 
	{
		/// <summary>
		/// Flag bits held in flags: C_STR_OPT lets non-numeric values through as text, and
		/// C_TNUMERIC_OPT makes value leaves return raw text.
		/// </summary>
		protected internal const int C_STR_OPT = 1;
		protected internal const int C_TNUMERIC_OPT = 2;

		/// <summary>
		/// The tens digit of an operator code is its precedence group, and lower groups bind
		/// tighter; 1 and 2 are parentheses and 11 to 13 are the unary operators.
		/// </summary>
		protected internal const int C_OPAREN_OPERATOR = 1;
		protected internal const int C_CPAREN_OPERATOR = 2;
		protected internal const int C_OPERATOR = 11;
		protected internal const int NOT_OPERATOR = 12;
		protected internal const int N_OPERATOR = 13;
		protected internal const int C_EXP = 21;
		protected internal const int C_MULTI = 31;
		protected internal const int C_DIV = 32;
		protected internal const int C_MOD = 33;
		protected internal const int C_IDIV = 34;
		protected internal const int C_PLUS = 41;
		protected internal const int C_MINUS = 42;
		protected internal const int C_LT = 51;
		protected internal const int C_LEQ = 52;
		protected internal const int C_GEQ = 53;
		protected internal const int C_GT = 54;
		protected internal const int C_EQ = 61;
		protected internal const int C_NEQ = 62;
		protected internal const int C_EEQ = 63;
		protected internal const int C_NEEQ = 64;
		protected internal const int C_BIT_AND = 71;
		protected internal const int C_BIT_XOR = 81;
		protected internal const int C_BIT_OR = 91;
		protected internal const int C_AND = 101;
		protected internal const int C_OR = 111;

		private const int TOKEN_OPERATOR = 1;
		private const int TOKEN_OPERAND = 2;
		private const int TOKEN_STRING = 3;
		/// <summary>
		/// Sentinel pushed first on the operator stack; it exceeds every operator code, so the
		/// final drain stops at it.
		/// </summary>
		private const int STACK_BOTTOM = 100000;

		/// <summary>
		/// Set only on the root that ParseTokens returns; every node below it keeps -1.
		/// </summary>
		internal int operatorCode = -1;
		protected internal int flags = 0;

		public abstract int GetTokenIndex();
		protected internal abstract object Evaluate(string[] values);

		protected internal Expression(int _option) 
		{
			flags = _option;
		}

		public static Expression Parse(string expr) 
		{
			Expression Exprression = Expression.ParseTokens(expr, 0);
			return Exprression;
		}


		public static Expression ParseTokens(string expr, int option) 
		{
			if (Utilities.IsNullOrEmpty(expr)) 
			{
				return null;
			}

			int rootOperator = -1;
	
			MStack operandStack = new MStack();
			MStack operatorStack = new MStack();
			operatorStack.Push(STACK_BOTTOM);


			Tokenizer3 tokenizer = new Tokenizer3(expr, option);
			int curOperator = STACK_BOTTOM;
			int preTokenType = -1;
			int topOperator;
			int threshold;

			try 
			{
				while (tokenizer.HasMore()) 
				{
					string token_text = tokenizer.NextToken();
					switch (tokenizer.GetTokenType()) 
					{
						case TOKEN_OPERAND:
							operandStack.Push(new ValueExpression(tokenizer.GetPosition(), token_text, option));
							break;

						case TOKEN_STRING:
							operandStack.Push(new StringLiteralExpression(tokenizer.GetPosition(), token_text, option));
							break;

						case TOKEN_OPERATOR:
							curOperator = OptToIndex(token_text, preTokenType, curOperator);

							if (curOperator > 10) 
							{
								// Reduces each waiting operator of the same or a tighter group
								// before this one is stacked, which makes binary operators
								// left-associative: for + (41) the threshold is 50, so a pending
								// *, + or - is reduced first. A unary operator gets threshold 10,
								// so it reduces nothing and simply stacks.
								threshold = (curOperator / 10 + 1) * 10;
								if (threshold == 20) 
								{
									threshold = 10;
								}
								while ((topOperator = PopOperator(operatorStack)) < threshold && topOperator > 10) 
								{
									ReduceOne(operandStack, topOperator, option);
								}
								// The operator that stopped the loop, whether a looser operator,
								// an open parenthesis or the sentinel, goes back beneath the new
								// one.
								operatorStack.Push(topOperator);
								operatorStack.Push(curOperator);
							}
							else if (curOperator == C_OPAREN_OPERATOR) 
							{
								operatorStack.Push(curOperator);
							}
							else if (curOperator == C_CPAREN_OPERATOR) 
							{
								// Reduces down to the matching "(", which this pop consumes
								// without pushing it again; ")" itself is never stacked.
								while ((topOperator = PopOperator(operatorStack)) > 10) 
								{
									rootOperator = topOperator;
									ReduceOne(operandStack, topOperator, option);
								}
							}
							break;

						default:
							throw new ParseException(tokenizer.GetPosition(), "Unknown token: " + token_text + ".");
					}

					preTokenType = tokenizer.GetTokenType();
				}
				
				// The last operator reduced here becomes the root code; for "a + b < c" the + is
				// reduced when < arrives, so the root is < and the result prints as true or false.
				while ((curOperator = PopOperator(operatorStack)) < STACK_BOTTOM) 
				{
					rootOperator = curOperator;
					ReduceOne(operandStack, curOperator, option);
				}
			}
			catch (ParseException e) 
			{
				// An error raised deeper with position -1 takes the tokenizer's current position,
				// and any other exception is wrapped as a ParseException at that position.
				if (e.GetPosition() == -1) 
				{
					e.SetPosition(tokenizer.GetPosition());
				}
				throw e;
			}
			catch (Exception e) 
			{
				throw new ParseException(tokenizer.GetPosition(), Utilities.GetExceptionMessage(e));
			}

			// Exactly one tree must remain; "1 2" leaves two operands and is rejected.
			if (operandStack.Count() != 1) 
			{
				throw new ParseException(-1, "Invalid expression");
			}

			Expression cExpression = (Expression) operandStack.Pop();
			cExpression.operatorCode = rootOperator;
			return cExpression;
		}
		public string EvaluateToString(string[] values) 
		{
			object result = this.Evaluate(values);
			// An "#Error!" result becomes a ParseException at the leftmost token of the tree.
			if (result.Equals("#Error!")) 
			{
				throw new ParseException(this.GetTokenIndex(), "Unable to evaluate the expr. Index: " + this.GetTokenIndex() + ".");
			}
			if ( this.IsNumeric() == true && IsNumber(result) == false) 
			{
				return result.ToString();
			}
			double d_result = ToNumber(result);
			// A number under a comparison, logical or ! root prints "true" when positive and
			// "false" otherwise; any other number goes through Utilities.DoubleToString.
			if ( IsNumber(result) == true &&  (operatorCode == C_LT || operatorCode == C_LEQ 
				|| operatorCode == C_GEQ || operatorCode == C_GT || operatorCode == C_EQ 
				|| operatorCode == C_NEQ || operatorCode == C_AND || operatorCode == C_OR 
				|| operatorCode == NOT_OPERATOR || operatorCode == C_EEQ || operatorCode == C_NEEQ)) 
			{
				return d_result > 0 ? "true" : "false";
			}
			return Utilities.DoubleToString(d_result);
		}
		/// <summary>
		/// Tests the C_STR_OPT bit, which lets text results through; ForcesBoolean tests
		/// C_TNUMERIC_OPT.
		/// </summary>
		protected internal bool IsNumeric() {
			return (flags & C_STR_OPT) == C_STR_OPT;
			
		}
		protected internal bool ForcesBoolean() {
			return (flags & C_TNUMERIC_OPT) == C_TNUMERIC_OPT;
		}


		private static int PopOperator(MStack stack) 
		{
			int operatorIndex = (int)stack.Pop();
			return operatorIndex;
		}

		/// <summary>
		/// lastOperator is the previous operator's code, kept across operand tokens, and it only
		/// tells binary minus from unary minus. Unknown text throws with position -1, which
		/// ParseTokens fills in.
		/// </summary>
		private static int OptToIndex(string operation, int tokenType, int lastOperator) 
		{
			if (operation.Equals("(")) 
			{
				return C_OPAREN_OPERATOR;
			}
			else if (operation.Equals(")")) 
			{
				return C_CPAREN_OPERATOR;
			}
			else if (operation.Equals("-")) 
			{
				// "-" after an operand or after ")" is binary minus; at the start, after "(" or
				// after any other operator it is unary negation.
				if (tokenType == TOKEN_OPERAND ||  lastOperator == C_CPAREN_OPERATOR) 
				{
					return C_MINUS;
				}
				else 
				{
					return C_OPERATOR;
				}
			}
			else if (operation.Equals("!")) 
			{
				return NOT_OPERATOR;
			}
			else if (operation.Equals("~")) 
			{
				return N_OPERATOR;
			}
			else if (operation.Equals("**")) 
			{
				return C_EXP;
			}
			else if (operation.Equals("*")) 
			{
				return C_MULTI;
			}
			else if (operation.Equals("/")) 
			{
				return C_DIV;
			}
			else if (operation.Equals("%")) 
			{
				return C_MOD;
			}
			else if (operation.Equals("\\")) 
			{
				return C_IDIV;
			}
			else if (operation.Equals("+")) 
			{
				return C_PLUS;
			}
			else if (operation.Equals("<")) 
			{
				return C_LT;
			}
			else if (operation.Equals("<=")) 
			{
				return C_LEQ;
			}
			else if (operation.Equals(">=")) 
			{
				return C_GEQ;
			}
			else if (operation.Equals(">")) 
			{
				return C_GT;
			}
			else if (operation.Equals("==")) 
			{
				return C_EQ;
			}
			else if (operation.Equals("!=")) 
			{
				return C_NEQ;
			}
			else if (operation.Equals("=~")) 
			{
				return C_EEQ;
			}
			else if (operation.Equals("=#")) 
			{
				return C_NEEQ;
			}
			else if (operation.Equals("&")) 
			{
				return C_BIT_AND;
			}
			else if (operation.Equals("^")) 
			{
				return C_BIT_XOR;
			}
			else if (operation.Equals("|")) 
			{
				return C_BIT_OR;
			}
			else if (operation.Equals("&&")) 
			{
				return C_AND;
			}
			else if (operation.Equals("||")) 
			{
				return C_OR;
			}

			throw new ParseException(-1, "Cannot parse operator: " + operation + ".");
  		}

		/// <summary>
		/// Used only for error messages; both minus codes map back to "-".
		/// </summary>
		private static string IndexToOpt(int index) 
		{
			switch (index) 
			{
				case C_OPAREN_OPERATOR:
					return "(";
				case C_CPAREN_OPERATOR:
					return ")";
				case C_OPERATOR:
					return "-";
				case NOT_OPERATOR:
					return "!";
				case N_OPERATOR:
					return "~";
				case C_EXP:
					return "**";
				case C_MULTI:
					return "*";
				case C_DIV:
					return "/";
				case C_MOD:
					return "%";
				case C_IDIV:
					return "\\";
				case C_PLUS:
					return "+";
				case C_MINUS:
					return "-";
				case C_LT:
					return "<";
				case C_LEQ:
					return "<=";
				case C_GEQ:
					return ">=";
				case C_GT:
					return ">";
				case C_EQ:
					return "==";
				case C_NEQ:
					return "!=";
				case C_EEQ:
					return "=~";
				case C_NEEQ:
					return "=#";
				case C_BIT_AND:
					return "&";
				case C_BIT_XOR:
					return "^";
				case C_BIT_OR:
					return "|";
				case C_AND:
					return "&&";
				case C_OR:
					return "||";
			}
			throw new ParseException(-1, "Unknown operator index.");
		}

		/// <summary>
		/// Pops the right operand first and then, for binary operators, the left one: for "8 - 3",
		/// operand1 is 3 and operand2 is 8.
		/// </summary>
		private static void ReduceOne(MStack uStack, int operatorIndex, int option) 
		{
			if (uStack.Count() < 1) 
			{
				throw new ParseException(-1, "Missing operands for " + IndexToOpt(operatorIndex) + ".");
			}

			Expression operand1 = (Expression) uStack.Pop();


			if (operatorIndex ==  C_OPERATOR || operatorIndex ==  NOT_OPERATOR || operatorIndex == N_OPERATOR) 
			{
				uStack.Push(new UnaryExpression(operatorIndex, operand1, option));
				return;
			}

			if (uStack.Count() < 1) 
			{
				throw new ParseException(-1, "Missing operands for " + IndexToOpt(operatorIndex) + ".");
			}

			Expression operand2 = (Expression) uStack.Pop();

			uStack.Push(new BinaryExpression2(operatorIndex, operand1, operand2, option));
		}

		/// <summary>
		/// Only boxed double and int count as numbers; numeric strings do not.
		/// </summary>
		protected internal static bool IsNumber(object o) 
		{
			return ((o is double) || (o is int));
		}

		protected internal static double ToNumber(object o) 
		{
			if (o is double) 
			{
				return (double)o;
			}
			else if (o is int) 
			{
				return Convert.ToDouble(o);
			}
			// Anything that isn't a number becomes NaN rather than throwing.
			return double.NaN ;
		}
	}
}
