namespace ASP
{
    /// <summary>~/SplitterCtrl.ascx: the container and the bar with its open/close image; SplitterCtrl adds the panes.</summary>
    public class splitterctrl_ascx : global::WebReports.UI.Controls.SplitterCtrl
    {
        public splitterctrl_ascx()
        {
            this.AppRelativeVirtualPath = "~/SplitterCtrl.ascx";
        }

        protected global::ASP.global_asax ApplicationInstance
        {
            get { return ((global::ASP.global_asax)(this.Context.ApplicationInstance)); }
        }

        private void @__BuildControlTree(global::ASP.splitterctrl_ascx @__ctrl)
        {
            global::System.Web.UI.HtmlControls.HtmlGenericControl container = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.SplitterContainer = container;
            container.ID = "SplitterContainer";
            global::System.Web.UI.HtmlControls.HtmlGenericControl var = new global::System.Web.UI.HtmlControls.HtmlGenericControl("var");
            this.SplitterVar = var;
            var.ID = "SplitterVar";
            var.Style["display"] = "none";
            global::System.Web.UI.HtmlControls.HtmlGenericControl bar = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.SplitterBar = bar;
            bar.ID = "SplitterBar";
            bar.Attributes["class"] = "wrVerticalSplitterBar";
            global::System.Web.UI.HtmlControls.HtmlGenericControl inner = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.SplitterBarInner = inner;
            inner.ID = "SplitterBarInner";
            inner.Attributes["class"] = "wrVerticalSplitterBarInner";
            global::System.Web.UI.HtmlControls.HtmlImage img = new global::System.Web.UI.HtmlControls.HtmlImage();
            this.SplitterOpenCloseImg = img;
            img.ID = "SplitterOpenCloseImg";
            img.Src = "Images/SplitterVertLeft.png";
            img.Attributes["class"] = "wrSplitterOpenCloseImg";
            img.Alt = "";
            ((global::System.Web.UI.IParserAccessor)(inner)).AddParsedSubObject(img);
            ((global::System.Web.UI.IParserAccessor)(bar)).AddParsedSubObject(inner);
            ((global::System.Web.UI.IParserAccessor)(container)).AddParsedSubObject(var);
            ((global::System.Web.UI.IParserAccessor)(container)).AddParsedSubObject(bar);
            ((global::System.Web.UI.IParserAccessor)(@__ctrl)).AddParsedSubObject(container);
        }

        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            this.@__BuildControlTree(this);
        }
    }
}
