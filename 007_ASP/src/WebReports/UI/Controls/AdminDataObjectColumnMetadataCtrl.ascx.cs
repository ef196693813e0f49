using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.SessionState;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Data.Odbc;
using Infragistics.WebUI.UltraWebGrid;
using Infragistics.WebUI.UltraWebChart;
using Infragistics.WebUI.Shared;
using WebReports.FormulaParser.FormulaFieldTree;

namespace WebReports.UI.Controls
{
	/// <summary>
	///		This user control provides the capability to build metadata for a selected tabledoc, sqldoc
	///		on the Data Objects page of the report builder.
	///	</summary>
	public partial class AdminDataObjectColumnMetadataCtrl : WRUserControl
	{		
		/// <summary> 
		///		IsCompatibilityMetadataEnabled function determines if we should show extra metadata
		///		element from earlier version for backwards compatibility
		/// </summary>
		/// <returns>
		///		boolean; true if metadata should be shown; false otherwise
		/// </returns>
		public static bool IsCompatibilityMetadataEnabled()
		{
			string val = "";
			// The setting is read only while an artifact is loaded; with none, the method returns
			// false whatever the setting holds.
			Artifact artifact = PageState.GetArtifact();
			if (artifact != null)
			{
				val = Settings.Context.ChoicesProvider.GetChoice("CompatibilityMetadataEnabled");
				// Only the exact lowercase string "true" enables the metadata; null, "True" or any
				// other value leaves it off.
				if (val != null && val == "true")
					return true;
			}
			return false;
		}
	}
}
