/*
 * Carries a control, its original value, a desired type and a calc engine value to handlers; only
 * Value, inherited from the base, can be changed, and the other three are read-only.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Infragistics.WebUI.CalcEngine;

namespace Infragistics.WebUI.UltraWebCalcManager
{
	public sealed class FormatValueEventArgs : ControlValueEventArgsBase
	{
		private Type desiredType;
		private Infragistics.WebUI.CalcEngine.UltraCalcValue calcValue;

		public FormatValueEventArgs( Control control, object originalValue, Type desiredType, Infragistics.WebUI.CalcEngine.UltraCalcValue calcValue )
			: base( control, originalValue )
		{
			// Both are stored as given, with no null checks.
			this.desiredType = desiredType;
			this.calcValue = calcValue;
		}

		public Type DesiredType
		{
			get
			{
				return this.desiredType;
			}
		}

		public Infragistics.WebUI.CalcEngine.UltraCalcValue CalcValue
		{
			get
			{
				return this.calcValue;
			}
		}
	}
}
