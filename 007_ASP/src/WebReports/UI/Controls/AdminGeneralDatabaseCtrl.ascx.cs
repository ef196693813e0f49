using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using WebReports.UI.Controls;
using System.Resources;


namespace WebReports.UI.Controls
{
  public partial class AdminGeneralDatabaseCtrl : System.Web.UI.UserControl
  {
    //Constructor
    public AdminGeneralDatabaseCtrl()
    {
    }

  }
}
