/*
 * Base event data pairing a required web control with a value that handlers may read and replace.
 */
using System;
using System.Web.UI;

namespace Infragistics.WebUI.UltraWebCalcManager
{
	public abstract class ControlValueEventArgsBase : EventArgs
	{
		private Control control;
		private object internalValue;

		protected ControlValueEventArgsBase( Control control, object originalValue )
		{
			// Rejecting null here means Control never returns null to a handler.
			if (control == null)
				throw new ArgumentNullException("control");
			
			this.control = control;
			this.internalValue = originalValue;
		}

		public Control Control
		{
			get
			{
				return this.control;
			}
		}

		public object Value
		{
			get
			{
				return this.internalValue;
			}
			set
			{
				this.internalValue = value;
			}
		}
	}
}
