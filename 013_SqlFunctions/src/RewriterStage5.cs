/*
 * Inherits RewriterStage4 unchanged, adding only a constructor that forwards the analyzer.
 */
namespace SqlFunctions
{
	internal class RewriterStage5 : RewriterStage4
	{
		public RewriterStage5( PushdownAnalyzer analyzer ) : base( analyzer )
		{
		}
	}
}
