/*
 * Evaluates one binary arithmetic or concatenation node over two child formulas for the current
 * row. Evaluate returns null as soon as either operand is null. CONCAT, and PLUS with a merged
 * type of code 16, join the two string forms. Every other case takes a numeric path chosen by the
 * type GetResultDataType computes and caches. EvaluateLong, EvaluateDouble and EvaluateDecimal
 * convert both values through the context's converter and apply the operator, and the caller then
 * narrows the long result for some type codes.
 */
using EvdeFen.Sql;
namespace SqlFunctions
{
	internal sealed class ArithmeticFormula : FormulaBase
	{
		private readonly IFormula left;

		private readonly IFormula right;

		private readonly SqlOperationType operation;

		/// <summary>
		/// Set on the first GetResultDataType call and then returned on every later call, whatever
		/// context is passed.
		/// </summary>
		private ResultDataType resultType;

		public ArithmeticFormula(IFormula formula1, SqlOperationType sqlExpressionType, IFormula formula2)
		{
			this.left = formula1;
			this.operation = sqlExpressionType;
			this.right = formula2;
		}

		public override object Evaluate(FormulaEvaluationContext context, IResultSet resultSet)
		{
			object obj = this.left.Evaluate(context, resultSet);
			if (obj == null)
			{
				return null;
			}
			// The right operand is evaluated only when the left one is non-null, so a null left
			// side skips any work or errors on the right side.
			object obj2 = this.right.Evaluate(context, resultSet);
			if (obj2 == null)
			{
				return null;
			}
			IValueConverter converter = context.GetConverter();
			// CONCAT always joins string forms, whatever types the two operands have.
			if (SqlOperationType.CONCAT == this.operation)
			{
				return converter.GetValueAsString(obj, "") + converter.GetValueAsString(obj2, "");
			}
			ResultDataType resultDataType = this.GetResultDataType(context);
			// Only PLUS is turned into string joining for type code 16. MINUS, MULTIPLY and the
			// other operators with that code fall through to the throw below.
			if (SqlOperationType.PLUS == this.operation && 16 == resultDataType.DataType)
			{
				return converter.GetValueAsString(obj, "") + converter.GetValueAsString(obj2, "");
			}
			// Codes listed with break and codes not listed at all both end in the same "Unable to
			// evaluate" error.
			switch (resultDataType.DataType)
			{
				case 2:
					// In an unchecked context the cast keeps only the low 8 bits, so 200 + 100 =
					// 300 comes back as 44. The short and int casts below wrap the same way.
					return (byte)this.EvaluateLong(context, obj, obj2, this.operation);
				case 3:
				case 4:
				case 5:
				case 6:
				case 9:
				case 13:
				case 14:
				case 16:
				case 17:
				case 18:
				case 19:
				case 20:
				case 22:
					break;
				case 7:
				case 21:
					return this.EvaluateDecimal(context, obj, obj2, this.operation);
				case 8:
					return this.EvaluateDouble(context, obj, obj2, this.operation);
				case 10:
					return (short)this.EvaluateLong(context, obj, obj2, this.operation);
				case 11:
					return (int)this.EvaluateLong(context, obj, obj2, this.operation);
				case 12:
					return this.EvaluateLong(context, obj, obj2, this.operation);
				case 15:
					return (float)this.EvaluateDouble(context, obj, obj2, this.operation);
				default:
					throw ErrorFactory.Create("Formula", "Unable to evaluate the expression.", new object[0]);
			}
			throw ErrorFactory.Create("Formula", "Unable to evaluate the expression.", new object[0]);
		}

		public override ResultDataType GetResultDataType(FormulaEvaluationContext context)
		{
			if (this.resultType == null)
			{
				this.resultType = this.left.GetResultDataType(context);
				ResultDataType resultDataType = this.right.GetResultDataType(context);
				// The right type replaces the left one only when it ranks earlier in
				// DataTypeRules. Equal or unranked codes keep the left type.
				if (DataTypeRules.HasHigherPrecedence(this.resultType.DataType, resultDataType.DataType))
				{
					this.resultType = resultDataType;
				}
			}
			return this.resultType;
		}

		public override bool ResultIsConstant()
		{
			// The node is constant only when both children are.
			return this.left.ResultIsConstant() && this.right.ResultIsConstant();
		}

		/// <summary>
		/// Integer division truncates toward zero, so 7 / 2 = 3 and -7 / 2 = -3. A zero divisor
		/// throws DivideByZeroException for both / and %.
		/// </summary>
		private long EvaluateLong(FormulaEvaluationContext context, object leftValue, object rightValue, SqlOperationType operation)
		{
			IValueConverter converter = context.GetConverter();
			long valueAsLong = converter.GetValueAsLong(leftValue, 0L);
			long valueAsLong2 = converter.GetValueAsLong(rightValue, 0L);
			if (SqlOperationType.PLUS == operation)
			{
				return valueAsLong2 + valueAsLong;
			}
			if (SqlOperationType.MINUS == operation)
			{
				return valueAsLong - valueAsLong2;
			}
			if (SqlOperationType.MODULUS == operation)
			{
				return valueAsLong % valueAsLong2;
			}
			if (SqlOperationType.MULTIPLY == operation)
			{
				return valueAsLong * valueAsLong2;
			}
			if (SqlOperationType.DIVIDE == operation)
			{
				return valueAsLong / valueAsLong2;
			}
			throw ErrorFactory.Create("Formula", "Unable to evaluate the expression.", new object[0]);
		}

		/// <summary>
		/// With doubles a zero divisor throws nothing: 1 / 0 gives infinity and 0 / 0 or 5 % 0
		/// gives NaN.
		/// </summary>
		private double EvaluateDouble(FormulaEvaluationContext context, object leftValue, object rightValue, SqlOperationType operation)
		{
			IValueConverter converter = context.GetConverter();
			double valueAsDouble = converter.GetValueAsDouble(leftValue, 0.0);
			double valueAsDouble2 = converter.GetValueAsDouble(rightValue, 0.0);
			if (SqlOperationType.PLUS == operation)
			{
				return valueAsDouble2 + valueAsDouble;
			}
			if (SqlOperationType.MINUS == operation)
			{
				return valueAsDouble - valueAsDouble2;
			}
			if (SqlOperationType.MODULUS == operation)
			{
				return valueAsDouble % valueAsDouble2;
			}
			if (SqlOperationType.MULTIPLY == operation)
			{
				return valueAsDouble * valueAsDouble2;
			}
			if (SqlOperationType.DIVIDE == operation)
			{
				return valueAsDouble / valueAsDouble2;
			}
			throw ErrorFactory.Create("Formula", "Unable to evaluate the expression.", new object[0]);
		}

		/// <summary>
		/// Decimal division or modulus by zero throws DivideByZeroException, and a result beyond
		/// decimal's range throws OverflowException.
		/// </summary>
		private decimal EvaluateDecimal(FormulaEvaluationContext context, object leftValue, object rightValue, SqlOperationType operation)
		{
			IValueConverter converter = context.GetConverter();
			decimal valueAsDecimal = converter.GetValueAsDecimal(leftValue, 0m);
			decimal valueAsDecimal2 = converter.GetValueAsDecimal(rightValue, 0m);
			if (SqlOperationType.PLUS == operation)
			{
				return valueAsDecimal + valueAsDecimal2;
			}
			if (SqlOperationType.MINUS == operation)
			{
				return valueAsDecimal - valueAsDecimal2;
			}
			if (SqlOperationType.MULTIPLY == operation)
			{
				return valueAsDecimal * valueAsDecimal2;
			}
			if (SqlOperationType.DIVIDE == operation)
			{
				return valueAsDecimal / valueAsDecimal2;
			}
			if (SqlOperationType.MODULUS == operation)
			{
				return valueAsDecimal % valueAsDecimal2;
			}
			throw ErrorFactory.Create("Formula", "Unable to evaluate the expression.", new object[0]);
		}
	}
}
