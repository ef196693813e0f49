/*
 * Exposes a NamedReference to the engine. Assigned results are cached. An error value is reported
 * first, and a result that differs from the cached one raises NamedReferenceResultChanged on an
 * UltraWebCalcManager.
 */
using Infragistics.WebUI.CalcEngine;

namespace Infragistics.WebUI.UltraWebCalcManager
{
	#region UltraCalcNamedReferenceProxy

	internal class UltraCalcNamedReferenceProxy : UltraCalcReferenceProxyBase
	{
		private NamedReference namedReference;
		private UltraCalcValue	calcValue;

		public UltraCalcNamedReferenceProxy(IUltraCalcManager calcManager, NamedReference namedReference)
			:
			base(calcManager)
		{
			calcValue = base.Value;
			this.namedReference = namedReference;
		}

		public override string ElementName
		{
			get { return namedReference.Key; }
		}

		public override UltraCalcValue Value
		{
			get
			{
				return calcValue;
			}
			set
			{
				if (value != null)
				{
					// Error values are reported on every assignment, even when the value equals
					// the cached one.
					UltraCalcErrorValue errorValue = value.Value as UltraCalcErrorValue;
					if (errorValue != null)
					{
						namedReference.ParentCollection.CalcManager.RaiseFormulaError(this, null, errorValue, null);							
					}
				}

				// Unchanged values skip both the store and the change notification.
				if (value != calcValue)
				{
					this.calcValue = value;

					if (namedReference.ParentCollection != null)
					{
						UltraWebCalcManager calcManager = namedReference.ParentCollection.CalcManager as UltraWebCalcManager;
						
						if (calcManager != null)
						{
							calcManager.RaiseNamedReferenceResultChanged(namedReference);
						}
					}
				}
			}
		}

		/// <summary>
		/// True when a formula has been set through SetFormula. Otherwise the reference only holds
		/// assigned values.
		/// </summary>
		internal bool IsFormulaReference
		{
			get { return (Formula != null); }
		}

		public override object Context
		{
			get
			{
				return this.namedReference;
			}
		}
	}
	#endregion // UltraCalcNamedReferenceProxy

}
