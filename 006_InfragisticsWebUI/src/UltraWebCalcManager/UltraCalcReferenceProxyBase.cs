/*
 * Root-level reference with no parent and no children. Every Find method returns null, FindRoot
 * returns this, and AbsoluteName is "//" plus ElementName, so an element named Total becomes
 * "//Total". When a name is resolved, a root that matches ElementName, ignoring case, yields the
 * proxy itself. Any other name is delegated to the manager's GetReference. The manager passed to
 * the constructor is required.
 */
using System;
using System.Text;
using Infragistics.WebUI.Shared;
using Infragistics.WebUI.CalcEngine;


namespace Infragistics.WebUI.UltraWebCalcManager
{
	#region UltraCalcReferenceProxyBase

	internal abstract class UltraCalcReferenceProxyBase : FormulaRefBase
	{
		private IUltraCalcManager calcManager;

		internal UltraCalcReferenceProxyBase( IUltraCalcManager calcManager )
		{
			if (calcManager == null)
				throw new ArgumentException(SR.GetString("LE_Exception_20"));

			this.calcManager = calcManager;
		}
		#region IUltraCalcReference Members

		public override IUltraCalcReference FindItem(string name, int index, bool isRelative)
		{
			return null;
		}

		public override IUltraCalcReference FindItem(string name, string index)
		{
			return null;
		}

		public override IUltraCalcReference FindItem(string name)
		{
			return null;
		}

		public override IUltraCalcReference FindSummaryItem(string name)
		{
			return null;
		}

		public override IUltraCalcReference FindAll(string name)
		{
			return null;
		}

		public override RefBase BaseParent
		{
			get
			{
				return null;
			}
		}

		public override string AbsoluteName
		{
			get { return "//" + ElementName; }
		}

		#endregion // IUltraCalcReference Members

		#region Overrides

		protected override RefBase FindRoot()
		{
			return this;
		}

		public override IUltraCalcReference CreateReference(string inReference)
		{
			UltraRefParser rp = UltraRefParser.ParseReference(inReference);
			// A reference whose root names this element, in any letter case, resolves to the proxy
			// itself without a lookup.
			if (string.Compare(this.ElementName, rp.RootName, true) == 0)
			{
				return this;
			}
			IUltraCalcReference reference = this.calcManager.GetReference( inReference );
			if ( reference == null )
			{
				// An unknown name yields an error reference instead of null.
				return new UltraCalcReferenceError(inReference, "Could not find Reference");
			}
			return reference;
		}

		protected override IUltraCalcReference BuildReference(RefParser buildRP, bool forceDataRef)
		{
			// The same self-match as CreateReference, applied to the first segment of an already
			// parsed reference.
			if (String.Compare(buildRP[0].Name, this.ElementName, true) == 0)
			{
				return this;
			}
			return base.BuildReference(buildRP, forceDataRef);
		}

		/// <summary>
		/// References are returned unchanged, whatever the resolve type.
		/// </summary>
		public override IUltraCalcReference ResolveReference(IUltraCalcReference reference, ResolveReferenceType referenceType)
		{
			return reference;
		}

		#endregion
	}

	#endregion // UltraCalcReferenceProxyBase

}
