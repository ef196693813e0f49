using System;
using System.Threading;
using WebReports.Api.Reports;

namespace WebReports.Api.Common
{
    /// <summary>The state a request works on: the setup config and what the session holds.</summary>
    public partial class PageInfo
    {
        public static readonly object IsApiLock = new object();
        static int sessionCounter;

        public PageInfo() : this(false, false, false) { }

        /// <param name="isApi">opened through an Api session</param>
        /// <param name="isAjax">opened by an AJAX or service request</param>
        /// <param name="isTemp">a short-lived copy that is never kept in the session</param>
        public PageInfo(bool isApi, bool isAjax, bool isTemp)
        {
            IsApi = isApi;
            IsAjax = isAjax;
            IsTemp = isTemp;
            PageInfoId = Guid.NewGuid().ToString("N");
            SessionNum = Interlocked.Increment(ref sessionCounter).ToString();
        }

        /// <summary>Process-wide: set while an Api session is being built (under IsApiLock), reset by the caller.</summary>
        public static bool IsApi { get; set; }
        public bool IsAjax { get; set; }
        public bool IsTemp { get; set; }
        public string PageInfoId { get; set; }
        public string SessionNum { get; set; }

        SetupData setupData;
        public SetupData SetupData
        {
            get { return setupData; }
            set { setupData = value; if (value != null) value.PageInfo = this; }
        }

        ReportObjectFactory reportObjectFactory;
        public ReportObjectFactory ReportObjectFactory { get { return reportObjectFactory ?? (reportObjectFactory = new ReportObjectFactory(this)); } }

        /// <summary>Loads the language dictionary of the setup's language file once (the site's Config/Languages).</summary>
        public void LoadLanguageDict()
        {
            if (LanguageDict == null)
                LanguageDict = new LanguageDictionary(SetupData == null ? null : SetupData.General.LanguageFile, System.Web.HttpContext.Current);
        }

        public string GetMnemonicFromId(string entityId)
        {
            return SetupData.Entities.GetMnemonicFromId(entityId);
        }

        /// <summary>Loads the setup config configFn from the engine folder appPath.</summary>
        public void LoadSetup(string appPath, string configFn)
        {
            SetupData = SetupData.Load(appPath, configFn);
        }

        [ThreadStatic] static PageInfo active;
        /// <summary>The page info of the running request or job on this thread (see PageInfoActive).</summary>
        public static PageInfo Active { get { return active; } internal set { active = value; } }
    }

    /// <summary>Makes a page info the thread's active one for a block: using (new PageInfoActive(pageInfo, "name")) { }.</summary>
    public partial class PageInfoActive : IDisposable
    {
        readonly PageInfo previous;

        public PageInfoActive(string name) : this(PageInfo.Active ?? new PageInfo(false, true, true), name) { }

        public PageInfoActive(PageInfo pageInfo, string name)
        {
            previous = PageInfo.Active;
            PageInfo = pageInfo;
            Name = name;
            Common.PageInfo.Active = pageInfo;
        }

        public PageInfo PageInfo { get; private set; }
        public string Name { get; private set; }

        public void Dispose()
        {
            Common.PageInfo.Active = previous;
        }
    }

    /// <summary>The session-level view of a page info that widgets and visualizations work with.</summary>
    public partial class SessionInfo
    {
        public SessionInfo(PageInfo pageInfo)
        {
            PageInfo = pageInfo;
        }

        public PageInfo PageInfo { get; private set; }
        public SetupData SetupData { get { return PageInfo.SetupData; } }
    }
}
