using System.Web.UI;

namespace WebReports.Api.Common
{
    /// <summary>
    /// Base of the UI's input controls that build their markup in code: a value as text (or as an object, for a
    /// grid cell) and RenderControl, which each control calls to (re)build its children.
    /// </summary>
    public abstract partial class CustomUserControl : UserControl
    {
        public virtual string Value { get; set; }
        public virtual object ObjectValue { get; set; }

        protected virtual void RenderControl(bool renderChildren)
        {
        }
    }
}
