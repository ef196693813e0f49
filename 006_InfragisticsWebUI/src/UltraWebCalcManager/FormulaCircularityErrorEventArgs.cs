using System;
using Infragistics.WebUI.CalcEngine;

namespace Infragistics.WebUI.UltraWebCalcManager
{
	/// <summary>
	/// The <b>FormulaCircularityErrorEventArgs</b> class for the <see cref="UltraWebCalcManager.FormulaCircularityError"/> event.
	///</summary>
	public class FormulaCircularityErrorEventArgs : FormulaErrorEventArgsBase
	{
		/// <summary>
		/// Returns or sets a boolean value determining whether to display the default error message.
		/// </summary>
		private bool displayErrorMessage = true;

		/// <summary>
		/// Constructor for the <b>FormulaCircularityErrorEventArgs</b> class. Use this constructor to create a new object.
		/// </summary>
		/// <param name="context">The object that has a circularity error. This will typically be an object that implements the 
		/// <see cref="IFormulaProvider"/> interface
		/// evaluated.</param>
		/// <param name="errorDisplayText">Default error text displayed in the cell for replacement.</param>
		/// <param name="displayErrorMessage">Boolean describing whether or not to display default error text.</param>
		public FormulaCircularityErrorEventArgs( object context, string errorDisplayText, bool displayErrorMessage )
			: base( context, errorDisplayText )
		{
			// This is the initial state. Handlers may change it through DisplayErrorMessage to
			// suppress the default circularity text.
			this.displayErrorMessage = displayErrorMessage;
		}

		/// <summary>
		/// Boolean value determining whether to display the default error message.
		/// </summary>
		public bool DisplayErrorMessage 
		{ 
			// When this is false, the default circularity error text is not shown.
			get 
			{
				return this.displayErrorMessage;
			}
			// This is read once the event handlers have returned.
			set 
			{
				this.displayErrorMessage = value;
			}
		}
	}
}
