namespace ASP
{
    /// <summary>~/WebReportsStatus.ascx: the status block that WebReportsStatus fills.</summary>
    public class webreportsstatus_ascx : global::WebReports.UI.Controls.WebReportsStatus
    {
        public webreportsstatus_ascx()
        {
            this.AppRelativeVirtualPath = "~/WebReportsStatus.ascx";
        }

        protected global::ASP.global_asax ApplicationInstance
        {
            get { return ((global::ASP.global_asax)(this.Context.ApplicationInstance)); }
        }

        private void @__BuildControlTree(global::ASP.webreportsstatus_ascx @__ctrl)
        {
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1 = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.wrWebReportsStatus = @__ctrl1;
            @__ctrl1.ID = "wrWebReportsStatus";
            @__ctrl1.Attributes["class"] = "wrWebReportsStatus";
            @__parser.AddParsedSubObject(@__ctrl1);
        }

        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            this.@__BuildControlTree(this);
        }
    }
}
