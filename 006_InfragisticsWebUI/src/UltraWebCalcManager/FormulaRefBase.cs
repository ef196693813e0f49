/*
 * Base for references that carry a compiled formula. SetFormula stores it, and
 * HasFormulaSyntaxError is false whenever no formula has been set.
 */
using System.Web;
using System.Drawing.Design;
using Infragistics.WebUI.CalcEngine;

namespace Infragistics.WebUI.UltraWebCalcManager
{
	#region FormulaRefBase

	internal abstract class FormulaRefBase : RefBase
	{
		private IUltraCalcFormula _formula;

		internal FormulaRefBase()
		{
		}
		 
		#region RefBase
		internal bool HasFormulaSyntaxError
		{
			get
			{
				return (Formula != null) && Formula.HasSyntaxError;
			}
		}

		public override IUltraCalcFormula Formula 
		{
			get
			{
				return this._formula;
			}
		}

		#endregion // RefBase
    
		#region SetFormula

		internal void SetFormula(IUltraCalcFormula formula)
		{
			this._formula = formula;
		}

		#endregion // SetFormula
	}
	#endregion
}
