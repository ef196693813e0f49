using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using WebReports.Api.Common;

namespace WebReports.Api.Reports
{
    // The report-level parameters kept in the report's design XML.
    public partial class Report
    {
        IEnumerable<XElement> WriteParameters()
        {
            return Parameters.Select(p => new XElement("Parameter", new XAttribute("Id", p.Id ?? ""), new XAttribute("DataType", p.DataType),
                new XAttribute("Value", p.Value ?? ""), new XAttribute("Prompt", p.Prompt), new XAttribute("PromptText", p.PromptText ?? ""), new XAttribute("IsHidden", p.IsHidden)));
        }

        void ReadParameters(XElement design)
        {
            foreach (var x in design.Elements("Parameter"))
                Parameters.Add(new Parameter((string)x.Attribute("Id"))
                {
                    DataType = Enum<DataType>(x, "DataType"), Value = (string)x.Attribute("Value"), Prompt = (bool?)x.Attribute("Prompt") ?? false,
                    PromptText = (string)x.Attribute("PromptText"), IsHidden = (bool?)x.Attribute("IsHidden") ?? false, IsReportLevelParameter = true
                });
        }
    }
}
