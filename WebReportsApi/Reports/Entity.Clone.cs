namespace WebReports.Api.Reports
{
    // A report's copy of a data object: which it was cloned from, and whether its duplicate rows are suppressed.
    public partial class Entity
    {
        [System.Xml.Serialization.XmlIgnore] public bool GroupByFlag { get; set; }

        public Entity Clone()
        {
            return (Entity)MemberwiseClone();
        }
    }
}
