using System.Web.UI;
using System.Web.UI.HtmlControls;
using UserControl = System.Web.UI.UserControl;

namespace WebReports.UI.Controls
{
	/// <summary>
	/// A modal dialog containing a FilterValuesCtrl
	/// </summary>	
	public class FilterValuesDialog : UserControl
	{
		/// <summary>
		/// The field names match the markup IDs, which is how the page binds these fields to its
		/// controls.
		/// </summary>
		protected HtmlGenericControl MainDiv;
		protected FilterValuesCtrl FilterValuesCtrl;
	}
} 
