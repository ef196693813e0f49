namespace ASP
{
    /// <summary>
    /// The attribute setter the compiled classes call on their html controls (`__ctrl.SetAttribute(name, value)`):
    /// HtmlControl's own SetAttribute is protected, so the call goes through IAttributeAccessor.
    /// </summary>
    internal static class HtmlControlAttributes
    {
        public static void SetAttribute(this System.Web.UI.HtmlControls.HtmlControl control, string name, string value)
        {
            ((System.Web.UI.IAttributeAccessor)control).SetAttribute(name, value);
        }
    }
}
