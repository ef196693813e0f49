/*
 * Adds only a constructor over ChainedNullRewriter, so its BuildStatement likewise returns null.
 */
using System.Drawing.Design;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using EvdeFen;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class DerivedNullRewriter : ChainedNullRewriter
	{
		public DerivedNullRewriter(QueryTranslator translator) : base (translator)
		{
		}
	}
}
