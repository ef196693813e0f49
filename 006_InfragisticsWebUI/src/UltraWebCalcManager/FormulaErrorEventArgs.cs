using Infragistics.WebUI.CalcEngine;
using System.Web.UI;

namespace Infragistics.WebUI.UltraWebCalcManager
{
	/// <summary>
	/// The <b>FormulaErrorEventArgs</b> for the <see cref="UltraWebCalcManager.EvaluationError"/> event.
	///</summary>
	public class FormulaErrorEventArgs : FormulaErrorBaseEventArgs
	{
		#region Private Variables

		/// <summary>
		/// Null when the erroring reference is not bound directly to a control.
		/// </summary>
		Control target = null;

		#endregion Private Variables

		#region Constructor

		/// <summary>
		/// Constructor for the <b>FormulaErrorEventArgs</b> class. Use this constructor to create a new object.
		/// </summary>
		/// <param name="context">The <see cref="NamedReference"/> object evaluated.</param>
		/// <param name="target">The control associated with the NamedReference (if directly associated with a control)</param>
		/// <param name="errorDisplayValue">The text that would be displayed if the error is handled.</param>
		/// <param name="errorValue">The <see cref="UltraCalcErrorValue"/> describing the syntax error.</param>
		public FormulaErrorEventArgs(
			object context, 
			Control target, 
			object errorDisplayValue, 
			UltraCalcErrorValue errorValue)
			: base(context, errorDisplayValue, errorValue)
		{
			// Target may be null. See the Control property.
			this.target = target;
		}
				
		#endregion Constructor

		#region Public properties

		/// <summary>
		/// Returns or sets the text to display.
		/// </summary>
		public object ErrorDisplayValue 
		{ 
			get
			{
				// This reads and writes the base display value, so a handler's assignment here
				// replaces the text shown for the error.
				return this.ErrDisplay;
			}
			set
			{
				this.ErrDisplay = value;
			}
		}

		/// <summary>
		/// The control associated with the error.
		/// </summary>
		public Control Control 
		{
			// This is null for errors that do not belong to a single control, for example a
			// NamedReference.
			get 
			{
				return this.target;
			}
		}	

		#endregion Public properties
	}
}
