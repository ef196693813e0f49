using System.Collections.Generic;
using System.Diagnostics;

namespace WebReports.Api.Widgets
{
    public partial class PuppeteerWidgetRasterizer
    {
        /// <summary>The headless Chromium processes this application started to rasterize widgets.</summary>
        protected static readonly List<Process> ChromiumProcesses = new List<Process>();

        /// <summary>Ends the Chromium processes still running (on application end).</summary>
        public static void CloseChromimumProcesses()
        {
            lock (ChromiumProcesses)
            {
                foreach (Process process in ChromiumProcesses)
                {
                    try { if (!process.HasExited) process.Kill(); } catch (System.InvalidOperationException) { }
                }
                ChromiumProcesses.Clear();
            }
        }
    }
}
