namespace WebReports.Api.Common
{
    /// <summary>
    /// A user control that builds its own markup (RenderControl) and carries a value, as grid cells and editors
    /// do: Value as text, ObjectValue as the object it edits.
    /// </summary>
    public abstract partial class CustomUserControl : System.Web.UI.UserControl
    {
        public virtual string Value { get; set; }

        public virtual object ObjectValue { get; set; }

        protected abstract void RenderControl(bool renderChildren);
    }
}
