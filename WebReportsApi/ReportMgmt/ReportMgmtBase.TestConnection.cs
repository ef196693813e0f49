using System.IO;
using WebReports.Api.Common;

namespace WebReports.Api.ReportMgmt
{
    public partial class ReportMgmtBase
    {
        /// <summary>Checks that the store's folder can be read; a missing one is a message to the user.</summary>
        public virtual void TestConnection()
        {
            if (!Directory.Exists(RootPath))
                throw new WrUserMessage("Folder not found: " + RootPath);
            Directory.GetFiles(RootPath);
        }
    }
}
