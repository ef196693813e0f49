using System.Web.UI.HtmlControls;

namespace WebReports.UI.Controls
{
    /// <summary>The style buttons 007's compiled StyleCtrl builds (font style, alignment, wrap, the colour choosers' holders); the client script drives them.</summary>
    public partial class StyleCtrl
    {
        protected HtmlImage BoldBtn;
        protected HtmlImage ItalicBtn;
        protected HtmlImage UnderlineBtn;
        protected HtmlImage DblUnderlineBtn;
        protected HtmlImage AlignTopBtn;
        protected HtmlImage AlignMiddleBtn;
        protected HtmlImage AlignBottomBtn;
        protected HtmlImage WrapTextBtn;
        protected HtmlImage AlignLeftBtn;
        protected HtmlImage AlignCenterBtn;
        protected HtmlImage AlignRightBtn;
        protected HtmlImage AlignJustifyBtn;
        protected HtmlGenericControl ForegroundColorBtn;
        protected HtmlGenericControl BackgroundColorBtn;
    }
}
