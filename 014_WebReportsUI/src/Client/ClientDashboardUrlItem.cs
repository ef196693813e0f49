/*
 * Moves a URL tile between server and client. The URL passes through RemoveScriptAttacks on both
 * load and save, so neither direction keeps the unfiltered text.
 */
using WebReports.Api.Common;
using WebReports.Api.Composite.Dashboard;

namespace WebReports.UI.Client
{
  public class ClientDashboardUrlItem : ClientDashboardItem
  {
    public string Url;

    public ClientDashboardUrlItem()
    {
      this.Url = "";
    }

    public ClientDashboardUrlItem(DashboardUrlItem reportUrlItem)
      : base(reportUrlItem)
    {
      this.Url         = Utilities.RemoveScriptAttacks(reportUrlItem.Url);
    }

    public void Save(DashboardUrlItem urlItem)
    {
      SaveBase(urlItem);
      urlItem.Url     = Utilities.RemoveScriptAttacks(this.Url);
    }
  }
}
