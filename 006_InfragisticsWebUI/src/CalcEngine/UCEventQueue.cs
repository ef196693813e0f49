namespace Infragistics.WebUI.CalcEngine
{
	/// <summary>
	/// Used internally only.
	/// </summary>
	public class UCEventQueue
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public UCEventQueue( )
		{
		}		
	}
	
}
