/*
 * Represents a parameter or constant as a column, with the expression acting as both base and
 * value, a shared marker table, and the marker as its table alias.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class ParameterReference : ColumnReference
	{
		#region Constructor
		
		internal ParameterReference(SqlValueExpression expression, INode parent, string name) : this((SqlExpression) expression, parent, name, name)
		{
		}
		
		/// <summary>
		/// The marker is passed as the explicit table alias, so it is used instead of the table's
		/// alias.
		/// </summary>
		protected ParameterReference(SqlExpression expression, INode parent, string name, string columnAlias) : base(expression, expression, name, ParameterReference.constantTable, columnAlias, ColumnExpression.ConstantMarker, parent)
		{
		}

		protected ParameterReference(ParameterReference source) : base((ISqlQueryNode) source)
		{
		}

		protected override ColumnExpression CreateInstance()
		{
			ColumnExpression copy = new ParameterReference(this);
			return copy;
		}
		#endregion

		/// <summary>
		/// A single table instance shared by every parameter reference.
		/// </summary>
		private static SqlTable constantTable = new SqlTable(ColumnExpression.ConstantMarker);
	}
}
