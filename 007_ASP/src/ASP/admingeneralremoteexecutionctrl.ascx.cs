/*
 * Builds the server-side control tree for an admin settings panel about report scheduling and
 * remote execution: a close image, then an HTML table with one header cell and 22 label and value
 * rows. FrameworkInitialize runs the base first and then __BuildControlTree, which calls each
 * __BuildControl method in turn and appends the result to this control's children, with literal
 * HTML strings between them. Each builder creates one control, stores it in the field of the same
 * name on the base class AdminGeneralRemoteExecutionCtrl, sets its ID and attributes, and returns
 * it. The call order inside __BuildControlTree is the order the browser sees.
 */
namespace ASP {
    using System.Collections.Generic;
    using System.Xml.XPath;
    using System.Web;
    using System.Web.Caching;
    using System.Collections;
    using System.Web.DynamicData;
    using System.Web.Profile;
    using WebReports.UI.Controls;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using WebReports.UI;
    
    
    /// <summary>
    /// Derives from AdminGeneralRemoteExecutionCtrl, whose inherited fields receive every control
    /// built below; this class adds only the construction of that tree and two typed accessors over
    /// the request context.
    /// </summary>
    public class admingeneralremoteexecutionctrl_ascx : global::WebReports.UI.Controls.AdminGeneralRemoteExecutionCtrl {
        
        /// <summary>
        /// Static, so one value is shared by all instances in the application domain; the
        /// constructor sets it to true the first time and later constructions find it already set.
        /// </summary>
        private static bool @__initialized;
        
        /// <summary>
        /// Sets only the per-instance template path and the one-time static flag; the child
        /// controls are not created here but later, when FrameworkInitialize runs.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        public admingeneralremoteexecutionctrl_ascx() {
            // The path puts the control at the application root, so relative URLs resolved against
            // this control, such as "Images/CloseButtonSmall.png" on the close image, point into
            // the root's Images folder.
            this.AppRelativeVirtualPath = "~/AdminGeneralRemoteExecutionCtrl.ascx";
            // Guards the assignment so it happens once per application domain; once the flag is
            // true the body is skipped on every later construction.
            if ((global::ASP.admingeneralremoteexecutionctrl_ascx.@__initialized == false)) {
                global::ASP.admingeneralremoteexecutionctrl_ascx.@__initialized = true;
            }
        }
        
        /// <summary>
        /// Returns the current request's profile cast to DefaultProfile; if the configured profile
        /// is of another type the cast throws InvalidCastException on access, while a null profile
        /// comes back as null.
        /// </summary>
        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        /// Casts the HttpApplication serving this request to global_asax; as with Profile, an
        /// application object of any other type makes this getter throw InvalidCastException.
        /// </summary>
        protected global_asax ApplicationInstance {
            get {
                return ((global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        /// <summary>
        /// Creates the close button image, the first child of the panel, placed above the settings
        /// table. HtmlImage has no CSS class property of its own, so the class wrAdminItemCloseBtn
        /// goes in through the attribute collection and renders as a plain class attribute.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlCloseBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            // Storing the reference in the inherited field lets the base class reach this image
            // after the tree is built; the field and the returned object are the same instance.
            this.CloseBtn = @__ctrl;
            @__ctrl.Alt = "";
            // A relative source; HtmlImage resolves it against this control's location when it
            // renders, which is why the constructor sets the template path.
            @__ctrl.Src = "Images/CloseButtonSmall.png";
            @__ctrl.ID = "CloseBtn";
            @__ctrl.Attributes.Add("class", "wrAdminItemCloseBtn");
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the table's header text, a span holding the fixed text "Scheduler Settings".
        /// Unlike the 22 row labels, this span gets no data-issettingskey attribute, so that
        /// attribute tells the labels apart from the header.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralRemoteExecutionSettings() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            // The tag name is passed in; HtmlGenericControl renders whatever tag it is given, so
            // changing "span" here changes the element the browser receives.
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminGeneralRemoteExecutionSettings = @__ctrl;
            @__ctrl.ID = "AdminGeneralRemoteExecutionSettings";
            // Adding the text through IParserAccessor makes it a child LiteralControl of the span,
            // so it renders between the span's opening and closing tags rather than as an
            // attribute.
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Scheduler Settings"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Label for the first row, a span with the fixed text "Enable Scheduling". It carries
        /// data-issettingskey with the value "1", rendered as-is, which every row label in this
        /// panel shares.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralEnableScheduling() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminGeneralEnableScheduling = @__ctrl;
            @__ctrl.ID = "AdminGeneralEnableScheduling";
            @__ctrl.Attributes.Add("data-issettingskey", "1");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Enable Scheduling"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the select in the Enable Scheduling row. Only the ID and two CSS classes are set;
        /// the select is created with no option items in this method.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlEnableScheduling() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.EnableScheduling = @__ctrl;
            @__ctrl.ID = "EnableScheduling";
            // Both class names go into one class attribute separated by a space, so the element
            // gets wrSelect1 and wrAdminFullWidthDD; all 15 selects in this panel use this same
            // pair.
            @__ctrl.Attributes.Add("class", "wrSelect1 wrAdminFullWidthDD");
            return @__ctrl;
        }
        
        /// <summary>
        /// Label for the second row, with the fixed text "Show Report Scheduling Option"; it
        /// follows the same span pattern and data-issettingskey marker as the first label.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralShowScheduleReports() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminGeneralShowScheduleReports = @__ctrl;
            @__ctrl.ID = "AdminGeneralShowScheduleReports";
            @__ctrl.Attributes.Add("data-issettingskey", "1");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Show Report Scheduling Option"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the select for the second row. Because a user control is a naming container, this
        /// ID needs to be unique only within this panel; the rendered client id is prefixed with
        /// this control's own ID.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlShowScheduleReports() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.ShowScheduleReports = @__ctrl;
            @__ctrl.ID = "ShowScheduleReports";
            @__ctrl.Attributes.Add("class", "wrSelect1 wrAdminFullWidthDD");
            return @__ctrl;
        }
        
        /// <summary>
        /// Label for the third row, with the text "Show Email Report Options", using the same span
        /// and data-issettingskey pattern.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralShowScheduleReportsEmail() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminGeneralShowScheduleReportsEmail = @__ctrl;
            @__ctrl.ID = "AdminGeneralShowScheduleReportsEmail";
            @__ctrl.Attributes.Add("data-issettingskey", "1");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Show Email Report Options"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the select for the Show Email Report Options row; like the others it gets an ID
        /// equal to its field name and the shared pair of CSS classes, and no option items.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlShowScheduleReportsEmail() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.ShowScheduleReportsEmail = @__ctrl;
            @__ctrl.ID = "ShowScheduleReportsEmail";
            @__ctrl.Attributes.Add("class", "wrSelect1 wrAdminFullWidthDD");
            return @__ctrl;
        }
        
        /// <summary>
        /// Label for the fourth row, with the text "Show Schedule Reports Manager".
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralShowScheduleReportsManager() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminGeneralShowScheduleReportsManager = @__ctrl;
            @__ctrl.ID = "AdminGeneralShowScheduleReportsManager";
            @__ctrl.Attributes.Add("data-issettingskey", "1");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Show Schedule Reports Manager"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the select for the Show Schedule Reports Manager row, stored in
        /// ShowScheduleReportsManager before its ID and classes are set.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlShowScheduleReportsManager() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.ShowScheduleReportsManager = @__ctrl;
            @__ctrl.ID = "ShowScheduleReportsManager";
            @__ctrl.Attributes.Add("class", "wrSelect1 wrAdminFullWidthDD");
            return @__ctrl;
        }
        
        /// <summary>
        /// Label for the fifth row, with the text "Show Schedule No End Date Option".
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralShowScheduleNoEndDate() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminGeneralShowScheduleNoEndDate = @__ctrl;
            @__ctrl.ID = "AdminGeneralShowScheduleNoEndDate";
            @__ctrl.Attributes.Add("data-issettingskey", "1");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Show Schedule No End Date Option"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the select for the No End Date row; the field ShowScheduleNoEndDate and the ID
        /// share the same name, as with every builder here.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlShowScheduleNoEndDate() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.ShowScheduleNoEndDate = @__ctrl;
            @__ctrl.ID = "ShowScheduleNoEndDate";
            @__ctrl.Attributes.Add("class", "wrSelect1 wrAdminFullWidthDD");
            return @__ctrl;
        }
        
        /// <summary>
        /// Label for the sixth row, with the text "Show Schedule Intraday Recurrence Option".
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralShowScheduleIntradayRecurrence() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminGeneralShowScheduleIntradayRecurrence = @__ctrl;
            @__ctrl.ID = "AdminGeneralShowScheduleIntradayRecurrence";
            @__ctrl.Attributes.Add("data-issettingskey", "1");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Show Schedule Intraday Recurrence Option"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the select for the Intraday Recurrence row, with the shared CSS classes and no
        /// option items.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlShowScheduleIntradayRecurrence() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.ShowScheduleIntradayRecurrence = @__ctrl;
            @__ctrl.ID = "ShowScheduleIntradayRecurrence";
            @__ctrl.Attributes.Add("class", "wrSelect1 wrAdminFullWidthDD");
            return @__ctrl;
        }
        
        /// <summary>
        /// Label for the ScheduleManagerViewLevel row; its visible text is "Show Schedule Manager
        /// User View", which does not match the field name, so search by the field name when
        /// tracing it in code.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralScheduleManagerViewLevel() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminGeneralScheduleManagerViewLevel = @__ctrl;
            @__ctrl.ID = "AdminGeneralScheduleManagerViewLevel";
            @__ctrl.Attributes.Add("data-issettingskey", "1");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Show Schedule Manager User View"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the select for the Schedule Manager view row, stored in ScheduleManagerViewLevel.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlScheduleManagerViewLevel() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.ScheduleManagerViewLevel = @__ctrl;
            @__ctrl.ID = "ScheduleManagerViewLevel";
            @__ctrl.Attributes.Add("class", "wrSelect1 wrAdminFullWidthDD");
            return @__ctrl;
        }
        
        /// <summary>
        /// Label for the eighth row, with the text "Email Scheduled Reports".
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralEmailScheduledReports() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminGeneralEmailScheduledReports = @__ctrl;
            @__ctrl.ID = "AdminGeneralEmailScheduledReports";
            @__ctrl.Attributes.Add("data-issettingskey", "1");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Email Scheduled Reports"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the select for the Email Scheduled Reports row.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlEmailScheduledReports() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.EmailScheduledReports = @__ctrl;
            @__ctrl.ID = "EmailScheduledReports";
            @__ctrl.Attributes.Add("class", "wrSelect1 wrAdminFullWidthDD");
            return @__ctrl;
        }
        
        /// <summary>
        /// Label for the ninth row, with the text "Enable Batch Reporting", while the field and ID
        /// use the name EnableBatchReports.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralEnableBatchReports() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminGeneralEnableBatchReports = @__ctrl;
            @__ctrl.ID = "AdminGeneralEnableBatchReports";
            @__ctrl.Attributes.Add("data-issettingskey", "1");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Enable Batch Reporting"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the select for the Enable Batch Reporting row.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlEnableBatchReports() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.EnableBatchReports = @__ctrl;
            @__ctrl.ID = "EnableBatchReports";
            @__ctrl.Attributes.Add("class", "wrSelect1 wrAdminFullWidthDD");
            return @__ctrl;
        }
        
        /// <summary>
        /// Label for the ShowScheduleDeliveryTypeOptions row; its visible text is "Show Scheduled
        /// Results Option", which differs from the field name.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralShowScheduleDeliveryTypeOptions() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminGeneralShowScheduleDeliveryTypeOptions = @__ctrl;
            @__ctrl.ID = "AdminGeneralShowScheduleDeliveryTypeOptions";
            @__ctrl.Attributes.Add("data-issettingskey", "1");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Show Scheduled Results Option"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the select for the Scheduled Results row, stored in
        /// ShowScheduleDeliveryTypeOptions.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlShowScheduleDeliveryTypeOptions() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.ShowScheduleDeliveryTypeOptions = @__ctrl;
            @__ctrl.ID = "ShowScheduleDeliveryTypeOptions";
            @__ctrl.Attributes.Add("class", "wrSelect1 wrAdminFullWidthDD");
            return @__ctrl;
        }
        
        /// <summary>
        /// Label for the UseSecureRemotingChannel row, shown to the user as "Use Secure Tcp
        /// Channel".
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralUseSecureRemotingChannel() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminGeneralUseSecureRemotingChannel = @__ctrl;
            @__ctrl.ID = "AdminGeneralUseSecureRemotingChannel";
            @__ctrl.Attributes.Add("data-issettingskey", "1");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Use Secure Tcp Channel"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the select for the secure channel row, the last select before the first nested
        /// user control.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlUseSecureRemotingChannel() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.UseSecureRemotingChannel = @__ctrl;
            @__ctrl.ID = "UseSecureRemotingChannel";
            @__ctrl.Attributes.Add("class", "wrSelect1 wrAdminFullWidthDD");
            return @__ctrl;
        }
        
        /// <summary>
        /// Label for the Schedule Remoting Host row, with the text "Schedule Remoting Host".
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralScheduleRemotingHost() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminGeneralScheduleRemotingHost = @__ctrl;
            @__ctrl.ID = "AdminGeneralScheduleRemotingHost";
            @__ctrl.Attributes.Add("data-issettingskey", "1");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Schedule Remoting Host"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds a nested admincheckabletextinputctrl_ascx user control instead of a select for
        /// this row. InitializeAsUserControl is given this control's Page and initializes the child
        /// as a user control on that page, so its own content is built; the ID is assigned only
        /// afterwards.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.admincheckabletextinputctrl_ascx __BuildControlScheduleRemotingHost() {
            global::ASP.admincheckabletextinputctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.admincheckabletextinputctrl_ascx();
            this.ScheduleRemotingHost = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ScheduleRemotingHost";
            return @__ctrl;
        }
        
        /// <summary>
        /// Label for the ExecuteRemotely row, shown as "Enable Remote Report Execution".
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralExecuteRemotely() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminGeneralExecuteRemotely = @__ctrl;
            @__ctrl.ID = "AdminGeneralExecuteRemotely";
            @__ctrl.Attributes.Add("data-issettingskey", "1");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Enable Remote Report Execution"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the select for the Enable Remote Report Execution row.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlExecuteRemotely() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.ExecuteRemotely = @__ctrl;
            @__ctrl.ID = "ExecuteRemotely";
            @__ctrl.Attributes.Add("class", "wrSelect1 wrAdminFullWidthDD");
            return @__ctrl;
        }
        
        /// <summary>
        /// Label for the UseExecutionCache row, shown as "Enable Execution Cache".
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralUseExecutionCache() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminGeneralUseExecutionCache = @__ctrl;
            @__ctrl.ID = "AdminGeneralUseExecutionCache";
            @__ctrl.Attributes.Add("data-issettingskey", "1");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Enable Execution Cache"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the select for the Execution Cache row.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlUseExecutionCache() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.UseExecutionCache = @__ctrl;
            @__ctrl.ID = "UseExecutionCache";
            @__ctrl.Attributes.Add("class", "wrSelect1 wrAdminFullWidthDD");
            return @__ctrl;
        }
        
        /// <summary>
        /// Label for the AccessDataSourcesRemotely row, shown as "Enable Access to Data Sources
        /// Remotely".
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralAccessDataSourcesRemotely() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminGeneralAccessDataSourcesRemotely = @__ctrl;
            @__ctrl.ID = "AdminGeneralAccessDataSourcesRemotely";
            @__ctrl.Attributes.Add("data-issettingskey", "1");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Enable Access to Data Sources Remotely"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the select for the remote data source access row.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlAccessDataSourcesRemotely() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.AccessDataSourcesRemotely = @__ctrl;
            @__ctrl.ID = "AccessDataSourcesRemotely";
            @__ctrl.Attributes.Add("class", "wrSelect1 wrAdminFullWidthDD");
            return @__ctrl;
        }
        
        /// <summary>
        /// Label for the SynchronousRemotingHost row; its visible text is "Remote Execution
        /// Remoting Host", not the field name.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralSynchronousRemotingHost() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminGeneralSynchronousRemotingHost = @__ctrl;
            @__ctrl.ID = "AdminGeneralSynchronousRemotingHost";
            @__ctrl.Attributes.Add("data-issettingskey", "1");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Remote Execution Remoting Host"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the second nested checkable text input, following the same order as
        /// ScheduleRemotingHost: create, store in the field, initialize with this.Page, then set
        /// the ID.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.admincheckabletextinputctrl_ascx __BuildControlSynchronousRemotingHost() {
            global::ASP.admincheckabletextinputctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.admincheckabletextinputctrl_ascx();
            this.SynchronousRemotingHost = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "SynchronousRemotingHost";
            return @__ctrl;
        }
        
        /// <summary>
        /// Label for the SchedulerQueueService row, shown as "Custom Queue Service".
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralSchedulerQueueService() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminGeneralSchedulerQueueService = @__ctrl;
            @__ctrl.ID = "AdminGeneralSchedulerQueueService";
            @__ctrl.Attributes.Add("data-issettingskey", "1");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Custom Queue Service"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the third and last checkable text input, for the queue service row, with the same
        /// create, store, initialize, then name sequence.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.admincheckabletextinputctrl_ascx __BuildControlSchedulerQueueService() {
            global::ASP.admincheckabletextinputctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.admincheckabletextinputctrl_ascx();
            this.SchedulerQueueService = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "SchedulerQueueService";
            return @__ctrl;
        }
        
        /// <summary>
        /// Label for the DeleteSchedulesUponReportDeletion row, shown as "Delete Schedules upon
        /// Report Deletion".
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralDeleteSchedulesUponReportDeletion() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminGeneralDeleteSchedulesUponReportDeletion = @__ctrl;
            @__ctrl.ID = "AdminGeneralDeleteSchedulesUponReportDeletion";
            @__ctrl.Attributes.Add("data-issettingskey", "1");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Delete Schedules upon Report Deletion"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the select for the delete-on-report-deletion row, the last select in the table;
        /// the rows after it use wrapped text inputs.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlDeleteSchedulesUponReportDeletion() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.DeleteSchedulesUponReportDeletion = @__ctrl;
            @__ctrl.ID = "DeleteSchedulesUponReportDeletion";
            @__ctrl.Attributes.Add("class", "wrSelect1 wrAdminFullWidthDD");
            return @__ctrl;
        }
        
        /// <summary>
        /// Label for the ReportScheduleEmailSubject row, shown as "Default Email Subject".
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralReportScheduleEmailSubject() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminGeneralReportScheduleEmailSubject = @__ctrl;
            @__ctrl.ID = "AdminGeneralReportScheduleEmailSubject";
            @__ctrl.Attributes.Add("data-issettingskey", "1");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Default Email Subject"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds an adminwrappedinputctrl_ascx user control for the email subject. It is
        /// initialized as a user control on this Page before its ID and NoTrim are set.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.adminwrappedinputctrl_ascx __BuildControlReportScheduleEmailSubject() {
            global::ASP.adminwrappedinputctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.adminwrappedinputctrl_ascx();
            this.ReportScheduleEmailSubject = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ReportScheduleEmailSubject";
            // NoTrim is set as the string "true", not a bool. Only the subject and body inputs get
            // it; the password requirement and recipient window inputs leave it at its default.
            @__ctrl.NoTrim = "true";
            return @__ctrl;
        }
        
        /// <summary>
        /// Label for the ReportScheduleEmailBody row, shown as "Default Email Body".
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralReportScheduleEmailBody() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminGeneralReportScheduleEmailBody = @__ctrl;
            @__ctrl.ID = "AdminGeneralReportScheduleEmailBody";
            @__ctrl.Attributes.Add("data-issettingskey", "1");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Default Email Body"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the wrapped input for the email body, the second and last input that receives
        /// NoTrim set to "true".
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.adminwrappedinputctrl_ascx __BuildControlReportScheduleEmailBody() {
            global::ASP.adminwrappedinputctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.adminwrappedinputctrl_ascx();
            this.ReportScheduleEmailBody = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ReportScheduleEmailBody";
            @__ctrl.NoTrim = "true";
            return @__ctrl;
        }
        
        /// <summary>
        /// Label for the PasswordRequirement row; its text names pdf and excel documents, and it is
        /// the only label whose text includes parentheses.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralPasswordRequirement() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminGeneralPasswordRequirement = @__ctrl;
            @__ctrl.ID = "AdminGeneralPasswordRequirement";
            @__ctrl.Attributes.Add("data-issettingskey", "1");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Password Requirements (for pdf and excel documents)"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the wrapped input for the password requirement; unlike the email subject and body
        /// it sets no NoTrim value, only the ID.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.adminwrappedinputctrl_ascx __BuildControlPasswordRequirement() {
            global::ASP.adminwrappedinputctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.adminwrappedinputctrl_ascx();
            this.PasswordRequirement = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "PasswordRequirement";
            return @__ctrl;
        }
        
        /// <summary>
        /// Label for the last row, SchedulerRecipientWindow, shown as "Custom Scheduler Recipient
        /// Window".
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralSchedulerRecipientWindow() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminGeneralSchedulerRecipientWindow = @__ctrl;
            @__ctrl.ID = "AdminGeneralSchedulerRecipientWindow";
            @__ctrl.Attributes.Add("data-issettingskey", "1");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Custom Scheduler Recipient Window"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the wrapped input for the recipient window, the 22nd and final value control;
        /// like the password input it sets only its ID after initialization.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.adminwrappedinputctrl_ascx __BuildControlSchedulerRecipientWindow() {
            global::ASP.adminwrappedinputctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.adminwrappedinputctrl_ascx();
            this.SchedulerRecipientWindow = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "SchedulerRecipientWindow";
            return @__ctrl;
        }
        
        /// <summary>
        /// Assembles the panel by adding children to __ctrl, which FrameworkInitialize passes as
        /// this. Row n uses __ctrl(2n+1) for its label and __ctrl(2n+2) for its value: row 1 is
        /// __ctrl3 and __ctrl4, row 22 is __ctrl45 and __ctrl46, with __ctrl1 the close image and
        /// __ctrl2 the header text.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControlTree(global::ASP.admingeneralremoteexecutionctrl_ascx __ctrl) {
            // The close image is built and added before any HTML, so it renders ahead of the table
            // rather than inside it.
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl1 = this.__BuildControlCloseBtn();
            // One parser accessor serves the whole method; each AddParsedSubObject call appends to
            // the control's children, so the sequence of calls below is exactly the sequence in
            // the rendered output.
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
            @__parser.AddParsedSubObject(@__ctrl1);
            // Opens the table and its header row; the header cell spans two columns so the header
            // text sits above both the label column and the value column.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n<table class=\"wrAdminItemTable\">\r\n\t<tr class=\"wrAdminHeaderRow\">\r\n            <td class=\"wrAdminHeaderCell\" colspan=\"2\">"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl2 = this.__BuildControlAdminGeneralRemoteExecutionSettings();
            @__parser.AddParsedSubObject(@__ctrl2);
            // Closes the header cell and row and opens the first settings row. The tr id Tr11
            // lives inside a plain string, so it reaches the browser as HTML but is not a server
            // control and cannot be reached from code.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n    </tr>\r\n    <tr id=\"Tr11\" class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl3 = this.__BuildControlAdminGeneralEnableScheduling();
            @__parser.AddParsedSubObject(@__ctrl3);
            // Each row takes five steps: a literal that opens the row and label cell, the label
            // span, a literal that closes the label cell and opens the value cell, the value
            // control, and a literal that closes the row and opens the next. Removing a row
            // therefore means removing its pair of builder calls and merging the strings on either
            // side.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl4 = this.__BuildControlEnableScheduling();
            @__parser.AddParsedSubObject(@__ctrl4);
            // Closes the Enable Scheduling row and opens row two, whose HTML id is Tr1; the ids in
            // this table do not follow row order.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n        </td>\r\n    </tr>\r\n    <tr id=\"Tr1\" class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl5 = this.__BuildControlAdminGeneralShowScheduleReports();
            @__parser.AddParsedSubObject(@__ctrl5);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl6 = this.__BuildControlShowScheduleReports();
            @__parser.AddParsedSubObject(@__ctrl6);
            // Opens the fourth row with id Tr13; only some rows have ids, all of them written into
            // these literal strings.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n        </td>\r\n    </tr>\r\n    <tr id=\"Tr13\" class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl7 = this.__BuildControlAdminGeneralShowScheduleReportsEmail();
            @__parser.AddParsedSubObject(@__ctrl7);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl8 = this.__BuildControlShowScheduleReportsEmail();
            @__parser.AddParsedSubObject(@__ctrl8);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n        </td>\r\n    </tr>\r\n    <tr id=\"Tr14\" class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl9 = this.__BuildControlAdminGeneralShowScheduleReportsManager();
            @__parser.AddParsedSubObject(@__ctrl9);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl10 = this.__BuildControlShowScheduleReportsManager();
            @__parser.AddParsedSubObject(@__ctrl10);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n        </td>\r\n    </tr>\r\n    <tr id=\"Tr15\" class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl11 = this.__BuildControlAdminGeneralShowScheduleNoEndDate();
            @__parser.AddParsedSubObject(@__ctrl11);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl12 = this.__BuildControlShowScheduleNoEndDate();
            @__parser.AddParsedSubObject(@__ctrl12);
            // Opens the Intraday Recurrence row with id Tr2, between Tr15 and Tr16, again showing
            // that the ids are not numbered by position.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n        </td>\r\n    </tr>\r\n    <tr id=\"Tr2\" class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl13 = this.__BuildControlAdminGeneralShowScheduleIntradayRecurrence();
            @__parser.AddParsedSubObject(@__ctrl13);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl14 = this.__BuildControlShowScheduleIntradayRecurrence();
            @__parser.AddParsedSubObject(@__ctrl14);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n        </td>\r\n    </tr>\r\n    <tr id=\"Tr16\" class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl15 = this.__BuildControlAdminGeneralScheduleManagerViewLevel();
            @__parser.AddParsedSubObject(@__ctrl15);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl16 = this.__BuildControlScheduleManagerViewLevel();
            @__parser.AddParsedSubObject(@__ctrl16);
            // Opens the Email Scheduled Reports row with no id attribute; from here on only the
            // Delete Schedules row carries an id, Tr17.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n        </td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl17 = this.__BuildControlAdminGeneralEmailScheduledReports();
            @__parser.AddParsedSubObject(@__ctrl17);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl18 = this.__BuildControlEmailScheduledReports();
            @__parser.AddParsedSubObject(@__ctrl18);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t</td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl19 = this.__BuildControlAdminGeneralEnableBatchReports();
            @__parser.AddParsedSubObject(@__ctrl19);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl20 = this.__BuildControlEnableBatchReports();
            @__parser.AddParsedSubObject(@__ctrl20);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t</td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl21 = this.__BuildControlAdminGeneralShowScheduleDeliveryTypeOptions();
            @__parser.AddParsedSubObject(@__ctrl21);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl22 = this.__BuildControlShowScheduleDeliveryTypeOptions();
            @__parser.AddParsedSubObject(@__ctrl22);
            // Opens the secure channel row; it and the rows after it up to the queue service row
            // have no id attributes.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t</td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl23 = this.__BuildControlAdminGeneralUseSecureRemotingChannel();
            @__parser.AddParsedSubObject(@__ctrl23);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl24 = this.__BuildControlUseSecureRemotingChannel();
            @__parser.AddParsedSubObject(@__ctrl24);
            // Opens the row for the first nested checkable text input; its value cell is written
            // the same way as a select row, with a newline and tabs before the control.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t</td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl25 = this.__BuildControlAdminGeneralScheduleRemotingHost();
            @__parser.AddParsedSubObject(@__ctrl25);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">\r\n\t\t\t"));
            global::ASP.admincheckabletextinputctrl_ascx @__ctrl26 = this.__BuildControlScheduleRemotingHost();
            @__parser.AddParsedSubObject(@__ctrl26);
            // Closes the Schedule Remoting Host row; the extra blank line inside this string is
            // only whitespace between rows in the HTML output.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t</td>\r\n    </tr>\r\n\r\n    <tr class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl27 = this.__BuildControlAdminGeneralExecuteRemotely();
            @__parser.AddParsedSubObject(@__ctrl27);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl28 = this.__BuildControlExecuteRemotely();
            @__parser.AddParsedSubObject(@__ctrl28);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n        </td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl29 = this.__BuildControlAdminGeneralUseExecutionCache();
            @__parser.AddParsedSubObject(@__ctrl29);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl30 = this.__BuildControlUseExecutionCache();
            @__parser.AddParsedSubObject(@__ctrl30);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n        </td>\r\n    </tr>\r\n\r\n    <tr class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl31 = this.__BuildControlAdminGeneralAccessDataSourcesRemotely();
            @__parser.AddParsedSubObject(@__ctrl31);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl32 = this.__BuildControlAccessDataSourcesRemotely();
            @__parser.AddParsedSubObject(@__ctrl32);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n        </td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl33 = this.__BuildControlAdminGeneralSynchronousRemotingHost();
            @__parser.AddParsedSubObject(@__ctrl33);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">\r\n\t\t\t"));
            // Adds the second nested checkable text input in the same position a select would
            // take, so the row's HTML matches the select rows.
            global::ASP.admincheckabletextinputctrl_ascx @__ctrl34 = this.__BuildControlSynchronousRemotingHost();
            @__parser.AddParsedSubObject(@__ctrl34);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t</td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl35 = this.__BuildControlAdminGeneralSchedulerQueueService();
            @__parser.AddParsedSubObject(@__ctrl35);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">\r\n\t\t\t"));
            global::ASP.admincheckabletextinputctrl_ascx @__ctrl36 = this.__BuildControlSchedulerQueueService();
            @__parser.AddParsedSubObject(@__ctrl36);
            // Opens the Delete Schedules row with id Tr17, the last row in the table that carries
            // an id.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t</td>\r\n    </tr>\r\n    <tr id=\"Tr17\" class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl37 = this.__BuildControlAdminGeneralDeleteSchedulesUponReportDeletion();
            @__parser.AddParsedSubObject(@__ctrl37);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl38 = this.__BuildControlDeleteSchedulesUponReportDeletion();
            @__parser.AddParsedSubObject(@__ctrl38);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n        </td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl39 = this.__BuildControlAdminGeneralReportScheduleEmailSubject();
            @__parser.AddParsedSubObject(@__ctrl39);
            // For the wrapped input rows, the value cell opens without the newline and tab
            // indentation used by select rows, so the input's output follows the td tag directly.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">"));
            global::ASP.adminwrappedinputctrl_ascx @__ctrl40 = this.__BuildControlReportScheduleEmailSubject();
            @__parser.AddParsedSubObject(@__ctrl40);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl41 = this.__BuildControlAdminGeneralReportScheduleEmailBody();
            @__parser.AddParsedSubObject(@__ctrl41);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">"));
            global::ASP.adminwrappedinputctrl_ascx @__ctrl42 = this.__BuildControlReportScheduleEmailBody();
            @__parser.AddParsedSubObject(@__ctrl42);
            // Closes the email subject row and opens the email body row, with the same tight value
            // cell as the subject row.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl43 = this.__BuildControlAdminGeneralPasswordRequirement();
            @__parser.AddParsedSubObject(@__ctrl43);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">"));
            global::ASP.adminwrappedinputctrl_ascx @__ctrl44 = this.__BuildControlPasswordRequirement();
            @__parser.AddParsedSubObject(@__ctrl44);
            // Closes the password requirement row and opens the final row for the recipient
            // window.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl45 = this.__BuildControlAdminGeneralSchedulerRecipientWindow();
            @__parser.AddParsedSubObject(@__ctrl45);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">"));
            global::ASP.adminwrappedinputctrl_ascx @__ctrl46 = this.__BuildControlSchedulerRecipientWindow();
            @__parser.AddParsedSubObject(@__ctrl46);
            // Closes the last value cell, the last row and the table; nothing is added after this
            // string, so it ends the control's content.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n    </tr>\r\n</table>\r\n"));
        }
        
        /// <summary>
        /// Builds the child controls in FrameworkInitialize, which ASP.NET calls before the
        /// control's Init, so the children and the base-class fields they fill exist before any
        /// lifecycle event or postback data loading touches them.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            // The base implementation runs first; the tree is then built onto this same instance,
            // so base initialization does not see a half-built tree.
            base.FrameworkInitialize();
            // Passes this as the container, so every child from the close image to the closing
            // table tag hangs directly off this user control.
            this.__BuildControlTree(this);
            // the controls of the code-behind that this compiled version does not build
            AdminMarkup.Fields(this, typeof(global::WebReports.UI.Controls.AdminGeneralRemoteExecutionCtrl));
        }
    }
}
