namespace WebReports.Api.Programmability
{
    /// <summary>The language of a program code (custom functions, server events, programmable objects).</summary>
    public enum CodeLanguage { CSharp = 0, VisualBasic = 1, VB = VisualBasic, VBNET = VisualBasic, JavaScript = 2 }
}
