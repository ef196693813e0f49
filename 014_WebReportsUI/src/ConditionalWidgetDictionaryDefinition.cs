/// <summary>
/// Pairs a parameter text with its display string. The constructor sets both, and both stay
/// writable through properties that do no checking.
/// </summary>
public class ConditionalWidgetDictionaryDefinition
{
    private string paramText;
    private string displayString;

    public ConditionalWidgetDictionaryDefinition(string paramText, string displayString)
    {
        this.paramText = paramText;
        this.displayString = displayString;
    }

    public string DisplayString
    {
        get { return displayString; }
        set { displayString = value; }
    }

    public string ParamText
    {
        get { return paramText; }
        set { paramText = value; }
    }
}
