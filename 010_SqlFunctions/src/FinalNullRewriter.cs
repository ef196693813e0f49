/*
 * Sealed end of the null rewriter chain; its BuildStatement returns null unconditionally, as
 * NullRewriter's does.
 */
using System.Drawing.Design;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using EvdeFen;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class FinalNullRewriter : DerivedNullRewriter
	{
		public FinalNullRewriter(QueryTranslator translator) : base (translator)
		{
		}

		protected override SqlQueryStatement BuildStatement(QueryTranslator translator)
		{
			SqlQueryStatement result = null;
			return result;
		}
	}
}
