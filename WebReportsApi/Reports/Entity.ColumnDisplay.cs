using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using WebReports.Api.Common;
using WebReports.Api.ReportMgmt;

namespace WebReports.Api.Reports
{
    public partial class Entity
    {
        /// <summary>Which of a data object's columns a designer window lists.</summary>
        public enum ColumnTypeFilter { None = 0, Base = 1, Visible = 2, Filter = 3, DynamicFilter = 4, Sort = 5, Both = 6 }

        /// <summary>Colour the designers mark the data object's fields with.</summary>
        [System.Xml.Serialization.XmlIgnore] public System.Drawing.Color Color { get; set; } = System.Drawing.Color.Black;
        /// <summary>Filters on the data object's columns may offer a dropdown of values (the data source is read for them).</summary>
        [System.Xml.Serialization.XmlIgnore] public bool CanFilterDropdown { get { return ObjectType != "procedure" && ObjectType != "function"; } }

        /// <summary>The columns the admin has not hidden, as the designers list them: ColumnName, Alias, DataType.</summary>
        public DataTable GetDataSourceForDisplay(ColumnTypeFilter filter)
        {
            var table = new DataTable();
            table.Columns.Add("ColumnName"); table.Columns.Add("Alias"); table.Columns.Add("DataType", typeof(int));
            foreach (var c in Columns)
            {
                var meta = ColumnMetadatas.GetMetadata(c.ActualName, false);
                table.Rows.Add(c.ActualName, meta != null && !string.IsNullOrEmpty(meta.MnemonicName) ? meta.MnemonicName : c.Name, (int)c.DataTypeEnum);
            }
            return table;
        }

        public int GetRowCountForDisplay(ColumnTypeFilter filter) { return Columns.Count(c => IsVisibleColumn(c.ActualName, false, filter)); }

        /// <summary>The column shows in the designers unless the admin hid it.</summary>
        public bool IsVisibleColumn(string columnName, bool forExecution, ColumnTypeFilter filter)
        {
            var meta = ColumnMetadatas.GetMetadata(columnName, false);
            return meta == null || meta.IsVisible != ConditionalBoolean.False;
        }

        /// <summary>The report may drop the data object: none of its cells, filters or sorts names it.</summary>
        public bool IsRemoveable(PageInfo pageInfo)
        {
            var report = pageInfo == null ? null : pageInfo.Report;
            return report == null || !Execute.ReportQuery.GetReportFields(report).Any(f => Utilities.GetEntityName(f).Equals(Name, StringComparison.OrdinalIgnoreCase));
        }
    }

    public partial class EntityColumn
    {
        public EntityColumn() { }

        /// <summary>A column as a designer list row (GetDataSourceForDisplay) gives it.</summary>
        public EntityColumn(PageInfo pageInfo, string entityName, DataRow row)
        {
            ActualName = (string)row["ColumnName"];
            Name = (string)row["Alias"];
            DataTypeEnum = (DataType)(int)row["DataType"];
            ColumnData = entityName + "." + Name;
        }


        /// <summary>The client's name of a data type (string, date, number, ...).</summary>
        public static string GetDataType(int formatDataType)
        {
            switch ((DataType)formatDataType)
            {
                case DataType.Date: case DataType.DateTime: return "date";
                case DataType.Time: return "time";
                case DataType.Integer: case DataType.Int64: case DataType.Numeric: case DataType.Float: case DataType.Decimal: case DataType.Double: case DataType.Currency: return "number";
                case DataType.Boolean: return "bit";
                case DataType.Image: return "image";
            }
            return "string";
        }
    }

    public partial class EntityColumnMetadataCollection
    {
        public EntityColumnMetadata GetMetadata(string columnName) { return GetMetadata(columnName, false); }

        public string GetColumnDescription(string columnName)
        {
            var m = GetMetadata(columnName, false);
            return m == null ? "" : m.ColumnDescription;
        }
    }

    public partial class KeyColumn
    {
        /// <summary>The key as Entity.Column.</summary>
        [System.Xml.Serialization.XmlIgnore] public string FullKeyName
        {
            get { return EntityName + "." + KeyName; }
            set { int dot = (value ?? "").IndexOf('.'); if (dot > 0) { EntityName = value.Substring(0, dot); KeyName = value.Substring(dot + 1); } }
        }
    }

    public partial class ReportEntityCollection
    {
        /// <summary>The data objects by name.</summary>
        public List<Entity> Sorted { get { return this.OrderBy(e => e.Name, StringComparer.OrdinalIgnoreCase).ToList(); } }

        /// <summary>The one category all the data objects share; null when they differ.</summary>
        public string GetSingleCategory()
        {
            var categories = this.Select(e => e.Category ?? "").Distinct().ToList();
            return categories.Count == 1 ? categories[0] : null;
        }
    }

    public partial class EntityJoinObjectManager
    {
        /// <summary>Names of the data objects a join links to this one.</summary>
        public List<string> GetJoinedEntityNames(string name)
        {
            return this.Where(j => j.EntityFromName == name || j.EntityToName == name)
                .Select(j => j.EntityFromName == name ? j.EntityToName : j.EntityFromName).Distinct().ToList();
        }
    }

    public partial class Filter
    {
        /// <summary>The data objects the filter's field or formula names.</summary>
        public List<Entity> Entities
        {
            get
            {
                var names = IsFormula ? Formula.Fields.Select(Utilities.GetEntityName).Distinct() : EntityNames;
                var setup = pageInfo == null ? null : pageInfo.SetupData;
                return setup == null ? new List<Entity>() : names.Select(n => setup.Entities.GetEntity(n)).Where(e => e != null).ToList();
            }
        }

        /// <summary>A copy of another filter (its field, operator, values and grouping).</summary>
        public Filter(PageInfo pageInfo, Filter other) : this(pageInfo, other.DataType)
        {
            FilterText = other.FilterText; Operator = other.Operator; Values = new List<string>(other.Values); Prompt = other.Prompt;
            AndFlag = other.AndFlag; GroupStartCnt = other.GroupStartCnt; GroupEndCnt = other.GroupEndCnt; Title = other.Title; ReportFilterIndex = other.ReportFilterIndex;
        }

        /// <summary>The values as the filter grid shows them (comma separated).</summary>
        public string FilterGridValue(DataValue.ValueType type) { return string.Join(",", Values); }

        /// <summary>A formula filter made of fields, numbers and arithmetic runs in SQL (a function, the formula's or the admin's, does not).</summary>
        public bool CanTranslateFormulaToSql() { return IsFormula && !Formula.HasSyntaxError && Regex.IsMatch(FilterText.Substring(1), @"^([\s\d\.\+\-\*/\(\)]|\[[^\[\]]+\]|\{[^{}]+\})*$"); }

        /// <summary>Compiles the formula of the filter's text (none for a field filter).</summary>
        public void CreateFormula()
        {
            formulaText = FilterText;
            formula = IsFormula ? new CellFormula(FilterText.Substring(1)) : null;
        }
    }

    public partial class DataValue
    {
        /// <summary>Which form of a value: as stored, as run, as shown.</summary>
        public enum ValueType { Stored = 0, Execute = 1, Display = 2, Design = Stored, String = Stored, vtString = Stored, vtUndefined = Stored, Formatted = Display, Value = Stored }

        /// <summary>A value of the filter's data type.</summary>
        public DataValue(PageInfo pageInfo, Filter filter) : this(pageInfo, filter.DataType) { }

        /// <summary>Takes a value as the user typed it (in the session's culture).</summary>
        public void SetUIValue(string value) { FormattedDataValue = value; }
    }

    public partial class ReportFilterCollection
    {
        public partial class EditCtrlDropDownReturnValue
        {
            public EditCtrlDropDownReturnValue(List<EditCtrlValue> values, bool? canPage) : this(values) { CanPage = canPage; }
            /// <summary>More values follow (a procedure's dropdown pages); null when it cannot tell.</summary>
            public bool? CanPage { get; set; }
            public List<EditCtrlValue> EditCtrlValues { get { return Values; } }
        }

        /// <summary>
        /// The values a filter's dropdown offers: the distinct values of the field of the filter at dropdownIdx in the dialog's
        /// filter string (as DelimitedString writes it), under the filters before it, from editValue on as direction and searchMode ask,
        /// read from its data object (through the scheduler host when data sources are reached remotely); the lookup
        /// ReportFiltersGroupTabCtrl builds from the same arguments. sqlGenerationOnly: the data object throws its statements.
        /// </summary>
        public static EditCtrlDropDownReturnValue GetDropdownValues(PageInfo pageInfo, string filterDelimitedString, string dataTypeDelimitedString, int dropdownIdx,
            string editValue, DropDownValueSearchDirection direction, bool sqlGenerationOnly, wrReportFilterSearchMode searchMode)
        {
            ReportFilterCollection filters = new ReportFilterCollection(pageInfo);
            filters.DelimitedString = filterDelimitedString;
            filters.DataTypeDelimitedString = dataTypeDelimitedString;
            Filter filterToDrop = filters[dropdownIdx];
            filters.RemoveAllAfter(dropdownIdx);
            filters.Remove(filterToDrop);

            DataTable resultTable;
            if (pageInfo.IsAccessDataSourcesRemotely)
            {
                resultTable = new Scheduler.ReportScheduler(pageInfo)
                    .GetFilterDropdownData(filterToDrop.FilterText, editValue, filterToDrop.DataType, filters, direction, searchMode);
            }
            else
            {
                Data.DataObjectBase dataObject = Data.DataObjectBase.GetDataObject(pageInfo, filterToDrop.Entities[0], false, true);
                dataObject.IsSqlGenerationOnly = sqlGenerationOnly;
                dataObject.Filters.Copy(filters);
                resultTable = dataObject.GetDropdownData(filterToDrop.FilterText, editValue, filterToDrop.DataType, direction, searchMode);
            }

            // the table's values are distinct already
            var values = resultTable.Rows.Cast<DataRow>().Select(r => new EditCtrlValue { Value = r[0].ToString(), Title = r[0].ToString() }).ToList();
            return new EditCtrlDropDownReturnValue(values, values.Count >= 100);
        }
    }

    public partial class Report
    {
        /// <summary>The report's data objects and the setup's.</summary>
        public EntityCollection AllEntities
        {
            get { var all = new EntityCollection(); all.AddRange(Entities); if (pageInfo != null && pageInfo.SetupData != null) all.AddRange(pageInfo.SetupData.Entities.Where(e => Entities.GetEntity(e.Name) == null)); return all; }
        }

        /// <summary>The parameter values of a run (made from the setup's and the report's when first read).</summary>
        public ParameterCollection ExecParameters { get { if (execParameters == null) CreateExecParameters(); return execParameters; } set { execParameters = value; } }
        ParameterCollection execParameters;
        public void CreateExecParameters()
        {
            ExecParameters = new ParameterCollection();
            if (pageInfo != null && pageInfo.SetupData != null) ExecParameters.AddRange(pageInfo.SetupData.Parameters);
            ExecParameters.AddRange(Parameters);
            // Each one lists the parameters whose dropdown statement names it as @Id@ (the client lists their dropdowns again when its value changes).
            foreach (Parameter p in ExecParameters)
                p.DependencyList = ExecParameters.Where(d => ExecParameters.GetEmbeddedParameterIds(d.DropdownSqlStmt).Contains(p.Id, StringComparer.OrdinalIgnoreCase))
                    .Select(d => d.Id).Distinct().ToList();
        }

        public string GetXml() { return GetOuterXml(); }

        /// <summary>Checks the report again (filters with values, fields written Entity.Column, formulas); the errors are in ValidationErrors.</summary>
        public void Validate(bool force = false)
        {
            ReportExecuteInit();
            var errors = ValidationErrors;
        }

        /// <summary>Adds the data objects the report's fields name (from the setup) to its data objects.</summary>
        public void CreateJoins()
        {
            if (pageInfo == null || pageInfo.SetupData == null) return;
            foreach (var name in Execute.ReportQuery.GetReportFields(this).Select(Utilities.GetEntityName).Distinct())
            {
                var e = pageInfo.SetupData.Entities.GetEntity(name);
                if (e != null && Entities.GetEntity(e.Name) == null) Entities.Add(e.Clone());
            }
            CreateReportJoins();
        }
    }

    public partial class ReportObject
    {
        /// <summary>Not yet in the report store.</summary>
        public bool IsNew { get { return string.IsNullOrEmpty(Name) || !ReportMgmtBase.GetObject(pageInfo).ExistReport(Name); } }
    }

    public partial class ReportObjectFactory
    {
        /// <summary>A new empty report of the type, made the session's active one (the callers then fill pageInfo.Report).</summary>
        /// <param name="isDesign">True from the designers, false from a run (as LoadFromRepository's); the report is made active either way.</param>
        public ReportObject Create(wrReportType type, bool isDesign = true)
        {
            ReportObject report = type == wrReportType.Chained ? new Composite.Chained.ChainedReport(pageInfo) : type == wrReportType.Dashboard ? new Composite.Dashboard.DashboardReport(pageInfo)
                : type == wrReportType.ExpressView ? new ExpressView.ExpressView(pageInfo) : new Report(pageInfo) { ReportType = type };
            report.Id = Guid.NewGuid().ToString();
            if (Active != null)
                report.Name = Active.Name;
            Active = report;
            return report;
        }

        /// <summary>The session's active report (an Api session's); null when it has none.</summary>
        public ReportObject LoadFromApi(string name) { return LoadFromApi(false, false); }

        /// <summary>Removes the stored report of this report's name, when there is one.</summary>
        public void Delete(ReportObject report, bool throwIfMissing, string udfData)
        {
            if (ReportMgmtBase.GetObject(pageInfo).ExistReport(report.Name) || throwIfMissing)
                Delete(report.Name, udfData);
        }

        /// <summary>Moves the stored report oldName to newName.</summary>
        public void Rename(string oldName, string newName, string udfData = null)
        {
            var store = ReportMgmtBase.GetObject(pageInfo);
            if (!store.ExistReport(oldName) || string.Equals(oldName, newName, StringComparison.OrdinalIgnoreCase)) return;
            if (store.ExistReport(newName)) throw new WrUserMessage("ReportNameExistsMsg", newName);
            store.RenameReport(oldName, newName);
        }

        /// <summary>Gives the report a new name, moving its stored copy when it has one.</summary>
        public void Rename(ReportObject report, string newName)
        {
            Rename(report.Name, newName, null);
            report.Name = newName;
        }
    }

}

namespace WebReports.Api.Common
{
    using WebReports.Api.Reports;

    public enum FunctionMode { Design = 0, UserFriendly = 1, Normal = 2, RunReport = 3, Javascript = 4, View = 5, Report = 6, Execute = RunReport, Suggestion = 7 }

    public partial class PageInfo
    {
        /// <summary>Whether filter edits come from the designers or from a user running the report.</summary>
        public FunctionMode FunctionMode { get; set; }
        /// <summary>Sessions are kept in this process's memory.</summary>
        public static bool IsInMemorySessionStorage { get { return true; } }
    }

    public partial class ParameterCollection
    {
        public void SetFromCollection(ParameterCollection values)
        {
            foreach (var v in values)
            {
                var p = GetParameter(v.Id);
                if (p == null) Add(v); else { p.Value = v.Value; p.DisplayValue = v.DisplayValue; }
            }
        }

    }

}
