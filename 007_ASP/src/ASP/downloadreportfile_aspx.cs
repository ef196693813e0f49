/*
 * Builds the control tree for the download page on top of DownloadReportFile. The constructor
 * records the page's virtual path and, on the first construction only, wraps its file dependency
 * into a static set. FrameworkInitialize then builds a minimal HTML document, a head holding the
 * title "Download" and a form holding only whitespace, and attaches the shared dependencies to the
 * instance. View state, event validation and view state encryption are switched off before any
 * child control is added.
 */
namespace ASP {
    using System.Collections.Generic;
    using System.Data.Linq;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Runtime.CompilerServices;
    using System.Web;
    using System.Web.Caching;
    using System.Web.DynamicData;
    using System.Web.Profile;
    using System.Web.Security;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using WebReports.UI.Controls;


    public class downloadreportfile_aspx : DownloadReportFile, System.Web.SessionState.IRequiresSessionState, System.Web.IHttpHandler {

        /// <summary>
        /// Set by the first instance to run the constructor, so the dependency set is built once
        /// per application domain and later instances skip that block.
        /// </summary>
        private static bool __initialized;

        /// <summary>
        /// Shared wrapped dependency set: filled in the constructor, then attached to each instance
        /// in FrameworkInitialize.
        /// </summary>
        private static object __fileDependencies;

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public downloadreportfile_aspx() {
            // Allocated on every construction but read only inside the first-time branch below.
            System.Collections.Generic.List<string> dependencies = new System.Collections.Generic.List<string>();
            this.AppRelativeVirtualPath = "~/DownloadReportFile.aspx";
            if ((downloadreportfile_aspx.__initialized == false)) {
                dependencies.Add("~/DownloadReportFile.aspx");
                // The single entry is this page's own virtual path, so the dependency set covers
                // just DownloadReportFile.aspx.
                downloadreportfile_aspx.__fileDependencies = this.GetWrappedFileDependencies(dependencies.ToArray());
                downloadreportfile_aspx.__initialized = true;
            }
        }

        /// <summary>
        /// Plain cast of Context.Profile, so a profile object of any other type throws
        /// InvalidCastException when this property is read.
        /// </summary>
        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }

        /// <summary>
        /// Casts to ASP.global_asax; this only succeeds when the running application instance is of
        /// that type.
        /// </summary>
        protected ASP.global_asax ApplicationInstance {
            get {
                return ((ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlTitle __BuildControl__control3() {
            global::System.Web.UI.HtmlControls.HtmlTitle __ctrl;
            __ctrl = new System.Web.UI.HtmlControls.HtmlTitle();
            global::System.Web.UI.IParserAccessor __parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Download"));
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlHead __BuildControl__control2() {
            global::System.Web.UI.HtmlControls.HtmlHead __ctrl;
            __ctrl = new System.Web.UI.HtmlControls.HtmlHead("head");
            
            global::System.Web.UI.HtmlControls.HtmlTitle title1 = this.__BuildControl__control3();
            
            global::System.Web.UI.IParserAccessor __parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(title1);
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlForm __BuildControlform1() {
            global::System.Web.UI.HtmlControls.HtmlForm __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlForm();
            this.form1 = __ctrl;
            __ctrl.ID = "form1";
            global::System.Web.UI.IParserAccessor __parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    "));
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void __BuildControlTree(global::ASP.downloadreportfile_aspx __ctrl) {
            __ctrl.EnableViewState = false;
            __ctrl.EnableEventValidation = false;
            __ctrl.ViewStateEncryptionMode = System.Web.UI.ViewStateEncryptionMode.Never;
            this.InitializeCulture();
            global::System.Web.UI.IParserAccessor __parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\r\n<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.01//EN\" \"http://www.w3.org/TR/html4" +
                        "/transitional.dtd\">\r\n\r\n<html xmlns=\"http://www.w3.org/1999/xhtml\">\r\n"));
            
            global::System.Web.UI.HtmlControls.HtmlHead head1 = this.__BuildControl__control2();
            __parser.AddParsedSubObject(head1);
            __parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n<body>\r\n    "));
            
            global::System.Web.UI.HtmlControls.HtmlForm form1 = this.__BuildControlform1();
            
            __parser.AddParsedSubObject(form1);
            __parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n</body>\r\n</html>\r\n"));
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
            this.AddWrappedFileDependencies(downloadreportfile_aspx.__fileDependencies);
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override int GetTypeHashCode() {
            return 783430533;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override void ProcessRequest(System.Web.HttpContext context) {
            base.ProcessRequest(context);
        }
    }
}
