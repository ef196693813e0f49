/*
 * Base user control that keeps the PageInfo passed to Initialize and exposes it to subclasses
 * through a read-only property.
 */
using System.Web.UI;
using WebReports.Api.Common;

namespace WebReports.UI.Client
{
	public abstract class BaseCtrl : UserControl
	{
		private PageInfo pageInfo;

		public virtual void Initialize(PageInfo pageInfo)
		{
			this.pageInfo = pageInfo;
		}

		protected PageInfo PageInfo
		{
			get { return pageInfo; }
		}
	}
}
