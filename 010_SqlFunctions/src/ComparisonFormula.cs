/*
 * Evaluates a comparison to a bool for the current row. The binary form hands both values and the
 * stored ComparisonType to the context's comparer. The list form, used for IN and NOT IN,
 * evaluates list items in order and stops at the first one equal to the left value.
 */
using EvdeFen.Sql;
namespace SqlFunctions
{
	internal sealed class ComparisonFormula : FormulaBase
	{
		private readonly IFormula left;

		private readonly IFormula right;

		private readonly RecordList<IFormula> values;

		private readonly ComparisonType comparisonType;

		public ComparisonFormula(IFormula left, ComparisonType comparisonType, IFormula right)
		{
			this.left = left;
			this.comparisonType = comparisonType;
			this.right = right;
			this.values = null;
		}

		/// <summary>
		/// Pairs with IN and NOT_IN, which read values, while every other comparison type reads
		/// right.
		/// </summary>
		public ComparisonFormula(IFormula left, ComparisonType comparisonType, RecordList<IFormula> data)
		{
			this.left = left;
			this.comparisonType = comparisonType;
			this.right = null;
			this.values = data;
		}

		public override object Evaluate(FormulaEvaluationContext context, IResultSet resultSet)
		{
			// The left value is evaluated once and reused against every list item.
			object obj = this.left.Evaluate(context, resultSet);
			if (this.comparisonType != ComparisonType.IN)
			{
				if (this.comparisonType != ComparisonType.NOT_IN)
				{
					object obj2 = this.right.Evaluate(context, resultSet);
					return context.GetComparer().Compare(obj, obj2, this.comparisonType);
				}
				// NOT IN returns false at the first equal item, so an empty list gives true. IN on
				// an empty list gives false.
				for (int i = 0; i < this.values.CountItems(); i++)
				{
					if (context.GetComparer().Compare(obj, this.values.GetAt(i).Evaluate(context, resultSet), ComparisonType.EQUAL))
					{
						return false;
					}
				}
				return true;
			}
			else
			{
				for (int i = 0; i < this.values.CountItems(); i++)
				{
					if (context.GetComparer().Compare(obj, this.values.GetAt(i).Evaluate(context, resultSet), ComparisonType.EQUAL))
					{
						return true;
					}
				}
				return false;
			}
		}

		public override ResultDataType GetResultDataType(FormulaEvaluationContext context)
		{
			return ResultDataType.BOOLEAN;
		}
	}
}
