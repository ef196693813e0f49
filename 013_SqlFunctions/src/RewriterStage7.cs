/*
 * Sealed, and inherits RewriterStage6 unchanged apart from forwarding the analyzer.
 */
namespace SqlFunctions
{
	internal sealed class RewriterStage7 : RewriterStage6
	{
		public RewriterStage7( PushdownAnalyzer analyzer ) : base( analyzer )
		{
		}
	}
}
