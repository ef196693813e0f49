/*
 * Formats a value node with or without arguments, and supplies header and footer text.
 */
namespace SqlFunctions
{
    internal interface IFormatter
    {
        string Format(IValueNode item, string[] arguments);
        string FormatItem(IValueNode item);
        string GetHeader();
        string GetFooter();
    }
}
