/// <summary>
/// Plain data holder for a conditional chart's series names, integer index arrays and chart type,
/// defaulting to "column".
/// </summary>
public class ConditionalChartInfo
{
    public int dataMethod;
    public string[] seriesNames;
    public int[] dataValues;
    public int[] dataLabels;
    public int[] bubbleLabels;
    public int[] bubbleSizes;
    public int[] seriesLegacy;
    public string chartType = "column";
}
