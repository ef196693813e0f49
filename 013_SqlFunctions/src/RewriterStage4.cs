/*
 * Inherits RewriterStage3 unchanged, adding only a constructor that forwards the analyzer.
 */
namespace SqlFunctions
{
	internal class RewriterStage4 : RewriterStage3
	{
		public RewriterStage4( PushdownAnalyzer analyzer ) : base( analyzer )
		{
		}
	}
}
