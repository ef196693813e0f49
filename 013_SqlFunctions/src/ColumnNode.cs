/*
 * Represents a column reference in a query expression tree, built on ExpressionNodeBase, which
 * holds the name, table, alias and evaluation state. The public constructor builds the node from a
 * SqlColumn and sets the pseudocolumn flag from the column's metadata. The copy constructor backs
 * CloneShell, so base cloning keeps the position, output index and pseudo flag. CopyFrom moves the
 * node onto another column, and AppendSql renders it as bracketed SQL text.
 */
namespace SqlFunctions
{
	using System;

	using EvdeFen.Sql;

	class ColumnNode : ExpressionNodeBase
	{
		//Constructs column from SqlExpression and SqlTable 
		public ColumnNode(SqlColumn column, ITreeNode parent, SqlTable table) : this((SqlExpression)column, column.GetValueExpr(), column.GetColumnName(), table, column.GetAlias(), (String)null, parent)
		{
			// Metadata and its info are both optional; without either, the pseudo flag keeps the
			// false value set by the base constructor.
			SqlColumnMeta meta = column.GetMetadata();

			if (meta != null)
			{
				ColumnInfo columnInfo = meta.GetInfo();

				if (columnInfo != null)
				{
					this.SetPseudo(StringHelper.EqualsIgnoreCase(columnInfo.GetExtraInfo("ISPSEUDOCOLUMN"), "true"));
				}
			}
		}

		//Constructor
		protected ColumnNode(IColumnNode other) : this(other.GetRightExpression(), other.GetLeftExpression(), other.GetText(), other.GetTable(), other.GetDisplayName(), other.GetTableAlias(), other.GetParent())
		{
			this.SetPosition(other.GetPosition());
			this.SetOutputIndex(other.GetOutputIndex());
			this.SetPseudo(other.IsPseudo());
		}

		//Constructor
		protected ColumnNode(SqlExpression expression, SqlExpression valueExpression, String text, SqlTable table, String displayName, String tableAlias, ITreeNode parent) : base(expression, valueExpression, text, table, displayName, tableAlias, parent)
		{
		}

		//Take over the slot, name and table of the given column
		public override void CopyFrom(IColumnNode other)
		{
			// Only a non-flattened source is taken over; for a flattened one the method does
			// nothing.
			Boolean notFlattened = !other.IsFlattened();

			if (!notFlattened)
			{
			}
			else {
				Boolean differentDepth = !(this.GetDepth() == other.GetDepth());

				if (!differentDepth)
				{
					// Equal depths mean both columns sit in the same slot, so the take-over is
					// reported through SelectTranslator.ThrowAmbiguousColumn instead.
					SelectTranslator.ThrowAmbiguousColumn(this.GetText(), this.GetTable());
				}

				// The other column's depth becomes this node's slot before its name and table are
				// copied; SetTable keeps the current alias if the new table has none.
				this.SetGroupIndex(other.GetDepth());
				this.SetName(other.GetText());
				this.SetTable(other.GetTable());
			}
		}

		protected override ExpressionNodeBase CloneShell()
		{
			ExpressionNodeBase result = new ColumnNode((IColumnNode)this);
			return result;
		}

		public override String ToString()
		{
			String result = "<" + this.GetText() + ":" + this.GetTable() + ":" + this.GetTableAlias() + ">";
			return result;
		}

		public override TextBuilder AppendSql(TextBuilder builder)
		{
			TextBuilder result;
			// The alias part and its dot are written only for a non-empty alias; otherwise only
			// the bracketed text is produced.
			Boolean noAlias = StringHelper.IsNullOrEmpty(this.GetTableAlias());

			if (!noAlias)
			{
				builder = ColumnNode.AppendBracketed(builder, this.GetTableAlias()).uS(".");
			}

			result = ColumnNode.AppendBracketed(builder, this.GetText());
			return result;
		}

		//Surround with []
		public static TextBuilder AppendBracketed(TextBuilder builder, String name)
		{
			// The name passes through NameResolver.h with the bracket characters before it is
			// wrapped.
			name = NameResolver.h(name, "[", "]");
			builder.uS("[").uS(name).uS("]");
			TextBuilder result = builder;
			return result;
		}
	}
}
