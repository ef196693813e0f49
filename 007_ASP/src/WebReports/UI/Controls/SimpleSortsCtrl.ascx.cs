using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebReports.Database.SqlServer;
using WebReports.Api.Extensibility;
using WebReports;
using WebReports.Api.Extensibility.Database;
using WebReports.Api.Extensibility.Settings;
using WebReports.UI.Utilities;
using WebReports.Api.Models;
using WebReports.Api.Abstractions;
using WebReports.Api.Utilities.Extension;
using WebReports.Core.Designer;
using System.Data.SqlClient;
using System.Data.OleDb;
using WebReports.UI.Controls.Dialogs;


namespace WebReports.UI.Controls
{
	public partial class SimpleSortsCtrl : WebUserControl
	{
	}
}
