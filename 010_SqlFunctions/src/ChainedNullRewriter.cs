/*
 * Adds only a constructor; BuildStatement is inherited from NullRewriter and always returns null.
 */
using System.Drawing.Design;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using EvdeFen;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class ChainedNullRewriter : NullRewriter
	{
		public ChainedNullRewriter(QueryTranslator translator) : base (translator)
		{
		}
	}
}
