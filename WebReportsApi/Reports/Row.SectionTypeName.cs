namespace WebReports.Api.Reports
{
    public partial class Row
    {
        /// <summary>The section's name as the designers list it; a group row's has {0} where its group field goes.</summary>
        public string GetSectionTypeName(bool abbreviated)
        {
            string name = abbreviated ? SectionType.Replace("Header", "Hdr").Replace("Footer", "Ftr") : SectionType;
            return string.IsNullOrEmpty(GroupBreakName) ? name : name + " ({0})";
        }
    }
}
