/*
 * Thin RefParser subclass that adds a static parse factory and RootName, the Name of the first
 * parsed segment. UltraCalcReferenceProxyBase uses RootName to test whether a reference names the
 * proxy itself.
 */
using System.Web;
using Infragistics.WebUI.CalcEngine;
using Infragistics.WebUI.Shared;

namespace Infragistics.WebUI.UltraWebCalcManager
{
	#region UltraRefParser

	internal class UltraRefParser : RefParser
	{
		#region Constructor
		internal UltraRefParser()
		{
		}

		internal UltraRefParser(RefParser refParser)
			:
			base(refParser)
		{
		}


		internal UltraRefParser(string reference)
			:
			base(reference)
		{
		}

		#endregion // Constructor

		#region Methods

		#region Internal Methods

		internal static UltraRefParser ParseReference(string refName)
		{
			return new UltraRefParser(refName);
		}

		#endregion // Internal Methods	
    
		#endregion // Methods
		
		#region Properties

		#region Internal Properties

		/// <summary>
		/// Reads segment 0 by indexer, so the parsed reference needs at least one segment.
		/// </summary>
		internal string RootName
		{
			get
			{
				return this[0].Name;
			}
		}


		#endregion // Internal Properties

		#endregion // Properties
	}
	#endregion // UltraRefParser
}
