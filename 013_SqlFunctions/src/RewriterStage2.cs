/*
 * Inherits NoOpRewriter unchanged, adding only a constructor that forwards the analyzer.
 */
namespace SqlFunctions
{
	internal class RewriterStage2 : NoOpRewriter
	{
		public RewriterStage2( PushdownAnalyzer analyzer ) : base( analyzer )
		{
		}
	}
}
