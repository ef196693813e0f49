/*
 * Adds a Handled flag to the control-and-value base; it stays false until a handler sets it.
 */
using System.Web.UI;

namespace Infragistics.WebUI.UltraWebCalcManager
{
	public sealed class ParseValueEventArgs : ControlValueEventArgsBase
	{
		private bool handled;

		public ParseValueEventArgs( Control control, object originalValue ) : base(control, originalValue)
		{
		}

		public bool Handled
		{
			get
			{
				return this.handled;
			}
			set
			{
				this.handled = value;
			}
		}
	}
}
