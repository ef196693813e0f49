using System;
using WebReports.Api.Common;

namespace WebReports.Api.Reports
{
    public partial class Report
    {
        /// <summary>Kinds of a report's pdf template (TemplateType).</summary>
        public static class ReportTemplateType
        {
            public const string Static = "Static";
            public const string Dynamic = "Dynamic";
        }

        /// <summary>The file name of the pdf template the report carries within it (EmbeddedPdfTemplate).</summary>
        public string TemplateName { get; set; }
        /// <summary>The pdf template: a name in the templates folder, or the carried template (base64, or text when Dynamic).</summary>
        public string PdfTemplate { get; set; } = "";
        public string EmbeddedPdfTemplate { get; set; }
    }
}
