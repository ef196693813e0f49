using Newtonsoft.Json.Linq;

namespace WebReports.Api.Export
{
    public static partial class HtmlExporter
    {
        /// <summary>A finished html run's meta file (GetMetaContent): page and row counts, and whether more rows can be pulled.</summary>
        public partial class MetaData
        {
            public MetaData(string content)
            {
                var o = string.IsNullOrEmpty(content) ? new JObject() : JObject.Parse(content);
                PageCount = (int?)o["pageCount"] ?? 0;
                RowCount = (int?)o["rowCount"] ?? 0;
                IsResumable = (bool?)o["isResumable"] ?? false;
            }

            public int PageCount { get; private set; }
            public int RowCount { get; private set; }
            /// <summary>True when the run stopped at the row limit and a "load more" run can go on.</summary>
            public bool IsResumable { get; private set; }
        }
    }
}
