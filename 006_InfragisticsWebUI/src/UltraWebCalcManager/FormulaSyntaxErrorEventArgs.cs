using System;
using Infragistics.WebUI.CalcEngine;

namespace Infragistics.WebUI.UltraWebCalcManager
{
	/// <summary>
	/// The <b>FormulaSyntaxErrorEventArgs</b> class for the <see cref="UltraWebCalcManager.FormulaSyntaxError"/> event.
	///</summary>
	public class FormulaSyntaxErrorEventArgs : FormulaErrorEventArgsBase
	{
		/// <summary>
		/// Returns or sets a boolean value determining whether to display the default error message.
		/// </summary>
		private bool displayErrorMessage = true;

		/// <summary>
		/// Constructor for the <b>FormulaSyntaxErrorEventArgs</b> class. Use this constructor to create a new object.
		/// </summary>
		/// <param name="context">The object that has a syntax error. This will typically be an object that implements the 
		/// <see cref="IFormulaProvider"/> interface
		/// evaluated.</param>
		/// <param name="errorDisplayText">Default error text displayed in the cell for replacement.</param>
		/// <param name="displayErrorMessage">Boolean describing whether or not to display default error text.</param>
		public FormulaSyntaxErrorEventArgs( object context, string errorDisplayText, bool displayErrorMessage )
			: base( context, errorDisplayText )
		{
			// Handlers can turn this off through DisplayErrorMessage to suppress the default error
			// text.
			this.displayErrorMessage = displayErrorMessage;
		}

		/// <summary>
		/// Boolean value determining whether to display the default error message.
		/// </summary>
		public bool DisplayErrorMessage 
		{ 
			// When this is false, the default syntax error text is not shown, and the handler is
			// expected to deal with the display itself.
			get 
			{
				return this.displayErrorMessage;
			}
			// Setting this after the event has returned has no effect, because it is only read
			// once the handlers have finished.
			set 
			{
				this.displayErrorMessage = value;
			}
		}
	}
}
