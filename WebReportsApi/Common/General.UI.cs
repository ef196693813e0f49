namespace WebReports.Api.Common
{
    public partial class General
    {
        public bool UseSVGForAppIcons { get; set; } = true;
    }
}
