namespace WebReports.Api
{
    /// <summary>A yes/no setting that can also defer to the system default (Default, also named UseSystem).</summary>
    public enum DefaultBoolean { Default = 0, True = 1, False = 2, UseSystem = Default, Yes = True, No = False }
}
