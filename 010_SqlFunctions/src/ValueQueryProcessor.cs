/*
 * Binds parameters and applies query rewrites only when the context is not in pass-through mode.
 * It re-resolves the table when ApplyQueryRewrites returns true and never reports an
 * insert-select.
 */
using System.Data.Common;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class ValueQueryProcessor : UpdateCommand
	{
		protected internal override void ApplyRewrites()
		{
			if (!context.IsPassThrough())
			{
				BindParameters();
				if (this.ApplyQueryRewrites())
				{
					tableInfo = this.ResolveTableInfo();
				}
			}
		}

		protected internal override bool HasInsertSelect()
		{
			bool hasSelect = false;
			return hasSelect;
		}
	}
}
