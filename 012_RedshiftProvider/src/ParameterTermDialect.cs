/*
 * Lets a parameter through as a term only when it is a constant column wrapping a value expression
 * whose parameter name starts with "@@". That name is returned unchanged, and every other
 * expression gets null.
 */
namespace RedshiftProvider
{

	using EvdeFen.Sql;
	using String = System.String;
	using Exception = System.Exception;
	using IList = System.Collections.IList;

	internal sealed class ParameterTermDialect : Dialect
	{
		static public ParameterTermDialect Default = new ParameterTermDialect();

		public override string WriteTerm(SqlExpression expression)
		{
			if (expression is SqlConstantColumn)
			{
				SqlConstantColumn column = (SqlConstantColumn)expression;

				if (column.GetExpr() is SqlValueExpression)
				{
					SqlValueExpression value = (SqlValueExpression)column.GetExpr();

					if ((value != null) && (value.IsParameter()))
					{
						string parameterName = value.GetParameterName();

						// For example, "@@limit" is returned as written, while "@limit" falls
						// through to null.
						if (parameterName.StartsWith("@@"))
						{
							return (value.GetParameterName());
						}
					}
				}
			}
			return (null);
		}
	}
}
