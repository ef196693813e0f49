/*
 * Inherits RewriterStage2 unchanged, adding only a constructor that forwards the analyzer.
 */
namespace SqlFunctions
{
	internal class RewriterStage3 : RewriterStage2
	{
		public RewriterStage3( PushdownAnalyzer analyzer ) : base( analyzer )
		{
		}
	}
}
