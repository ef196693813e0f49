/*
 * Option sets the UI controls choose from: browser kinds, calling control kinds, color chooser
 * layouts, drop-down formats and item templates, popup menu kinds, and splitter collapse and
 * placement. Some members are aliases that share a value with another member.
 */
namespace WebReports.UI.Controls
{
    public enum BrowserType
    {
        Other,
        IE11,
        IE10,
        IE9,
        IE8,
        IE7,
        Firefox,
        Chrome,
        Safari
    }

    public enum CallingCtrlType
    {
        UdFunction,
        ServerEvent,
        ActionEvent
    }

    public enum ColorChoserLayoutType
    {
        Normal,
        Compact
    }

    public enum DropDownCtrlFormat
    {
        Small,
        Medium,
        Large,
        Time,
        TextOnly,
        /// <summary>
        /// TimeHM has the same value as Time, so the two can't be told apart once converted.
        /// </summary>
        TimeHM = Time
    }

    public enum DropDownItemTemplate
    {
        Default,
        OptGroup,
        GroupItem
    }

    public enum PopupMenuType
    {
        Context,
        Slim,
        Custom,
        Active, List, Link, Form, FilterParameter,
        /// <summary>The standard menu (as the ExpressView visualization menu's markup names it).</summary>
        Default
    }

    public enum SplitterCollapse
    {
        None = -1,
        First,
        Second
    }

    public enum SplitterPlacement
    {
        Vertical,
        Horizontal,
        /// <summary>
        /// Top and Bottom both equal Horizontal, and Right equals Vertical.
        /// </summary>
        Top = Horizontal,
        Bottom = Horizontal,
        Right = Vertical
    }
}
