using System.Xml.Serialization;

namespace WebReports.Api.Common
{
    public partial class SetupData
    {
        /// <summary>The action the session was opened for through the API (a view-only ExpressView, an analysed dashboard).</summary>
        [XmlIgnore] public wrApiAction ApiAction { get; set; }
    }
}
