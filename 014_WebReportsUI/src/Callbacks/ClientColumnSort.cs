/*
 * Carries a column index and a sort direction as two public fields, with no behavior of its own.
 */
using System.Web.UI.HtmlControls;
using WebReports.Api.Common;
using WebReports.Api.Reports;
using WebReports.Api.Widgets;
using WebReports.Ajax;
using WebReports.UI.Client;

namespace WebReports.UI.Callbacks
{
  public class ClientColumnSort
  {
    public int Index;
    public bool IsAscending;
  }
}
