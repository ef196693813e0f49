using System.Collections;
using System.Collections.Generic;

namespace Infragistics.WebUI.UltraWebCalcManager
{
	/// <summary>
	/// A comparer class for sorting ReferenceNodes.
	/// </summary>
	internal class RefNodeComparer : IComparer
	{
		#region IComparer Members

		/// <summary>
		/// Case-insensitive order on DisplayNameResolved, so "total" and "Total" compare as equal.
		/// Any other element type fails the cast with InvalidCastException.
		/// </summary>
		public int Compare(object x, object y)
		{
			string xName = ((Infragistics.WebUI.CalcEngine.ReferenceNode)x).DisplayNameResolved;
			string yName = ((Infragistics.WebUI.CalcEngine.ReferenceNode)y).DisplayNameResolved;
			return string.Compare(xName, yName, true);
		}

		#endregion
	}

	/// <summary>
	/// A comparer class for sorting UltraCalcFunctions by Name.
	/// </summary>
	internal class FunctionComparer : IComparer
	{
		#region IComparer Members

		/// <summary>
		/// Orders functions by Name ignoring case. Both arguments must be UltraCalcFunction
		/// instances or the cast throws.
		/// </summary>
		public int Compare(object x, object y)
		{
			string xName = ((Infragistics.WebUI.CalcEngine.UltraCalcFunction)x).Name;
			string yName = ((Infragistics.WebUI.CalcEngine.UltraCalcFunction)y).Name;
			return string.Compare(xName, yName, true);
		}

		#endregion


	}
}
