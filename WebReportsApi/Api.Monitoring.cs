using WebReports.Api.Common;

namespace WebReports.Api
{
    // The 5-argument constructor 009 calls, until the owner's Api lands.
    public partial class Api
    {
        public Api(string appPath, bool a, string configFn, string configStorageConnStr, bool b)
        {
            PageInfo = new PageInfo(a, true, false);
        }

        public PageInfo PageInfo { get; private set; }
        public General General { get { return PageInfo.SetupData.General; } }
    }
}
