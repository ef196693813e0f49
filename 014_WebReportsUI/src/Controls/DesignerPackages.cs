using System;
using System.Collections.Generic;
using System.Linq;

namespace WebReports.UI.Controls
{
    /// <summary>A crosstab preview for the designer: the grid's html, or only the flag that it is too big to show.</summary>
    public class CrossTabPreviewCallbackPackage
    {
        public string gridString;
        public bool isPreviewTooBig;

        public CrossTabPreviewCallbackPackage() { }
        public CrossTabPreviewCallbackPackage(string gridString) { this.gridString = gridString; }
    }

    /// <summary>What a formula filter compares as (its data type) and whether its formula turns into SQL.</summary>
    public class FormulaFilterInfo
    {
        public int dataType;
        public bool canTranslateToSql;

        public FormulaFilterInfo(int dataType, bool canTranslateToSql)
        {
            this.dataType = dataType;
            this.canTranslateToSql = canTranslateToSql;
        }
    }

    /// <summary>A dashboard filter's metadata from its items' runs, and its default values worked out.</summary>
    public class DashboardInteractiveFilterInfo
    {
        public string[] MetaData;
        public string[] DefaultValues;
    }

    /// <summary>A scheduled job asked to run now: where and when it was asked.</summary>
    public class RunScheduledJobStatus
    {
        public int hostIdx;
        public string jobId;
        public DateTime requestSent;
    }

    /// <summary>An entry of a ListContentCtrl (a div holding its content): a key, its text (or language key), help and attributes.</summary>
    public abstract class ListItemElement : System.Web.UI.HtmlControls.HtmlGenericControl
    {
        protected ListItemElement() : base("div") { }

        protected ListItemElement(string name, string key) : base("div")
        {
            if (name == null) throw new ArgumentNullException("name");
            Name = name;
            Key = key;
        }

        public string Key { get; set; }
        public string Name { get; set; }
        public string HelpKey { get; set; }
        public bool Bold { get; set; }
    }

    /// <summary>A group of a ListContentCtrl: its content panel, and its own items and groups under a heading.</summary>
    public class ListGroupItem : ListItemElement
    {
        public ListGroupItem() { }
        public ListGroupItem(string name, string key) : base(name, key) { }

        public ListContentItem GroupContent { get; set; }
        public List<ListItemElement> Items { get; } = new List<ListItemElement>();
        public List<ListGroupItem> Groups { get; } = new List<ListGroupItem>();
    }

    /// <summary>The entries of a ListContentCtrl.</summary>
    public class ListItemCollection : List<ListItemElement>
    {
        /// <summary>Removes the entry with this key, looking into groups too.</summary>
        public void DeleteListItemByKey(string key)
        {
            RemoveAll(e => e.Key == key);
            foreach (var g in this.OfType<ListGroupItem>())
            {
                g.Items.RemoveAll(e => e.Key == key);
                g.Groups.RemoveAll(e => e.Key == key);
            }
        }
    }
}

namespace WebReports.UI.Controls
{
    using System.Web.UI;

    /// <summary>Script registration called on a control (this.RegisterJavascriptResource(...)).</summary>
    public static class ControlScriptExtensions
    {
        public static void RegisterJavascriptResource(this Control ctrl, string scriptName, bool registerInPage = true) { UIUtilities.RegisterJavascriptResource(ctrl, scriptName, registerInPage); }
        public static void RegisterJavascriptResource(this Control ctrl, string[] scriptNames) { UIUtilities.RegisterJavascriptResource(ctrl, scriptNames); }
    }
}

namespace WebReports.UI.Controls
{
    /// <summary>The reply to a rename in the name dialog: the report's new client copy and its tab text.</summary>
    public class ChangeReportNameResponse
    {
        public string reportData;
        public WebReports.Api.Common.LanguageInfo languageData;
    }
}
