/*
 * Evaluates a SQL CASE expression in simple form (an operand tested for equality against each WHEN
 * value) or in searched form (each WHEN condition tested as a boolean). When the function resolved
 * by the base class is server-side, the value already computed for this column is read from the
 * result set by ordinal. Otherwise EvaluateCase returns the first matching WHEN result, the ELSE
 * result or null. A non-null result is then converted to the type GetResultDataType merges from
 * all branches, so every row gets the same type.
 */
using System;
using System.Data;
using EvdeFen.Sql;
namespace SqlFunctions
{
	internal sealed class CaseFormula : FunctionFormula
	{
		private readonly IFormula operandFormula;

		private readonly IFormula elseFormula;

		private readonly RecordList<IfFormula> whenClauses;

		private ResultDataType resultType;

		public CaseFormula(SqlFormulaColumn sqlFormulaColumn, IFormula caseOperand, RecordList<IfFormula> whenClauses, IFormula elseFormula)
			: base(sqlFormulaColumn, "CASE", null)
		{
			this.operandFormula = caseOperand;
			this.whenClauses = whenClauses;
			this.elseFormula = elseFormula;
		}

		public override object Evaluate(FormulaEvaluationContext context, IResultSet resultSet)
		{
			if (base.GetFunction(context).IsServerSideFunction())
			{
				// A null metadata result means the result set has no column for this formula,
				// which is reported using the column's alias.
				ColumnInfo metadata = context.GetMetadata(this.formulaColumn);
				if (metadata == null)
				{
					throw ErrorFactory.Create("Formula", "Unable to find the '{0}' column in the ResultSet.", new object[]
					{
						this.formulaColumn.GetAlias()
					});
				}
				return resultSet.GetValue(metadata.GetOrdinal());
			}
			else
			{
				object obj = this.EvaluateCase(context, resultSet);
				if (obj == null)
				{
					return null;
				}
				ResultDataType resultDataType = this.GetResultDataType(context);
				return context.GetConverter().GetValueAsObject(obj, resultDataType.DataType, resultDataType.Scale, null);
			}
		}

		public override ResultDataType GetResultDataType(FormulaEvaluationContext context)
		{
			if (this.resultType == null)
			{
				// The first WHEN type seeds the result, and a later one replaces it only when it
				// ranks earlier in DataTypeRules. With zero WHEN clauses resultType stays null and
				// the error below is thrown.
				for (int i = 0; i < this.whenClauses.CountItems(); i++)
				{
					ResultDataType resultDataType = this.whenClauses.GetAt(i).GetResultDataType(context);
					if (this.resultType == null || DataTypeRules.HasHigherPrecedence(this.resultType.DataType, resultDataType.DataType))
					{
						this.resultType = resultDataType;
					}
				}
				if (this.resultType == null)
				{
					throw ErrorFactory.Create("Formula", "Unable to read the WHEN expression.", new object[0]);
				}
				// The ELSE type is weighed last, against the type already merged from the WHEN
				// clauses.
				if (this.elseFormula != null)
				{
					ResultDataType resultDataType2 = this.elseFormula.GetResultDataType(context);
					if (DataTypeRules.HasHigherPrecedence(this.resultType.DataType, resultDataType2.DataType))
					{
						this.resultType = resultDataType2;
					}
				}
			}
			return this.resultType;
		}

		private object EvaluateCase(FormulaEvaluationContext context, IResultSet resultSet)
		{
			object obj;
			bool flag;
			// flag marks the simple form. An operand that evaluates to null keeps that form, so no
			// WHEN can match and the ELSE branch decides.
			if (this.operandFormula != null)
			{
				obj = this.operandFormula.Evaluate(context, resultSet);
				flag = true;
			}
			else
			{
				obj = null;
				flag = false;
			}
			if (this.whenClauses != null)
			{
				for (int i = 0; i < this.whenClauses.CountItems(); i++)
				{
					IfFormula ifFormula = this.whenClauses.GetAt(i);
					if (flag)
					{
						// In the simple form the WHEN condition holds the value to compare with,
						// and on a match only the result formula is evaluated.
						object obj2 = ifFormula.GetCondition().Evaluate(context, resultSet);
						// A null operand never equals a WHEN value, so it is not passed to the
						// comparer, which for strings compares null as an empty string.
						if (obj != null && context.GetComparer().Compare(obj, obj2, ComparisonType.EQUAL))
						{
							object result = ifFormula.GetResultFormula().Evaluate(context, resultSet);
							return result;
						}
					}
					else
					{
						// IfFormula returns the NoMatch sentinel when its condition fails. A WHEN
						// whose result is null therefore still counts as a match and returns null,
						// without falling through to later clauses.
						object obj2 = ifFormula.Evaluate(context, resultSet);
						if (!IfFormula.NoMatch.Equals(obj2))
						{
							object result = obj2;
							return result;
						}
					}
				}
			}
			if (this.elseFormula == null)
			{
				return null;
			}
			object result2 = this.elseFormula.Evaluate(context, resultSet);
			return result2;
		}
	}
}
