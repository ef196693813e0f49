/*
 * Inherits RewriterStage5 unchanged, adding only a constructor that forwards the analyzer.
 */
namespace SqlFunctions
{
	internal class RewriterStage6 : RewriterStage5
	{
		public RewriterStage6( PushdownAnalyzer analyzer ) : base( analyzer )
		{
		}
	}
}
