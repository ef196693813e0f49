using System;

namespace Infragistics.WebUI.CalcEngine
{
	/// <summary>
	/// A base class from which all formula error EventArgs classes should derive.
	/// </summary>
	public abstract class FormulaErrorBaseEventArgs : System.EventArgs
	{
		private object context;
		private UltraCalcErrorValue errVal;
		private object errDisplayVal;

		/// <summary>
		/// Protected constructor that is called from the derived classes.
		/// </summary>
		/// <param name="ctx">The context object indicated which cell the error occurred in.</param>
		/// <param name="errDisp">The display object that will be displayed in the cell.</param>
		/// <param name="val">The error value that occurred.</param>
		protected FormulaErrorBaseEventArgs( object ctx, object errDisp, UltraCalcErrorValue val ) 
		{
			// The context, display value and error value are stored as given, with no null checks,
			// so any of them may be null.
			this.context      = ctx;
			this.errDisplayVal = errDisp;
			this.errVal        = val;
		}

		/// <summary>
		/// Returns the context object associated with the source formula that which this error occurred in.
		/// </summary>
		public object Context 
		{
			get 
			{
				return this.context;
			}
		}

		/// <summary>
		/// Returns the error value representing the the error that occurred.
		/// </summary>
		public UltraCalcErrorValue ErrorValue 
		{
			get 
			{
				return this.errVal;
			}
		}

		/// <summary>
		/// Gets/sets the error display value (the value that will be displayed in the cell that caused the error) for the error.
		/// </summary>
		protected object ErrDisplay 
		{
			get 
			{
				return this.errDisplayVal;
			}
			set 
			{
				// Derived classes can replace the display value after construction; Context and
				// ErrorValue stay fixed once set.
				this.errDisplayVal = value;
			}
		}

	}

}
