using WebReports.Api;
using WebReports.Api.Common;
using WebReports.UI.Client;

namespace WebReports.UI.Controls
{
    /// <summary>
    /// What BaseDesignCtrl.LoadCallback uses of the ExpressView designer until ExpressViewDesignCtrl.aspx.cs joins
    /// the build: the control type and its read-only switch. Drop this file when that one compiles.
    /// </summary>
    public partial class ExpressViewDesignCtrl : BaseDesignCtrl
    {
        private bool forceReadOnly = false;

        /// <summary>True when read-only mode is forced or when the API action only allows viewing.</summary>
        public bool ReadOnlyMode
        {
            get { return forceReadOnly || PageInfo.SetupData.ApiAction == wrApiAction.View; }
            set { forceReadOnly = value; }
        }
    }
}
