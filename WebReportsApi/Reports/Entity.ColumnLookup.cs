using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Web;
using WebReports.Api.Common;

namespace WebReports.Api.Reports
{
    public enum ObjectAffinity { IsTransient = 0, IsNotTransient = 1, Report = 2, SQL = 3, Custom = 4, LocalMasterSql = 5 }

    public partial class Entity
    {
        /// <summary>A data object made for one report (a clone or a report's SQL) rather than one the setup lists.</summary>
        [System.Xml.Serialization.XmlIgnore] public ObjectAffinity Affinity { get; set; }

        /// <summary>The column of this name (or alias), null when the data object has none.</summary>
        public EntityColumn GetColumn(string name)
        {
            // an alias (the designers' field lists name a column by it) is its column, as ReportQuery reads it
            var alias = ColumnMetadatas.Find(m => string.Equals(m.MnemonicName, name, StringComparison.OrdinalIgnoreCase));
            name = alias == null ? name : alias.ColumnName;
            return Columns.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase))
                ?? Columns.FirstOrDefault(c => string.Equals(c.ActualName, name, StringComparison.OrdinalIgnoreCase));
        }

        public EntityColumn GetColumn(int index) { return index >= 0 && index < Columns.Count ? Columns[index] : null; }
    }

    public partial class EntityColumn
    {
        /// <summary>
        /// The column's data type as the filters and formats number it; a whole number's is Integer: its DataType Int64 is 10, the
        /// number the screens take for an image's (DataFieldsCtrl.ExcludeImages, an ExpressView column neither filterable nor sortable).
        /// </summary>
        public int FormatDataType { get { return DataTypeEnum == DataType.Int64 ? (int)DataType.Integer : (int)DataTypeEnum; } }
    }

    public partial class EntityObjectManager
    {
        /// <summary>The column a field (Entity.Column) names; null when its data object or column is unknown (or throws when asked).</summary>
        public EntityColumn GetColumn(string field, bool throwIfMissing)
        {
            var column = FindColumn(this, field);
            if (column == null && throwIfMissing) throw new WrUserMessage("ColumnNotFound", field);
            return column;
        }

        internal static EntityColumn FindColumn(IEnumerable<Entity> entities, string field)
        {
            field = (field ?? "").Trim().TrimStart('[', '{').TrimEnd(']', '}');
            int dot = field.IndexOf('.');
            if (dot <= 0) return null;
            string name = field.Substring(0, dot), column = field.Substring(dot + 1);
            var entity = entities.FirstOrDefault(e => string.Equals(e.Name, name, StringComparison.OrdinalIgnoreCase) || string.Equals(e.Id, name, StringComparison.OrdinalIgnoreCase));
            return entity == null ? null : entity.GetColumn(column);
        }

        public void RemoveAllByName(string name)
        {
            RemoveAll(e => string.Equals(e.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>The columns of a report's data objects, found by field (Entity.Column).</summary>
    public partial class ReportEntityColumns
    {
        readonly ReportEntityCollection entities;
        public ReportEntityColumns(ReportEntityCollection entities) { this.entities = entities; }

        public EntityColumn GetColumn(string field) { return EntityObjectManager.FindColumn(entities, field); }
        public EntityColumn GetColumn(string field, object scope) { return GetColumn(field); }
        public int Length { get { return entities.Sum(e => e.Columns.Count); } }
    }

    public partial class ReportEntityCollection
    {
        public ReportEntityColumns EntityColumns { get { return new ReportEntityColumns(this); } }

        public Entity GetEntity(string name, bool throwIfMissing, bool byDbName)
        {
            var e = GetEntity(name) ?? (byDbName ? this.FirstOrDefault(x => string.Equals(x.DbName, name, StringComparison.OrdinalIgnoreCase)) : null);
            if (e == null && throwIfMissing) throw new WrUserMessage("ReportCategoryNotFound", name);
            return e;
        }
    }

    public partial class Filter
    {
        static int lastId;
        public int Id { get; set; } = Interlocked.Increment(ref lastId);
        public int ReportFilterIndex { get; set; } = -1;
        public int ParentReportIndex { get; set; } = -1;

        /// <summary>The filter's formula (text after '='), for formula filters: compiled by CreateFormula, again when the text changed.</summary>
        public CellFormula Formula { get { if (formulaText != FilterText) CreateFormula(); return formula; } }
        CellFormula formula;
        string formulaText;

        /// <summary>The data type a formula filter compares as: numeric when the formula is arithmetic, else text.</summary>
        public int GetFormulaDataType()
        {
            var text = FilterText ?? "";
            return text.IndexOfAny(new[] { '+', '-', '*', '/' }) >= 0 || text.IndexOf("SUM(", StringComparison.OrdinalIgnoreCase) >= 0 ? (int)WebReports.Api.DataType.Numeric : (int)WebReports.Api.DataType.String;
        }
    }

    public partial class ReportFilterCollection
    {
        public ReportFilterCollection() { }
        public ReportFilterCollection(PageInfo pageInfo) { }

        /// <summary>Some filter asks the user for its value.</summary>
        public bool Prompt { get { return this.Any(f => f.Prompt); } }
    }

    public partial class SerializableFilter
    {
        public SerializableFilter() { }

        public SerializableFilter(Filter filter)
        {
            Name = FilterText = filter.FilterText;
            Operator = filter.Operator;
            PromptFlag = filter.Prompt;
            AndFlag = filter.AndFlag;
            GroupWithNextFlag = filter.GroupWithNext;
            GroupStartCnt = filter.GroupStartCnt;
            GroupEndCnt = filter.GroupEndCnt;
            Title = filter.Title;
            Values = new List<string>(filter.Values);
        }

        public string Name { get; set; }
    }

    /// <summary>A value of a data type, as stored (invariant) and as shown (in the session's culture).</summary>
    public partial class DataValue
    {
        CultureInfo Culture { get { return pageInfo == null ? CultureInfo.CurrentCulture : pageInfo.CultureInfo; } }
        /// <summary>Numbers show in the session's culture; other values as they are.</summary>
        bool IsNumber { get { double d; return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d); } }

        public string FormattedDataValue
        {
            get
            {
                double d;
                return IsNumber && double.TryParse(Value, NumberStyles.Any, CultureInfo.InvariantCulture, out d) ? d.ToString(Culture) : Value;
            }
            set
            {
                double d;
                Value = double.TryParse(value, NumberStyles.Float, Culture, out d) ? d.ToString(CultureInfo.InvariantCulture) : value;
            }
        }

        public string StoredValue(bool quoted)
        {
            return quoted ? "'" + (Value ?? "").Replace("'", "''") + "'" : Value;
        }
    }

    public partial class Sort
    {
        public string Title { get; set; }
        public bool IsFormula { get { return SortText != null && SortText.StartsWith("="); } }
        public string[] EntityNames { get { return IsFormula || SortText == null ? new string[0] : new[] { SortText.Split('.')[0] }; } }
    }

    public partial class ReportCrossTab
    {
        public List<ReportCrossTabHeader> RowHeaders { get; set; } = new List<ReportCrossTabHeader>();
        public List<ReportCrossTabHeader> ColumnHeaders { get; set; } = new List<ReportCrossTabHeader>();
        public List<ReportCrossTabTabulation> Tabulations { get; set; } = new List<ReportCrossTabTabulation>();
    }

    public partial class ReportCrossTabHeader
    {
        public string Text { get; set; }
        public ReportCrossTab.TotalPlacement TotalPlacement { get; set; }
        public CrossTabSortMethod SortMethod { get; set; }
    }
}

namespace WebReports.Api.Common
{
    using WebReports.Api.Reports;

    public partial class General
    {
        /// <summary>Saved reports tell the scheduler (its jobs and caches follow the report).</summary>
        public bool IsReportSchedulingActive { get; set; }

    }

    public partial class SetupData
    {
        /// <summary>The admin's Enable Execution Cache (UseExecutionCache): cache jobs, cache options and runs from a valid cache.</summary>
        public bool IsUseCacheReportingActive { get { return General.UseExecutionCache; } }
    }

    public static partial class Utilities
    {
        /// <summary>A positive number from a new guid: unique beside the ids counted up elsewhere (a new crosstab's cell id beside the grid's cell ids).</summary>
        public static int GetGuidInt() { return Guid.NewGuid().GetHashCode() & int.MaxValue; }

        /// <summary>The data object part of a field (Entity.Column).</summary>
        public static string GetEntityName(string field)
        {
            field = (field ?? "").Trim().TrimStart('[', '{');
            int dot = field.IndexOf('.');
            return dot < 0 ? field : field.Substring(0, dot);
        }

        /// <summary>The client's name of an export type (default, html, pdf, excel, rtf, csv, json): the options dialogs' values.</summary>
        public static string GetExportTypeText(wrExportType type)
        {
            if (type == wrExportType.Default)
            {
                return "default";
            }
            return type.ToString().ToLowerInvariant();
        }

        public static wrExportType GetExportType(string text)
        {
            wrExportType type;
            return Enum.TryParse(text, true, out type) ? type : wrExportType.Html;
        }
    }

    public partial class HtmTableCell
    {
        /// <summary>Turns the cell's text from html (entities) to plain text.</summary>
        public string DecodeText() { return Text = HttpUtility.HtmlDecode(Text); }
    }
}
