using System;
using System.Linq;
using WebReports.Api.Common;
using WebReports.Api.Programmability;
using WebReports.Api.ReportMgmt;

namespace WebReports.Api.Reports
{
    /// <summary>
    /// The kinds of value a column's FormatDataType names (as the data fields tree shows them), in the numbers of
    /// the engine's DataType: whole numbers (UnsignedInt, UnsignedBigInt), decimals and the floating kinds count as numeric.
    /// </summary>
    public static class FormatDataType
    {
        public const int Text = (int)DataType.String, Date = (int)DataType.Date, DateTime = (int)DataType.DateTime, Time = (int)DataType.Time,
            Numeric = (int)DataType.Numeric, UnsignedInt = (int)DataType.Integer, UnsignedBigInt = (int)DataType.Int64,
            decimalNumeric = (int)DataType.Decimal, UnsignedSmallInt = (int)DataType.Float, UnsignedTinyInt = (int)DataType.Double,
            varbinary = (int)DataType.Currency, image = (int)DataType.Image;
    }

    public partial class ReportEntityCollection
    {
        public ReportEntityCollection() { }
        public ReportEntityCollection(PageInfo pageInfo) { }
    }

    public partial class EntityObjectManager
    {
        /// <summary>The data object of this name in the category (a '|*{*}*|'-separated path; empty: any).</summary>
        public Entity GetEntity(PageInfo pageInfo, string category, string name)
        {
            return this.FirstOrDefault(e => string.Equals(e.Name, name, StringComparison.OrdinalIgnoreCase)
                && (string.IsNullOrEmpty(category) || e.Categories.Contains(category, StringComparer.OrdinalIgnoreCase)));
        }
    }

    public partial class ReportObject
    {
        /// <summary>The setup's server events, which the report's screens fire.</summary>
        public ServerEventCollection ServerEvents { get { return pageInfo.SetupData.ServerEvents; } }
    }
}

namespace WebReports.Api.Composite.Chained
{
    using WebReports.Api.Reports;

    public partial class ChainedReport
    {
        /// <summary>The data objects of the child reports (stored or embedded), each name once.</summary>
        public ReportEntityCollection GetEntities(bool unused)
        {
            var entities = new ReportEntityCollection(pageInfo);
            foreach (var item in ReportItems)
            {
                string xml = string.IsNullOrEmpty(item.EmbeddedReport) ? ReportMgmtBase.GetObject(pageInfo).GetReportXml(item.Report) : item.EmbeddedReport;
                var child = xml == null ? null : ReportObject.FromXml(pageInfo, xml) as Report;
                if (child != null)
                    entities.AddRange(child.Entities.Where(e => entities.GetEntity(e.Name) == null));
            }
            return entities;
        }
    }
}

namespace WebReports.Api.Common
{
    using WebReports.Api.Reports;

    /// <summary>A scheduler host failed to answer (a remote read of a data source).</summary>
    public partial class WrSchedulerException : Exception
    {
        public WrSchedulerException(string message) : base(message) { }
    }

    public partial class SetupData
    {
        /// <summary>Adds the data object to the setup's ones, in place of one of the same name.</summary>
        public void AddEntityToCollection(Entity entity)
        {
            Entities.RemoveAll(e => string.Equals(e.Name, entity.Name, StringComparison.OrdinalIgnoreCase));
            Entities.Add(entity);
        }
    }
}
