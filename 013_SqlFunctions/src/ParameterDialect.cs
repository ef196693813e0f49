/*
 * Dialect that writes constant columns holding "@@" parameters verbatim and leaves every other
 * term to the default writer by returning null.
 */
using System;
using System.Data.Common;
using System.Data.CData.Snowflake;

using CData;
using EvdeFen.Sql;
using EvdeFen.Sql.Ex;

namespace SqlFunctions
{
	internal sealed class ParameterDialect : Dialect
	{

		#region Static Members

		public static ParameterDialect Instance = new ParameterDialect();

		#endregion


		public override string WriteTerm(SqlExpression expr)
		{
			if (expr is SqlConstantColumn)
			{
				SqlConstantColumn SqlC = (SqlConstantColumn)expr;
				if (SqlC.GetExpr() is SqlValueExpression)
				{
					SqlValueExpression valueExpression = (SqlValueExpression)SqlC.GetExpr();
					// For example, a parameter named "@@batch" is returned as "@@batch"; "@id"
					// falls through to null.
					if (valueExpression.IsParameter() && valueExpression.GetParameterName().StartsWith("@@"))
					{
						return valueExpression.GetParameterName();
					}
				}
			}
			return null;
		}

	}

}
