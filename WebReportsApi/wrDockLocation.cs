namespace WebReports.Api
{
    /// <summary>Where the designers' dock sits.</summary>
    public enum wrDockLocation { left = 0, right = 1, Left = left, Right = right }
}
