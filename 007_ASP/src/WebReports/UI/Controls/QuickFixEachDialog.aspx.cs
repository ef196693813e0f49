using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;




namespace WebReports.UI.Controls
{
	public partial class QuickFixEachDialog : DialogContainer
	{
		#region main
		#region page event handlers
		#endregion
		
		#region control event handlers
		#endregion
		#endregion
	}
}
