/*
 * Copies an image tile's Image and ImageName between the server DashboardImageItem and the client
 * form. Save first writes the base tile fields through SaveBase, then the two strings.
 */
using WebReports.Api.Common;
using WebReports.Api.Composite.Dashboard;

namespace WebReports.UI.Client
{
  public class ClientDashboardImageItem : ClientDashboardItem
  {
    public string Image;
    public string ImageName;

    /// <summary>
    /// Both strings start empty rather than null.
    /// </summary>
    public ClientDashboardImageItem()
    {
      this.Image = "";
      this.ImageName = "";
    }

    public ClientDashboardImageItem(PageInfo pageInfo, DashboardImageItem reportImageItem)
      : base(reportImageItem)
    {
      this.Image       = reportImageItem.Image;
      this.ImageName   = reportImageItem.ImageName;
    }

    public void Save(PageInfo pageInfo, DashboardImageItem imageItem)
    {
      SaveBase(imageItem);
      imageItem.Image     = this.Image;
      imageItem.ImageName = this.ImageName;
    }
  }
}
