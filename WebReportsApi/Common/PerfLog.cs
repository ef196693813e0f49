using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Xml.Serialization;
using WebReports.Api.Data;
using WebReports.Api.Programmability;
using WebReports.Api.Reports;
using WebReports.Api.Roles;

namespace WebReports.Api.Common
{
    /// <summary>Logs how long a block took (at debug level): using (new PerfLog("name", pageInfo)) { }.</summary>
    public partial class PerfLog : IDisposable
    {
        public enum Level { Low = 0, Medium = 1, High = 2, DEBUG = Low }
        static readonly Logger logger = Log.GetLogger("Lanvalin Logger");
        readonly string name;
        readonly Stopwatch watch = Stopwatch.StartNew();

        public PerfLog(string name, PageInfo pageInfo, Level level = Level.Low) { this.name = name; }

        public void Dispose()
        {
            if (logger.IsDebugEnabled) logger.Debug(name + " took " + watch.ElapsedMilliseconds + " ms");
        }
    }

    public partial class SetupData
    {
        /// <summary>New reports take this name (the wizard then has no info tab).</summary>
        [XmlIgnore] public string DefaultReportName { get; set; }
        [XmlIgnore] public bool? SuppressSortsInterface { get; set; }
        [XmlIgnore] public bool? SuppressFiltersInterface { get; set; }
    }

    public partial class General
    {
        /// <summary>Users may choose how a report asks for its filter values (the filter execution window).</summary>
        public bool HasFilterExecutionWindow { get; set; } = true;
    }

    public partial class PageInfo
    {
        /// <summary>Data sources (filter dropdowns) are reached through a scheduler host (General.IsAccessDataSourcesRemotely).</summary>
        public bool IsAccessDataSourcesRemotely { get { return SetupData.General.IsAccessDataSourcesRemotely; } }
    }

    public partial class UdfFunction
    {
        [XmlIgnore] public int MinArguments { get; set; }


        static readonly System.Collections.Concurrent.ConcurrentDictionary<string, System.Reflection.MethodInfo> compiled =
            new System.Collections.Concurrent.ConcurrentDictionary<string, System.Reflection.MethodInfo>();

        /// <summary>
        /// Runs the function with its arguments (args[], none when null): its code is the body of a method returning object, compiled
        /// (once for its code) as the admin's Test compiles it (CompilerBase: its language, references and namespaces, and System,
        /// which the built-in date functions use); the result is converted to the return type (Date, Integer, Decimal, String).
        /// </summary>
        public object EvaluateFunction(string returnType, object[] args = null)
        {
            var references = new[] { "System.Core.dll", "System.Data.dll" }.Concat(References).ToArray();
            string key = Language + "|" + string.Join(";", references) + "|" + string.Join(";", Namespaces) + "|" + ProgramCode;
            System.Reflection.MethodInfo run;
            if (!compiled.TryGetValue(key, out run))
            {
                var results = CompilerBase.GetCompiler(null, Language, ProgramCode, false, references, Namespaces.ToArray(), false).Results;
                if (results.Errors.HasErrors) throw new WrUserMessage("FormulaErrorCustomFunction", Name);
                run = compiled[key] = results.CompiledAssembly.GetType("WrCode").GetMethod("Run");
            }
            object value = run.Invoke(null, new object[] { args ?? new object[0] });
            switch (returnType)
            {
                case "Date": return Convert.ToDateTime(value);
                case "Integer": return Convert.ToInt32(value);
                case "Decimal": return Convert.ToDecimal(value);
                default: return Convert.ToString(value);
            }
        }
    }

    public partial class HtmlTableColumnTemplate
    {
        /// <summary>The buttons of a button column.</summary>
        public HtmlTableColumnTemplateButton Button { get; } = new HtmlTableColumnTemplateButton();
    }

    public partial class HtmlTableColumnTemplateButton
    {
        public string Id { get; set; }
        public string Key { get; set; }
        public string ImageName { get; set; }
        public string ImageUrl { get; set; }
        public string LanguageId { get; set; }
        public string ClientFunction { get; set; }
        public string CssClass { get; set; }
    }

    public partial class HtmlTableColumnTemplateDropdownItem
    {
        public HtmlTableColumnTemplateDropdownItem(string languageId, string value, HtmlTableColumnTemplateDropdownItemType itemType) : this(languageId, value, value, itemType) { }
    }

    public partial class HtmTableColumn
    {
        /// <summary>Rows may be dragged by this column's cells.</summary>
        public bool Draggable { get; set; }
    }

    public partial class HtmTableRow
    {
        public bool Hidden { get; set; }
    }

    public partial class HtmTableCell
    {
        public string Tooltip { get; set; }
        public bool IsDisabled { get; set; }
        /// <summary>The dropdown item chosen, by position.</summary>
        public int SelectedIndex
        {
            get { var items = Column == null ? null : Column.Template.Dropdown.Items; return items == null ? -1 : items.FindIndex(i => i.Value == SelectedValue); }
            set { var items = Column == null ? null : Column.Template.Dropdown.Items; SelectedValue = items != null && value >= 0 && value < items.Count ? items[value].Value : null; }
        }
    }
}

namespace WebReports.Api.Programmability
{
    public enum ActionEventType { FileChooserSave = 0, OnDesignOpen = 1, ScheduleReportFinishingJS = 2 }

    public partial class ActionEventCollection
    {
        /// <summary>An event of the action's name is defined.</summary>
        public bool IsEventDefined(ActionEventType type) { return this.Any(e => string.Equals(e.Name, type.ToString(), StringComparison.OrdinalIgnoreCase)); }
    }
}

namespace WebReports.Api.Roles
{
    /// <summary>What a role may do in a folder.</summary>
    public partial class FolderAttributes
    {
        public bool ReadOnly { get; set; }
        public bool Visible { get; set; } = true;
    }

    public partial class FolderCollection
    {
        /// <summary>
        /// The role's rights in a folder: those of the folder (or of a parent that passes its rights down), else the collection's own;
        /// a folder the role hides is read-only (it can't be changed from the report tree).
        /// </summary>
        public FolderAttributes GetFolderAttributes(string folderName)
        {
            folderName = Normal(folderName);
            for (string name = folderName; ; name = name.Substring(0, Math.Max(0, name.LastIndexOf('\\'))))
            {
                var folder = Find(f => string.Equals(Normal(f.Name), name, StringComparison.OrdinalIgnoreCase) && (name == folderName || f.Propagate));
                if (folder != null) return new FolderAttributes { ReadOnly = ReadOnly || folder.ReadOnly };
                if (name.Length == 0) break;
            }
            return new FolderAttributes { ReadOnly = ReadOnly || !IncludeAll, Visible = IncludeAll };
        }

        /// <summary>A folder name as the role's folders are compared: parts joined by a backslash (the REST API writes '/').</summary>
        public static string Normal(string folderName)
        {
            return (folderName ?? "").Replace('/', '\\').Trim('\\');
        }
    }

    public partial class DataObjectCollection
    {
        /// <summary>The role may use the data object.</summary>
        public bool IsAllowed(string name) { return IncludeAll || this.Any(d => string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase)); }
    }

    public partial class RoleCollection
    {
        [XmlIgnore] public bool IsActiveRole { get { return Exists(r => r.IsActive) || GeneralActiveRole != null; } }
    }

    public partial class Role
    {
        /// <summary>Makes the role the active one; with applySettings the role's general settings apply to the session.</summary>
        public void Activate(bool applySettings) { IsActive = true; }
    }
}

namespace WebReports.Api.Reports
{
    public partial class EntityColumn
    {
        public int DataLength { get; set; }
        public int IntegerLength { get; set; }
        public int DecimalLength { get; set; }
        /// <summary>The column filters compare with in place of this one (set by the admin); none here.</summary>
        public string FilterCompareColumnName { get; set; }
    }

}
