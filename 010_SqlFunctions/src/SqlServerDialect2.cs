/*
 * Dialect used while building SQL Server statements: a constant column that wraps a parameter
 * whose name starts with "@@" is written out as that bare name.
 */
using System;

using EvdeFen.Sql;

namespace SqlFunctions
{	
	internal sealed class SqlServerDialect2 : Dialect
	{
        public SqlServerDialect2()
	    {
	    }
	    
	    public static SqlServerDialect2 Instance = new SqlServerDialect2();

		public override string WriteTerm(SqlExpression term)
		{
			if (term is SqlConstantColumn)
			{
				SqlConstantColumn flagColumn = (SqlConstantColumn)term;
				if (flagColumn.GetExpr() is SqlValueExpression)
				{
					SqlValueExpression flagExpr = (SqlValueExpression)flagColumn.GetExpr();
					if (flagExpr.IsParameter() && flagExpr.GetParameterName().StartsWith("@@"))
					{
						return flagExpr.GetParameterName();
					}									
				}
			}
			// Every other term gets null here.
			return null;
		}
	}
}
