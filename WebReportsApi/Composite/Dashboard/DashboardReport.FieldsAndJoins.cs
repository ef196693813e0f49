using System;
using System.Collections.Generic;
using WebReports.Api.Reports;

namespace WebReports.Api
{
    /// <summary>A three-way setting: the default, or true or false.</summary>
    public enum wrTrueFalseDefault { Default = 0, True = 1, False = 2 }
}

namespace WebReports.Api.Composite.Dashboard
{
    /// <summary>The fields a dashboard filter tile can choose from, with the setup's joins when asked for.</summary>
    public partial class DashboardFieldsAndJoins
    {
        public List<DashboardDataField> DataFields { get; set; }
        public JoinCollection Joins { get; set; }
    }
}

namespace WebReports.Api.Common
{
    /// <summary>A data object has no columns to offer (none in its metadata).</summary>
    public partial class WrNoMetadataColumnsDefinedException : System.Exception
    {
        public WrNoMetadataColumnsDefinedException(string entityName) : base("No metadata columns defined on " + entityName) { }
    }

    public partial class HtmlTableColumnTemplate
    {
        /// <summary>The column's cells do not take the focus when the row is edited (its custom control handles its own input).</summary>
        public bool NoFocus { get; set; }
    }

    public partial class HtmTableColumnCollection
    {
        public HtmTableColumn AddNewColumn(float width) { return AddNewColumn((int)Math.Round(width)); }
    }
}

namespace WebReports.Api.Reports
{
    public partial class ReportObject
    {
        /// <summary>Checks the report; its errors are in ValidationErrors.</summary>
        public void Validate() { Validate(false); }
    }
}

namespace WebReports.Api.Reports
{
    public partial class EntityCollection
    {
        public EntityCollection() { }

        /// <summary>An empty collection for the session (the dashboard filter dialog fills it with the data objects its tiles share).</summary>
        public EntityCollection(Common.PageInfo pageInfo) { }
    }
}
