/*
 * Plain data holder for a conditional map's region types, cell id arrays, metric aggregation types
 * and metric labels.
 */
using System.Collections.Generic;

public class ConditionalMapInfo
{
    public List<string> regionTypes;
    public int[] regionCellIds;
    public int[] metricValueCellIds;
    public string[] metricAggTypes;
    public string[] metricLabels;
}
