/*
 * Carries an express-view dashboard tile between the server item and a client-side copy, field by
 * field in both directions. The loading constructor copies the settings from a
 * DashboardExpressViewItem and builds the nested ClientExpressView only when the server item has
 * one. Save writes the base tile fields through SaveBase, then the settings, and replaces the
 * server ExpressView with a new one filled from the client copy.
 */
using WebReports.Api.Common;
using WebReports.Api.Composite.Dashboard;

namespace WebReports.UI.Client
{
  public class ClientDashboardExpressViewItem : ClientDashboardItem
  {
    public string ReportName;
    public string UdfData;
    public bool IsReadOnly;
    public bool AllowSearching;
    public bool IsLocked;
    public int ReloadInterval;
    public DashboardExpressViewTileState TileState;

    public ClientExpressView ExpressView;

    /// <summary>
    /// Parameterless construction starts the two strings empty rather than null; every other field
    /// keeps its type default and ExpressView stays null.
    /// </summary>
    public ClientDashboardExpressViewItem()
    {
      this.ReportName    = "";
      this.UdfData = "";
    }

    public ClientDashboardExpressViewItem(PageInfo pageInfo, DashboardExpressViewItem expressViewItem, DashboardReport dashboardReport)
      : base(expressViewItem)
    {
      this.ReportName        = expressViewItem.ReportName;
      this.UdfData = expressViewItem.UdfData;
      this.IsReadOnly        = expressViewItem.IsReadOnly;
      this.IsLocked          = expressViewItem.IsLocked;
      this.AllowSearching    = expressViewItem.AllowSearching;
      this.ReloadInterval    = expressViewItem.ReloadInterval;
      this.TileState         = expressViewItem.TileState;

      if (expressViewItem.ExpressView != null)
        this.ExpressView = ClientExpressView.Load(pageInfo, expressViewItem.ExpressView);
    }

    public void Save(PageInfo pageInfo, DashboardExpressViewItem EVItem)
    {
      SaveBase(EVItem);
      EVItem.ReportName     = this.ReportName;
      EVItem.UdfData = this.UdfData;
      EVItem.IsLocked       = this.IsLocked;
      EVItem.AllowSearching = this.AllowSearching;
      EVItem.ReloadInterval = this.ReloadInterval;
      EVItem.IsReadOnly     = this.IsReadOnly;
      EVItem.TileState      = this.TileState;

      // With no client ExpressView the server item's existing ExpressView is left as it is;
      // otherwise a fresh one is created, so nothing from the old one carries over.
      if (this.ExpressView != null)
      {
        EVItem.ExpressView = new Api.ExpressView.ExpressView(pageInfo);
        ExpressView.Save(pageInfo, EVItem.ExpressView);
      }
    }
  }
}
