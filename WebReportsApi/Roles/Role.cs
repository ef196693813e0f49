using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace WebReports.Api.Roles
{
    /// <summary>
    /// A role's own settings over the general ones (General reads them in place of its own while the role is active). A setting
    /// left null (its *Str form) is not set by the role; a DbTimeout of 0 neither (the admin's role screen writes 0 for none).
    /// </summary>
    public partial class RoleGeneral
    {
        public string AllowExpressViewLiveEditStr { get; set; }
        [XmlIgnore] public bool AllowExpressViewLiveEdit { get { return Bool(AllowExpressViewLiveEditStr); } set { AllowExpressViewLiveEditStr = value.ToString(); } }
        public string AllowReportCustomSQLObjectsStr { get; set; }
        [XmlIgnore] public bool AllowReportCustomSQLObjects { get { return Bool(AllowReportCustomSQLObjectsStr); } set { AllowReportCustomSQLObjectsStr = value.ToString(); } }
        public string ShowAdvancedReportsStr { get; set; }
        [XmlIgnore] public bool ShowAdvancedReports { get { return Bool(ShowAdvancedReportsStr); } set { ShowAdvancedReportsStr = value.ToString(); } }
        public string ShowChainedReportsStr { get; set; }
        [XmlIgnore] public bool ShowChainedReports { get { return Bool(ShowChainedReportsStr); } set { ShowChainedReportsStr = value.ToString(); } }
        public string ShowCrosstabReportsStr { get; set; }
        [XmlIgnore] public bool ShowCrosstabReports { get { return Bool(ShowCrosstabReportsStr); } set { ShowCrosstabReportsStr = value.ToString(); } }
        public string ShowCrosstabWizardStr { get; set; }
        [XmlIgnore] public bool ShowCrosstabWizard { get { return Bool(ShowCrosstabWizardStr); } set { ShowCrosstabWizardStr = value.ToString(); } }
        public string ShowDashboardNewVisualizationButtonStr { get; set; }
        [XmlIgnore] public bool ShowDashboardNewVisualizationButton { get { return Bool(ShowDashboardNewVisualizationButtonStr); } set { ShowDashboardNewVisualizationButtonStr = value.ToString(); } }
        public string ShowDashboardReportsStr { get; set; }
        [XmlIgnore] public bool ShowDashboardReports { get { return Bool(ShowDashboardReportsStr); } set { ShowDashboardReportsStr = value.ToString(); } }
        public string ShowExpressReportsStr { get; set; }
        [XmlIgnore] public bool ShowExpressReports { get { return Bool(ShowExpressReportsStr); } set { ShowExpressReportsStr = value.ToString(); } }
        public string ShowExpressReportsFormulaButtonStr { get; set; }
        [XmlIgnore] public bool ShowExpressReportsFormulaButton { get { return Bool(ShowExpressReportsFormulaButtonStr); } set { ShowExpressReportsFormulaButtonStr = value.ToString(); } }
        public string ShowExpressReportsGroupingStr { get; set; }
        [XmlIgnore] public bool ShowExpressReportsGrouping { get { return Bool(ShowExpressReportsGroupingStr); } set { ShowExpressReportsGroupingStr = value.ToString(); } }
        public string ShowExpressReportsStylingToolbarStr { get; set; }
        [XmlIgnore] public bool ShowExpressReportsStylingToolbar { get { return Bool(ShowExpressReportsStylingToolbarStr); } set { ShowExpressReportsStylingToolbarStr = value.ToString(); } }
        public string ShowExpressReportsThemesStr { get; set; }
        [XmlIgnore] public bool ShowExpressReportsThemes { get { return Bool(ShowExpressReportsThemesStr); } set { ShowExpressReportsThemesStr = value.ToString(); } }
        public string ShowGridStr { get; set; }
        [XmlIgnore] public bool ShowGrid { get { return Bool(ShowGridStr); } set { ShowGridStr = value.ToString(); } }
        public string ShowScheduleReportsStr { get; set; }
        [XmlIgnore] public bool ShowScheduleReports { get { return Bool(ShowScheduleReportsStr); } set { ShowScheduleReportsStr = value.ToString(); } }
        public string ShowScheduleReportsEmailStr { get; set; }
        [XmlIgnore] public bool ShowScheduleReportsEmail { get { return Bool(ShowScheduleReportsEmailStr); } set { ShowScheduleReportsEmailStr = value.ToString(); } }
        public string ShowScheduleReportsManagerStr { get; set; }
        [XmlIgnore] public bool ShowScheduleReportsManager { get { return Bool(ShowScheduleReportsManagerStr); } set { ShowScheduleReportsManagerStr = value.ToString(); } }
        public string ReadFilterValuesStr { get; set; }
        [XmlIgnore] public bool ReadFilterValues { get { return Bool(ReadFilterValuesStr); } set { ReadFilterValuesStr = value.ToString(); } }
        public string ShowExpressViewStr { get; set; }
        [XmlIgnore] public bool ShowExpressViews { get { return Bool(ShowExpressViewStr); } set { ShowExpressViewStr = value.ToString(); } }
        public string DbTimeoutStr { get; set; }
        [XmlIgnore] public int DbTimeout { get { return string.IsNullOrEmpty(DbTimeoutStr) ? default(int) : int.Parse(DbTimeoutStr); } set { DbTimeoutStr = value == 0 ? null : value.ToString(); } }
        public string CacheVisibilityLevelStr { get; set; }
        [XmlIgnore] public wrCacheVisibility CacheVisibilityLevel { get { return string.IsNullOrEmpty(CacheVisibilityLevelStr) ? default(wrCacheVisibility) : (wrCacheVisibility)Enum.Parse(typeof(wrCacheVisibility), CacheVisibilityLevelStr, true); } set { CacheVisibilityLevelStr = value.ToString(); } }
        public string ScheduleManagerViewLevelStr { get; set; }
        [XmlIgnore] public wrScheduleManagerViewLevel ScheduleManagerViewLevel { get { return string.IsNullOrEmpty(ScheduleManagerViewLevelStr) ? default(wrScheduleManagerViewLevel) : (wrScheduleManagerViewLevel)Enum.Parse(typeof(wrScheduleManagerViewLevel), ScheduleManagerViewLevelStr, true); } set { ScheduleManagerViewLevelStr = value.ToString(); } }
        public string ReportPath { get; set; }
        public string DateFormat { get; set; }
        public string TimeFormat { get; set; }
        public string DateTimeFormat { get; set; }
        public string SeparatorSymbol { get; set; }
        public string CurrencySymbol { get; set; }
        public string DecimalSymbol { get; set; }
        public string LanguageFile { get; set; }
        public decimal? ServerTimeZoneOffset { get; set; }

        static bool Bool(string s) { return !string.IsNullOrEmpty(s) && bool.Parse(s); }
    }

    /// <summary>A report folder a role may see.</summary>
    public partial class Folder
    {
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public bool ReadOnly { get; set; }
        /// <summary>The folder's subfolders are included as well.</summary>
        [XmlAttribute] public bool Propagate { get; set; }
    }

    public partial class FolderCollection : List<Folder>
    {
        [XmlIgnore] public bool IncludeAll { get; set; } = true;
        [XmlIgnore] public bool ReadOnly { get; set; }
        [XmlIgnore] public bool AllowManagement { get; set; } = true;
        /// <summary>Adds a new folder.</summary>
        public Folder NewFolder() { var f = new Folder(); Add(f); return f; }
    }

    /// <summary>A data object a role may use.</summary>
    public partial class DataObject
    {
        [XmlAttribute] public string Name { get; set; }
    }

    public partial class DataObjectCollection : List<DataObject>
    {
        [XmlIgnore] public bool IncludeAll { get; set; } = true;
        /// <summary>Adds a new data object.</summary>
        public DataObject NewDataObject() { var d = new DataObject(); Add(d); return d; }
    }

    /// <summary>A row filter a role puts on a data object.</summary>
    public partial class DataObjectRow
    {
        [XmlAttribute] public string ObjectName { get; set; }
        public string FilterString { get; set; }
    }

    public partial class DataObjectRowCollection : List<DataObjectRow>
    {
        /// <summary>Adds a new row filter.</summary>
        public DataObjectRow NewDataObjectRow() { var r = new DataObjectRow(); Add(r); return r; }
    }

    /// <summary>What a role may see: folders, data objects and the rows of them.</summary>
    public partial class RoleSecurity
    {
        public FolderCollection Folders { get; set; } = new FolderCollection();
        public DataObjectCollection DataObjects { get; set; } = new DataObjectCollection();
        public DataObjectRowCollection DataObjectRows { get; set; } = new DataObjectRowCollection();

        // The collections' own flags (XmlSerializer writes only a list's items); read after the lists.
        public bool FoldersIncludeAll { get { return Folders.IncludeAll; } set { Folders.IncludeAll = value; } }
        public bool FoldersReadOnly { get { return Folders.ReadOnly; } set { Folders.ReadOnly = value; } }
        public bool FoldersAllowManagement { get { return Folders.AllowManagement; } set { Folders.AllowManagement = value; } }
        public bool DataObjectsIncludeAll { get { return DataObjects.IncludeAll; } set { DataObjects.IncludeAll = value; } }
    }

    /// <summary>A role of a setup: its settings over the general ones and its security.</summary>
    public partial class Role
    {
        public Role() { }

        public Role(string id) { Id = id; }

        [XmlAttribute] public string Id { get; set; }
        [XmlAttribute] public bool IsActive { get; set; }
        public RoleGeneral General { get; set; } = new RoleGeneral();
        public RoleSecurity Security { get; set; } = new RoleSecurity();

        /// <summary>Makes the role apply to the session.</summary>
        public void Activate() { IsActive = true; }
    }

    public partial class RoleCollection : List<Role>
    {
        public Role GetRole(string id, bool ignoreCase = true)
        {
            return Find(r => string.Equals(r.Id, id, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal));
        }

        /// <summary>Adds a new role; with a null id it gets the next free "Rolewith a null id it gets the next free "Role n"lt;nwith a null id it gets the next free "Role n"gt;".</summary>
        public Role NewRole(string id)
        {
            if (id == null)
                for (int n = Count + 1; GetRole(id = "Role" + n) != null; n++) { }
            var role = new Role(id);
            Add(role);
            return role;
        }

        /// <summary>The session's active role, else the general active role; without one, a role that restricts nothing.</summary>
        [XmlIgnore] public Role ActiveRole { get { return Find(r => r.IsActive) ?? GeneralActiveRole ?? (unrestricted ?? (unrestricted = new Role())); } }
        /// <summary>The role General.ActiveRoleId names (set by SetupData.Roles; none in the admin console), or null.</summary>
        [XmlIgnore] public string GeneralActiveRoleId { get; set; }
        Role GeneralActiveRole { get { return string.IsNullOrEmpty(GeneralActiveRoleId) ? null : GetRole(GeneralActiveRoleId); } }
        Role unrestricted;

        public void Deactivate()
        {
            ForEach(r => r.IsActive = false);
        }

        public string GetXML()
        {
            var sw = new StringWriter();
            new XmlSerializer(typeof(RoleCollection), new XmlRootAttribute("Roles")).Serialize(sw, this);
            return sw.ToString();
        }
    }
}
