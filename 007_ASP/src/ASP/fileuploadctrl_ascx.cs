namespace ASP
{
    /// <summary>~/FileUploadCtrl.ascx: the upload entry (MainDiv) that FileUploadCtrl fills in.</summary>
    public class fileuploadctrl_ascx : global::WebReports.UI.Controls.FileUploadCtrl
    {
        public fileuploadctrl_ascx()
        {
            this.AppRelativeVirtualPath = "~/FileUploadCtrl.ascx";
        }

        protected global::ASP.global_asax ApplicationInstance
        {
            get { return ((global::ASP.global_asax)(this.Context.ApplicationInstance)); }
        }

        private void @__BuildControlTree(global::ASP.fileuploadctrl_ascx @__ctrl)
        {
            global::System.Web.UI.HtmlControls.HtmlGenericControl main = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.MainDiv = main;
            main.ID = "MainDiv";
            main.Attributes["class"] = "wrFileUploadCtrl";
            ((global::System.Web.UI.IParserAccessor)(@__ctrl)).AddParsedSubObject(main);
        }

        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            this.@__BuildControlTree(this);
        }
    }
}
