using log4net;
using System.ServiceProcess;
using System.Threading;
using DbHandler = WebReports.Api.SqlUtils.DbSqlHandler;
using DbObject = WebReports.Api.SqlUtils.DbObjectFactory;
using HttpUtil = WebReports.Api.Common.HttpUtil;
using Util = WebReports.Api.Common.Utilities;

namespace Monitoring
{
    partial class MonitoringService
    {
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Each timer fires once and is replaced after its run. OnStop disposes the current ones.
        /// </summary>
        private Timer ExtractionTimer;
        private Timer StatisticsTimer;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.ServiceName = "MonitoringService";
        }
    }
}
