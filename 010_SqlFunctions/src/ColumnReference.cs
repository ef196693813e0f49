/*
 * Represents a plain column reference that renders as bracketed SQL, such as [alias].[name]. It is
 * cloned through a copy constructor that carries over the source's indexes and pseudo-column flag.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	/// <summary>
	/// Column generate function
	/// </summary>
	internal class ColumnReference : ColumnExpression
	{
		#region Constructor
		
		/// <summary>
		/// Passes a null table alias, so the base falls back to the table's alias. The
		/// pseudo-column flag comes from the column's metadata when it is present.
		/// </summary>
		public ColumnReference(SqlColumn column, INode parent, SqlTable table) : this((SqlExpression) column, column.GetValueExpr(), column.GetColumnName(), table, column.GetAlias(), null, parent)
		{
			SqlColumnMeta columnMeta = column.GetMetadata();
			if (columnMeta != null)
			{
				ColumnInfo mi = columnMeta.GetInfo();
				if (mi != null)
				{
					this.SetPseudoColumn(TextUtil.EqualsIgnoreCase(mi.GetExtraInfo("IsPseudoColumn"), "true"));
				}
			}
		}
		
		/// <summary>
		/// Clone this function with value.
		/// </summary>
		protected ColumnReference(ISqlQueryNode source) : this(source.GetBaseExpression(), source.GetExpressionValue(), source.GetName2(), source.GetTable2(), source.GetColumnAlias(), source.GetTableAlias(), ((INode) source).GetParent())
		{
			// SetOwnIndex forwards to the parent when the source has one, so the copy's own index
			// may stay -1.
			this.SetListIndex(source.GetListIndex());
			this.SetOwnIndex(source.GetOwnIndex());
			this.SetPseudoColumn(source.IsPseudoColumn());
		}

		protected ColumnReference(SqlExpression baseExpression, SqlExpression valueExpression, string name, SqlTable table, string columnAlias, string tableAlias, INode parent) : base(baseExpression, valueExpression, name, table, columnAlias, tableAlias, parent)
		{
		}
		#endregion

		#region ColumnReference
		
		/// <summary>
		/// Set values to clone column generate function.
		/// </summary>
		public override void CopyStateFrom(ISqlQueryNode source)
		{
			// Multi-row sources are ignored. A source with the same result index is reported as an
			// ambiguous column. Otherwise this node takes over the source's result index, name and
			// table.
			bool multiRow = source.IsMultiRow();
			if (multiRow)
			{
				return;
			}
			bool differentIndex = !(this.GetResultIndex() == source.GetResultIndex());
			if (!differentIndex)
			{
				ColumnResolver2.ThrowAmbiguousColumn(this.GetName2(), this.GetTable2());
			}
			this.SetResultIndex(source.GetResultIndex());
			this.SetName(source.GetName2());
			this.SetTable(source.GetTable2());
		}

		protected override ColumnExpression CreateInstance()
		{
			ColumnExpression copy = new ColumnReference((ISqlQueryNode) this);
			return copy;
		}

		public override string ToString()
		{
			string text = "<" + this.GetName2() + ":" + this.GetTable2() + ":" + this.GetTableAlias() + ">";
			return text;
		}
        
		/// <summary>
		/// Returns text of built query from me.
		/// </summary>
		public override SqlTextBuilder AppendTo(SqlTextBuilder builder)
		{
			SqlTextBuilder result;
			// Example: table alias t and name id produce [t].[id]; with no table alias only [id]
			// is written.
			bool noTableAlias = TextUtil.IsNullOrEmpty(this.GetTableAlias());
			if (!noTableAlias)
			{
				builder = AppendBracketed(builder, this.GetTableAlias()).Append(".");
			}
			result = AppendBracketed(builder, this.GetName2());
			return result;
		}
		
		public static SqlTextBuilder AppendBracketed(SqlTextBuilder builder, string text)
		{
			// Escapes brackets inside the text before wrapping it, so a name containing ] does not
			// end the identifier early.
			text = BracketQuoter.Escape(text, "[", "]");
			builder.Append("[").Append(text).Append("]");
			SqlTextBuilder result = builder;
			return result;
		}
		#endregion
	}
}
