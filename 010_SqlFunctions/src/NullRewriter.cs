/*
 * Turns off the inherited LimitOffsetRewriter logic: BuildStatement returns null for every
 * statement.
 */
using System.Drawing.Design;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using EvdeFen;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class NullRewriter : LimitOffsetRewriter
	{
		public NullRewriter(QueryTranslator translator) : base (translator)
		{
		}

		protected override SqlQueryStatement BuildStatement(QueryTranslator translator)
		{
			SqlQueryStatement result = null;
			return result;
		}
	}
}
