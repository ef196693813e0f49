using System;
using System.Collections.Generic;
using System.Web;
using WebReports.Api.Charts;
using WebReports.Api.Reports;
using WebReports.Api.Common;

/// <summary>
/// This class defines a <code>Dictionary</code> for use in the Conditional Chart Formatting
/// </summary>
public class ConditionalChartDictionaryDefinition
{
    private String paramText;
    private String displayString;
    /// <summary>
    /// Constructs the Dictionary with the desired parameters
    /// </summary>
    /// <param name="paramText">
    /// What identifies the parameter to format
    /// can be omitted in some cases
    /// </param>
    /// <param name="displayString">
    /// How the parameter should be displayed
    /// </param>
    public ConditionalChartDictionaryDefinition(String paramText, String displayString)
    {
        // Both values are stored as given, with no null or empty check, so ParamText may be null
        // when the parameter identifier is omitted.
        this.paramText = paramText;
        this.displayString = displayString;
    }

    /// <summary>
    /// Returns what should be displayed
    /// </summary>
    public String DisplayString
    {
        // The setter lets the display text be replaced after construction without touching
        // ParamText.
        set
        {
            this.displayString = value;
        }
        get
        {
            return this.displayString;
        }
    }

    /// <summary>
    /// Returns what identifies which parameter to format
    /// </summary>
    public String ParamText
    {
        // ParamText can be changed independently of DisplayString, so the two are not kept in
        // step.
        set
        {
            this.paramText = value;
        }
        get
        {
            return this.paramText;
        }
    }
}
