using System;

namespace Infragistics.WebUI.UltraWebCalcManager
{
	/// <summary>
	/// Raised when a NamedReference's calculated result changes. It carries only the reference, so
	/// handlers read the new value from its FormulaResult.
	/// </summary>
	public sealed class NamedReferenceResultChangedEventArgs : EventArgs
	{
		#region Private Variables

		private NamedReference namedReference;

		#endregion //Private Variables

		#region Constructor

		/// <summary>
		/// Constructor for the <b>NamedReferenceResultChangedEventArgs</b> class. Use this constructor to create a new object.
		/// </summary>
		/// <param name="namedReference">The NamedReference object changed.</param>
		public NamedReferenceResultChangedEventArgs(NamedReference namedReference)
		{
			// This is stored as given, so it may be null.
			this.namedReference = namedReference;
		}

		#endregion //Constructor

		#region Public Properties

		public NamedReference NamedReference
		{
			get
			{
				return this.namedReference;
			}
		}

		#endregion //Public Properties
	}
}
