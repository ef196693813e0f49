/*
 * Builds the server-side control tree for an admin filter-settings panel. The panel is a close
 * image followed by an HTML table: a header row captioned "Filter Settings", then eleven rows that
 * each pair a caption span with a value control. Each private build method creates one control,
 * stores it in a same-named member that this class inherits (none is declared here), sets its ID
 * and attributes, and returns it. __BuildControlTree calls those methods in rendering order and
 * appends each result, interleaved with literal HTML fragments, to this control.
 * FrameworkInitialize runs base setup before that tree build, so the inherited members are only
 * populated once it has finished.
 */
namespace ASP
{
    /// <summary>
    /// admingeneralfilterctrl_ascx
    /// </summary>
    public class admingeneralfilterctrl_ascx : global::WebReports.UI.Controls.AdminGeneralFilterCtrl
    {
        /// <summary>
        /// Static, so one value is shared by every instance of this control in the application
        /// domain. The constructor sets it to true on the first construction, and nothing in this
        /// class sets it back.
        /// </summary>
        private static bool @__initialized;

        /// <summary>
        /// admingeneralfilterctrl_ascx Constructor
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        public admingeneralfilterctrl_ascx()
        {
            // The virtual path is relative to the application root and names the control's own
            // markup file. Because the path sits in the root folder, any URL this control resolves
            // relative to itself is resolved against the root folder.
            this.AppRelativeVirtualPath = "~/AdminGeneralFilterCtrl.ascx";
            // The test and the write are not locked, so two instances constructed at the same
            // moment may both enter the block. Both only write true, so the end state is the same
            // either way.
            if ((global::ASP.admingeneralfilterctrl_ascx.@__initialized == false))
            {
                global::ASP.admingeneralfilterctrl_ascx.@__initialized = true;
            }
        }

        /// <summary>
        /// Profile property.
        /// </summary>
        protected global::System.Web.Profile.DefaultProfile Profile
        {
            get
            {
                // An explicit reference cast: if the request's profile object is not a
                // DefaultProfile, the cast throws InvalidCastException rather than yielding null.
                // A null profile passes through as null.
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }

        /// <summary>
        /// ApplicationInstance property.
        /// </summary>
        protected global::ASP.global_asax ApplicationInstance
        {
            get
            {
                // Same cast pattern as Profile. It throws InvalidCastException if the running
                // application object is not global_asax, and a null instance comes back as null.
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }

        /// <summary>
        /// Build Control CloseBtn.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlCloseBtn()
        {

            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;

            #line 1 "AdminGeneralFilterCtrl.ascx"
            // Every build method in this class keeps one order: create the control, store it in
            // the inherited member, set its ID and attributes, then return it. Because the member
            // is assigned before any property, it already points at this object while the
            // properties are being filled in.
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();

            #line default
            #line hidden
            // Stores the reference so other code in this control can reach the image by member
            // name, without a FindControl lookup on its ID.
            this.CloseBtn = @__ctrl;

            #line 3 "AdminGeneralFilterCtrl.ascx"
            @__ctrl.Alt = "";

            #line default
            #line hidden

            #line 3 "AdminGeneralFilterCtrl.ascx"
            // The path has no leading ~ or slash, so it is relative. Which folder it points into
            // depends on how the URL is resolved when the image renders.
            @__ctrl.Src = "Images/CloseButtonSmall.png";

            #line default
            #line hidden

            #line 3 "AdminGeneralFilterCtrl.ascx"
            // This is the server ID. The user control is a naming container, so the client id that
            // appears in the page is derived from this value plus the ids of the containers above
            // it, and need not equal "CloseBtn".
            @__ctrl.ID = "CloseBtn";

            #line default
            #line hidden

            #line 3 "AdminGeneralFilterCtrl.ascx"
            // Set through the Attributes collection because HtmlImage has no CssClass property.
            // The string is written as the class attribute exactly as given.
            @__ctrl.Attributes["class"] = "wrAdminItemCloseBtn";

            #line default
            #line hidden
            // This method does not add the image to any collection. __BuildControlTree appends the
            // returned object as the first child of this control.
            return @__ctrl;
        }

        /// <summary>
        /// Build Control AdminGeneralFilterSettings.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralFilterSettings()
        {

            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;

            #line 7 "AdminGeneralFilterCtrl.ascx"
            // HtmlGenericControl renders whatever tag name its constructor gets, here a span, with
            // the ID and children set below.
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");

            #line default
            #line hidden
            // Assigned before the ID and caption are set, following the same order as the other
            // build methods.
            this.AdminGeneralFilterSettings = @__ctrl;

            #line 7 "AdminGeneralFilterCtrl.ascx"
            // Unlike every row caption below, this header span gets no data-issettingskey
            // attribute.
            @__ctrl.ID = "AdminGeneralFilterSettings";

            #line default
            #line hidden

            #line 7 "AdminGeneralFilterCtrl.ascx"
            ((global::System.Web.UI.IParserAccessor)(@__ctrl)).AddParsedSubObject(new global::System.Web.UI.LiteralControl("Filter Settings"));

            #line default
            #line hidden
            // The only child is the "Filter Settings" caption literal. __BuildControlTree places
            // this span inside the header cell whose colspan of 2 stretches it across both the
            // caption and value columns.
            return @__ctrl;
        }

        /// <summary>
        /// Build Control AdminGeneralShowGroupFilters.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralShowGroupFilters()
        {

            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;

            #line 14 "AdminGeneralFilterCtrl.ascx"
            // Caption span for the first settings row. Its text is supplied as a literal child
            // rather than through InnerText.
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");

            #line default
            #line hidden
            this.AdminGeneralShowGroupFilters = @__ctrl;

            #line 14 "AdminGeneralFilterCtrl.ascx"
            @__ctrl.ID = "AdminGeneralShowGroupFilters";

            #line default
            #line hidden

            #line 14 "AdminGeneralFilterCtrl.ascx"
            // Each of the eleven row caption spans in this table carries this attribute with the
            // value "1", and the header span does not. A selector on the attribute therefore
            // matches exactly the eleven row captions.
            @__ctrl.Attributes["data-issettingskey"] = "1";

            #line default
            #line hidden

            #line 14 "AdminGeneralFilterCtrl.ascx"
            ((global::System.Web.UI.IParserAccessor)(@__ctrl)).AddParsedSubObject(new global::System.Web.UI.LiteralControl("Show Group (Min/Max) Filters"));

            #line default
            #line hidden
            // Returns the span with its caption. The matching setting control is a separate
            // select, built by __BuildControlShowGroupFilters and placed in the next cell of the
            // same row.
            return @__ctrl;
        }

        /// <summary>
        /// Build Control ShowGroupFilters.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlShowGroupFilters()
        {

            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;

            #line 16 "AdminGeneralFilterCtrl.ascx"
            // HtmlSelect starts with no items, and this method adds none. The rendered list is
            // empty unless options are added later in the request, before rendering.
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();

            #line default
            #line hidden
            // The select is exposed through the inherited ShowGroupFilters member; reading its
            // value is left to code outside this class.
            this.ShowGroupFilters = @__ctrl;

            #line 16 "AdminGeneralFilterCtrl.ascx"
            @__ctrl.ID = "ShowGroupFilters";

            #line default
            #line hidden

            #line 16 "AdminGeneralFilterCtrl.ascx"
            // Both class names share one attribute, separated by a space. Every select in this
            // table receives this exact pair, so the eight dropdowns share one styling.
            @__ctrl.Attributes["class"] = "wrSelect1 wrAdminFullWidthDD";

            #line default
            #line hidden
            // Returned to __BuildControlTree, which appends it between the literal that opens the
            // value cell and the literal that closes the row.
            return @__ctrl;
        }

        /// <summary>
        /// Build Control AdminGeneralShowTopNFilters.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralShowTopNFilters()
        {

            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;

            #line 25 "AdminGeneralFilterCtrl.ascx"
            // Caption span for the second row; same shape as the other row captions: span tag, ID,
            // marker attribute and one caption literal.
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");

            #line default
            #line hidden
            this.AdminGeneralShowTopNFilters = @__ctrl;

            #line 25 "AdminGeneralFilterCtrl.ascx"
            @__ctrl.ID = "AdminGeneralShowTopNFilters";

            #line default
            #line hidden

            #line 25 "AdminGeneralFilterCtrl.ascx"
            // Same marker value as the other row captions; dropping it leaves this caption out of
            // any selection made on the attribute.
            @__ctrl.Attributes["data-issettingskey"] = "1";

            #line default
            #line hidden

            #line 25 "AdminGeneralFilterCtrl.ascx"
            ((global::System.Web.UI.IParserAccessor)(@__ctrl)).AddParsedSubObject(new global::System.Web.UI.LiteralControl("Show Top N Filters"));

            #line default
            #line hidden
            // Returns the caption span; its paired select is built by __BuildControlShowTopN.
            return @__ctrl;
        }

        /// <summary>
        /// Build Control ShowTopN.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlShowTopN()
        {

            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;

            #line 27 "AdminGeneralFilterCtrl.ascx"
            // Created with no options; as with every select here, its items are not filled in by
            // this class.
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();

            #line default
            #line hidden
            this.ShowTopN = @__ctrl;

            #line 27 "AdminGeneralFilterCtrl.ascx"
            // The ID matches the inherited member name ShowTopN, so the member and the server ID
            // refer to the same object.
            @__ctrl.ID = "ShowTopN";

            #line default
            #line hidden

            #line 27 "AdminGeneralFilterCtrl.ascx"
            // Same two-class value as the other selects, written as one attribute string.
            @__ctrl.Attributes["class"] = "wrSelect1 wrAdminFullWidthDD";

            #line default
            #line hidden
            return @__ctrl;
        }

        /// <summary>
        /// Build Control AdminGeneralAllowExecuteNewFilters.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralAllowExecuteNewFilters()
        {

            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;

            #line 36 "AdminGeneralFilterCtrl.ascx"
            // Caption span for the third row, which pairs with the AllowExecuteNewFilters select.
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");

            #line default
            #line hidden
            this.AdminGeneralAllowExecuteNewFilters = @__ctrl;

            #line 36 "AdminGeneralFilterCtrl.ascx"
            @__ctrl.ID = "AdminGeneralAllowExecuteNewFilters";

            #line default
            #line hidden

            #line 36 "AdminGeneralFilterCtrl.ascx"
            // Row-caption marker, identical on all eleven caption spans.
            @__ctrl.Attributes["data-issettingskey"] = "1";

            #line default
            #line hidden

            #line 36 "AdminGeneralFilterCtrl.ascx"
            ((global::System.Web.UI.IParserAccessor)(@__ctrl)).AddParsedSubObject(new global::System.Web.UI.LiteralControl("Allow New Filters at Execution"));

            #line default
            #line hidden
            // Only the span and its caption literal are returned; the row markup around it comes
            // from __BuildControlTree.
            return @__ctrl;
        }

        /// <summary>
        /// Build Control AllowExecuteNewFilters.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlAllowExecuteNewFilters()
        {

            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;

            #line 38 "AdminGeneralFilterCtrl.ascx"
            // Empty select for the third row; its ID and member name are both
            // AllowExecuteNewFilters.
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();

            #line default
            #line hidden
            this.AllowExecuteNewFilters = @__ctrl;

            #line 38 "AdminGeneralFilterCtrl.ascx"
            @__ctrl.ID = "AllowExecuteNewFilters";

            #line default
            #line hidden

            #line 38 "AdminGeneralFilterCtrl.ascx"
            // Shared dropdown classes; changing them here affects only this select, since each
            // build method sets its own copy of the string.
            @__ctrl.Attributes["class"] = "wrSelect1 wrAdminFullWidthDD";

            #line default
            #line hidden
            return @__ctrl;
        }

        /// <summary>
        /// Build Control AdminGeneralReadFilterValues.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralReadFilterValues()
        {

            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;

            #line 47 "AdminGeneralFilterCtrl.ascx"
            // Caption span for the fourth row, captioned "Read Database for Filter Values".
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");

            #line default
            #line hidden
            this.AdminGeneralReadFilterValues = @__ctrl;

            #line 47 "AdminGeneralFilterCtrl.ascx"
            @__ctrl.ID = "AdminGeneralReadFilterValues";

            #line default
            #line hidden

            #line 47 "AdminGeneralFilterCtrl.ascx"
            // Row-caption marker as on the other rows.
            @__ctrl.Attributes["data-issettingskey"] = "1";

            #line default
            #line hidden

            #line 47 "AdminGeneralFilterCtrl.ascx"
            ((global::System.Web.UI.IParserAccessor)(@__ctrl)).AddParsedSubObject(new global::System.Web.UI.LiteralControl("Read Database for Filter Values"));

            #line default
            #line hidden
            // Returns the caption; the select for this row is built by
            // __BuildControlReadFilterValues.
            return @__ctrl;
        }

        /// <summary>
        /// Build Control ReadFilterValues.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlReadFilterValues()
        {

            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;

            #line 49 "AdminGeneralFilterCtrl.ascx"
            // Empty select for the fourth row, stored in the inherited ReadFilterValues member.
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();

            #line default
            #line hidden
            this.ReadFilterValues = @__ctrl;

            #line 49 "AdminGeneralFilterCtrl.ascx"
            @__ctrl.ID = "ReadFilterValues";

            #line default
            #line hidden

            #line 49 "AdminGeneralFilterCtrl.ascx"
            // Same class pair as the other selects.
            @__ctrl.Attributes["class"] = "wrSelect1 wrAdminFullWidthDD";

            #line default
            #line hidden
            return @__ctrl;
        }

        /// <summary>
        /// Build Control AdminGeneralAllowDependentFilters.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralAllowDependentFilters()
        {

            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;

            #line 57 "AdminGeneralFilterCtrl.ascx"
            // Caption span for the fifth row. In the page, this row's tr element carries the id
            // "Tr12" from the surrounding literal markup.
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");

            #line default
            #line hidden
            this.AdminGeneralAllowDependentFilters = @__ctrl;

            #line 57 "AdminGeneralFilterCtrl.ascx"
            @__ctrl.ID = "AdminGeneralAllowDependentFilters";

            #line default
            #line hidden

            #line 57 "AdminGeneralFilterCtrl.ascx"
            // Row-caption marker as on the other rows.
            @__ctrl.Attributes["data-issettingskey"] = "1";

            #line default
            #line hidden

            #line 57 "AdminGeneralFilterCtrl.ascx"
            ((global::System.Web.UI.IParserAccessor)(@__ctrl)).AddParsedSubObject(new global::System.Web.UI.LiteralControl("Allow Filter Dependencies"));

            #line default
            #line hidden
            // Returns the caption span with its "Allow Filter Dependencies" literal.
            return @__ctrl;
        }

        /// <summary>
        /// Build Control AllowDependentFilters.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlAllowDependentFilters()
        {

            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;

            #line 59 "AdminGeneralFilterCtrl.ascx"
            // Empty select for the fifth row, stored in AllowDependentFilters.
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();

            #line default
            #line hidden
            this.AllowDependentFilters = @__ctrl;

            #line 59 "AdminGeneralFilterCtrl.ascx"
            @__ctrl.ID = "AllowDependentFilters";

            #line default
            #line hidden

            #line 59 "AdminGeneralFilterCtrl.ascx"
            // Same class pair as the other selects.
            @__ctrl.Attributes["class"] = "wrSelect1 wrAdminFullWidthDD";

            #line default
            #line hidden
            return @__ctrl;
        }

        /// <summary>
        /// Build Control AdminGeneralShowFilterDescription.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralShowFilterDescription()
        {

            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;

            #line 67 "AdminGeneralFilterCtrl.ascx"
            // Caption span for the sixth row, captioned "Show Description in Filters Dialog".
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");

            #line default
            #line hidden
            this.AdminGeneralShowFilterDescription = @__ctrl;

            #line 67 "AdminGeneralFilterCtrl.ascx"
            @__ctrl.ID = "AdminGeneralShowFilterDescription";

            #line default
            #line hidden

            #line 67 "AdminGeneralFilterCtrl.ascx"
            // Row-caption marker as on the other rows.
            @__ctrl.Attributes["data-issettingskey"] = "1";

            #line default
            #line hidden

            #line 67 "AdminGeneralFilterCtrl.ascx"
            ((global::System.Web.UI.IParserAccessor)(@__ctrl)).AddParsedSubObject(new global::System.Web.UI.LiteralControl("Show Description in Filters Dialog"));

            #line default
            #line hidden
            // Returns the caption; its select comes from __BuildControlShowFilterDescription.
            return @__ctrl;
        }

        /// <summary>
        /// Build Control ShowFilterDescription.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlShowFilterDescription()
        {

            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;

            #line 69 "AdminGeneralFilterCtrl.ascx"
            // Empty select for the sixth row, stored in ShowFilterDescription.
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();

            #line default
            #line hidden
            this.ShowFilterDescription = @__ctrl;

            #line 69 "AdminGeneralFilterCtrl.ascx"
            @__ctrl.ID = "ShowFilterDescription";

            #line default
            #line hidden

            #line 69 "AdminGeneralFilterCtrl.ascx"
            // Same class pair as the other selects.
            @__ctrl.Attributes["class"] = "wrSelect1 wrAdminFullWidthDD";

            #line default
            #line hidden
            return @__ctrl;
        }

        /// <summary>
        /// Build Control AdminGeneralDefaultFilterExecutionWindow.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralDefaultFilterExecutionWindow()
        {

            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;

            #line 78 "AdminGeneralFilterCtrl.ascx"
            // Caption span for the seventh row, captioned "Default Filter Execution Window".
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");

            #line default
            #line hidden
            this.AdminGeneralDefaultFilterExecutionWindow = @__ctrl;

            #line 78 "AdminGeneralFilterCtrl.ascx"
            @__ctrl.ID = "AdminGeneralDefaultFilterExecutionWindow";

            #line default
            #line hidden

            #line 78 "AdminGeneralFilterCtrl.ascx"
            // Row-caption marker as on the other rows.
            @__ctrl.Attributes["data-issettingskey"] = "1";

            #line default
            #line hidden

            #line 78 "AdminGeneralFilterCtrl.ascx"
            ((global::System.Web.UI.IParserAccessor)(@__ctrl)).AddParsedSubObject(new global::System.Web.UI.LiteralControl("Default Filter Execution Window"));

            #line default
            #line hidden
            // Returns the caption; its select comes from
            // __BuildControlDefaultFilterExecutionWindow.
            return @__ctrl;
        }

        /// <summary>
        /// Build Control DefaultFilterExecutionWindow.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlDefaultFilterExecutionWindow()
        {

            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;

            #line 80 "AdminGeneralFilterCtrl.ascx"
            // Empty select for the seventh row. The tenth row holds a different kind of control
            // for its execution-window value, built by __BuildControlFilterExecutionWindow.
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();

            #line default
            #line hidden
            this.DefaultFilterExecutionWindow = @__ctrl;

            #line 80 "AdminGeneralFilterCtrl.ascx"
            @__ctrl.ID = "DefaultFilterExecutionWindow";

            #line default
            #line hidden

            #line 80 "AdminGeneralFilterCtrl.ascx"
            // Same class pair as the other selects.
            @__ctrl.Attributes["class"] = "wrSelect1 wrAdminFullWidthDD";

            #line default
            #line hidden
            return @__ctrl;
        }

        /// <summary>
        /// Build Control AdminGeneralChangeableFilterExecutionWindow.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralChangeableFilterExecutionWindow()
        {

            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;

            #line 88 "AdminGeneralFilterCtrl.ascx"
            // Caption span for the eighth row, which pairs with the
            // ChangeableFilterExecutionWindow select.
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");

            #line default
            #line hidden
            this.AdminGeneralChangeableFilterExecutionWindow = @__ctrl;

            #line 88 "AdminGeneralFilterCtrl.ascx"
            @__ctrl.ID = "AdminGeneralChangeableFilterExecutionWindow";

            #line default
            #line hidden

            #line 88 "AdminGeneralFilterCtrl.ascx"
            // Row-caption marker as on the other rows.
            @__ctrl.Attributes["data-issettingskey"] = "1";

            #line default
            #line hidden

            #line 88 "AdminGeneralFilterCtrl.ascx"
            ((global::System.Web.UI.IParserAccessor)(@__ctrl)).AddParsedSubObject(new global::System.Web.UI.LiteralControl("Allow Filter Dependencies"));

            #line default
            #line hidden
            // Returns the caption span with the caption literal added above.
            return @__ctrl;
        }

        /// <summary>
        /// Build Control ChangeableFilterExecutionWindow.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlChangeableFilterExecutionWindow()
        {

            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;

            #line 90 "AdminGeneralFilterCtrl.ascx"
            // Empty select for the eighth row, stored in ChangeableFilterExecutionWindow.
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();

            #line default
            #line hidden
            this.ChangeableFilterExecutionWindow = @__ctrl;

            #line 90 "AdminGeneralFilterCtrl.ascx"
            @__ctrl.ID = "ChangeableFilterExecutionWindow";

            #line default
            #line hidden

            #line 90 "AdminGeneralFilterCtrl.ascx"
            // Same class pair as the other selects.
            @__ctrl.Attributes["class"] = "wrSelect1 wrAdminFullWidthDD";

            #line default
            #line hidden
            return @__ctrl;
        }
        
        /// <summary>
        /// Build Control AdminGeneralIncludeNotFilterNullValues.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralIncludeNotFilterNullValues()
        {

            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;

            #line 98 "AdminGeneralFilterCtrl.ascx"
            // Caption span for the ninth row. The caption text added below is the bare identifier
            // string itself.
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");

            #line default
            #line hidden
            this.AdminGeneralIncludeNotFilterNullValues = @__ctrl;

            #line 98 "AdminGeneralFilterCtrl.ascx"
            @__ctrl.ID = "AdminGeneralIncludeNotFilterNullValues";

            #line default
            #line hidden

            #line 98 "AdminGeneralFilterCtrl.ascx"
            // Row-caption marker as on the other rows.
            @__ctrl.Attributes["data-issettingskey"] = "1";

            #line default
            #line hidden

            #line 98 "AdminGeneralFilterCtrl.ascx"
            ((global::System.Web.UI.IParserAccessor)(@__ctrl)).AddParsedSubObject(new global::System.Web.UI.LiteralControl("IncludeNotFilterNullValues"));

            #line default
            #line hidden
            // Returns the caption; its select comes from __BuildControlIncludeNotFilterNullValues.
            return @__ctrl;
        }

        /// <summary>
        /// Build Control IncludeNotFilterNullValues.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlIncludeNotFilterNullValues()
        {

            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;

            #line 100 "AdminGeneralFilterCtrl.ascx"
            // Last of the eight selects in the table; it has no items when it is created.
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();

            #line default
            #line hidden
            this.IncludeNotFilterNullValues = @__ctrl;

            #line 100 "AdminGeneralFilterCtrl.ascx"
            @__ctrl.ID = "IncludeNotFilterNullValues";

            #line default
            #line hidden

            #line 100 "AdminGeneralFilterCtrl.ascx"
            // Same class pair as the other selects.
            @__ctrl.Attributes["class"] = "wrSelect1 wrAdminFullWidthDD";

            #line default
            #line hidden
            return @__ctrl;
        }

        /// <summary>
        /// Build Control AdminGeneralFilterExecutionWindow.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralFilterExecutionWindow()
        {

            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;

            #line 108 "AdminGeneralFilterCtrl.ascx"
            // Caption span for the tenth row, captioned "Custom Filter Execution Window".
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");

            #line default
            #line hidden
            this.AdminGeneralFilterExecutionWindow = @__ctrl;

            #line 108 "AdminGeneralFilterCtrl.ascx"
            @__ctrl.ID = "AdminGeneralFilterExecutionWindow";

            #line default
            #line hidden

            #line 108 "AdminGeneralFilterCtrl.ascx"
            // Row-caption marker as on the other rows.
            @__ctrl.Attributes["data-issettingskey"] = "1";

            #line default
            #line hidden

            #line 108 "AdminGeneralFilterCtrl.ascx"
            ((global::System.Web.UI.IParserAccessor)(@__ctrl)).AddParsedSubObject(new global::System.Web.UI.LiteralControl("Custom Filter Execution Window"));

            #line default
            #line hidden
            // Returns the caption; the value cell beside it holds a nested user control rather
            // than a select.
            return @__ctrl;
        }

        /// <summary>
        /// Build Control FilterExecutionWindow.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.adminwrappedinputctrl_ascx __BuildControlFilterExecutionWindow()
        {

            global::ASP.adminwrappedinputctrl_ascx @__ctrl;

            #line 110 "AdminGeneralFilterCtrl.ascx"
            // The value control for this row is an adminwrappedinputctrl_ascx user control, so no
            // select class attribute is applied here.
            @__ctrl = new global::ASP.adminwrappedinputctrl_ascx();

            #line default
            #line hidden
            // The inherited member is set before initialization, so it already refers to the
            // nested control while that control builds its own tree.
            this.FilterExecutionWindow = @__ctrl;

            #line 110 "AdminGeneralFilterCtrl.ascx"
            // A user control created in code must be initialized with InitializeAsUserControl.
            // This runs the nested control's own FrameworkInitialize, so its children exist, and
            // attaches it to this control's page.
            @__ctrl.InitializeAsUserControl(this.Page);

            #line default
            #line hidden

            #line 110 "AdminGeneralFilterCtrl.ascx"
            // The ID is set only after initialization, so while the nested control builds its own
            // tree its ID is still unset.
            @__ctrl.ID = "FilterExecutionWindow";

            #line default
            #line hidden
            return @__ctrl;
        }

        /// <summary>
        /// Build Control AdminGeneralFilterRestoreDateFilterFunctions.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralFilterRestoreDateFilterFunctions()
        {

            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;

            #line 118 "AdminGeneralFilterCtrl.ascx"
            // Caption span for the eleventh and last row, captioned "Restore All Date Filter
            // Functions".
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");

            #line default
            #line hidden
            this.AdminGeneralFilterRestoreDateFilterFunctions = @__ctrl;

            #line 118 "AdminGeneralFilterCtrl.ascx"
            @__ctrl.ID = "AdminGeneralFilterRestoreDateFilterFunctions";

            #line default
            #line hidden

            #line 118 "AdminGeneralFilterCtrl.ascx"
            // Row-caption marker as on the other rows.
            @__ctrl.Attributes["data-issettingskey"] = "1";

            #line default
            #line hidden

            #line 118 "AdminGeneralFilterCtrl.ascx"
            ((global::System.Web.UI.IParserAccessor)(@__ctrl)).AddParsedSubObject(new global::System.Web.UI.LiteralControl("Restore All Date Filter Functions"));

            #line default
            #line hidden
            // Returns the caption; its value cell holds the imagebtn_ascx control from
            // __BuildControlRestoreDateFilterFunctions.
            return @__ctrl;
        }

        /// <summary>
        /// Build Control RestoreDateFilterFunctions.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.imagebtn_ascx __BuildControlRestoreDateFilterFunctions()
        {

            global::ASP.imagebtn_ascx @__ctrl;

            #line 120 "AdminGeneralFilterCtrl.ascx"
            // The last row's value control is an imagebtn_ascx user control instead of a select.
            @__ctrl = new global::ASP.imagebtn_ascx();

            #line default
            #line hidden
            this.RestoreDateFilterFunctions = @__ctrl;

            #line 120 "AdminGeneralFilterCtrl.ascx"
            // Initializes the nested control, running its own tree build, before its ID, CssClass
            // and ImageName are set.
            @__ctrl.InitializeAsUserControl(this.Page);

            #line default
            #line hidden

            #line 120 "AdminGeneralFilterCtrl.ascx"
            @__ctrl.ID = "RestoreDateFilterFunctions";

            #line default
            #line hidden

            #line 120 "AdminGeneralFilterCtrl.ascx"
            // CssClass and ImageName are members of imagebtn_ascx. Because they are assigned after
            // initialization, the nested control's children already exist when these values
            // arrive.
            @__ctrl.CssClass = "wrImageButton";

            #line default
            #line hidden

            #line 120 "AdminGeneralFilterCtrl.ascx"
            // Only the file name is given, with no folder, so which folder it is read from is
            // decided inside imagebtn_ascx.
            @__ctrl.ImageName = "Refresh.png";

            #line default
            #line hidden
            return @__ctrl;
        }

        /// <summary>
        /// Build Control Tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControlTree(global::ASP.admingeneralfilterctrl_ascx __ctrl)
        {

            #line 1 "AdminGeneralFilterCtrl.ascx"
            // The close image is built and appended first, so it becomes the first child and
            // renders before any table markup.
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl1 = this.__BuildControlCloseBtn();

            #line default
            #line hidden
            
            #line 1 "AdminGeneralFilterCtrl.ascx"
            // __ctrl is the instance that FrameworkInitialize passes in, the same object as this.
            // The IParserAccessor cast exposes AddParsedSubObject, which by default appends each
            // object to the Controls collection in call order.
            global::System.Web.UI.IParserAccessor @__parser1 = ((global::System.Web.UI.IParserAccessor)(@__ctrl));

            #line default
            #line hidden
            @__parser1.AddParsedSubObject(@__ctrl1);

            #line 1 "AdminGeneralFilterCtrl.ascx"
            // The literal fragments are not balanced HTML on their own. This one opens the table,
            // the header row and the header cell; the next one closes that cell after the caption
            // span. Any reordering or dropped call leaves the rendered table malformed.
            @__parser1.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n<table class=\"wrAdminItemTable\">\r\n\t<tr class=\"wrAdminHeaderRow\">\r\n\t\t<td class=\"" +
                        "wrAdminHeaderCell\" colspan=\"2\">"));

            #line default
            #line hidden
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl2 = this.__BuildControlAdminGeneralFilterSettings();
            @__parser1.AddParsedSubObject(@__ctrl2);

            #line 6 "AdminGeneralFilterCtrl.ascx"
            // Closes the header cell and row, then opens the first body row and its caption cell,
            // classed as a label cell.
            @__parser1.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n\t</tr>\r\n\t<tr class=\"wrAdminTableRow\">\r\n\t\t<td class=\"wrAdminTableC" +
                        "ell wrAdminLabelCell\">"));

            #line default
            #line hidden
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl3 = this.__BuildControlAdminGeneralShowGroupFilters();
            @__parser1.AddParsedSubObject(@__ctrl3);

            #line 135 "AdminGeneralFilterCtrl.ascx"
            // Each row follows the same pattern: caption span, a literal that closes the caption
            // cell and opens the value cell, the value control, then a literal that closes the row
            // and opens the next one.
            @__parser1.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n\t\t<td class=\"wrAdminTableCell\">\r\n\t\t\t"));

            #line default
            #line hidden
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl4 = this.__BuildControlShowGroupFilters();
            @__parser1.AddParsedSubObject(@__ctrl4);

            #line 138 "AdminGeneralFilterCtrl.ascx"
            // Closes the first row and opens the second; the trailing caption-cell tag is
            // completed by the span appended next.
            @__parser1.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t</td>\r\n\t</tr>\r\n\t<tr class=\"wrAdminTableRow\">\r\n\t\t<td class=\"wrAdminTableC" +
                        "ell wrAdminLabelCell\">"));

            #line default
            #line hidden
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl5 = this.__BuildControlAdminGeneralShowTopNFilters();
            @__parser1.AddParsedSubObject(@__ctrl5);

            #line 145 "AdminGeneralFilterCtrl.ascx"
            @__parser1.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n\t\t<td class=\"wrAdminTableCell\">\r\n\t\t\t"));

            #line default
            #line hidden
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl6 = this.__BuildControlShowTopN();
            @__parser1.AddParsedSubObject(@__ctrl6);

            #line 148 "AdminGeneralFilterCtrl.ascx"
            // Same close-and-open fragment as the rows before it, now leading into the third row's
            // caption cell.
            @__parser1.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t</td>\r\n\t</tr>\r\n\t<tr class=\"wrAdminTableRow\">\r\n\t\t<td class=\"wrAdminTableC" +
                        "ell wrAdminLabelCell\">"));

            #line default
            #line hidden
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl7 = this.__BuildControlAdminGeneralAllowExecuteNewFilters();
            @__parser1.AddParsedSubObject(@__ctrl7);

            #line 155 "AdminGeneralFilterCtrl.ascx"
            @__parser1.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n\t\t<td class=\"wrAdminTableCell\">\r\n\t\t\t"));

            #line default
            #line hidden
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl8 = this.__BuildControlAllowExecuteNewFilters();
            @__parser1.AddParsedSubObject(@__ctrl8);

            #line 158 "AdminGeneralFilterCtrl.ascx"
            @__parser1.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t</td>\r\n\t</tr>\r\n\t<tr class=\"wrAdminTableRow\">\r\n\t\t<td class=\"wrAdminTableC" +
                        "ell wrAdminLabelCell\">"));

            #line default
            #line hidden
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl9 = this.__BuildControlAdminGeneralReadFilterValues();
            @__parser1.AddParsedSubObject(@__ctrl9);

            #line 165 "AdminGeneralFilterCtrl.ascx"
            @__parser1.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n\t\t<td class=\"wrAdminTableCell\">\r\n\t\t\t"));

            #line default
            #line hidden
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl10 = this.__BuildControlReadFilterValues();
            @__parser1.AddParsedSubObject(@__ctrl10);

            #line 168 "AdminGeneralFilterCtrl.ascx"
            // This fragment gives the fifth row id="Tr12". It is plain literal text, not a server
            // control, so server code cannot find the row by that id.
            @__parser1.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t</td>\r\n\t</tr>\r\n\t<tr id=\"Tr12\" class=\"wrAdminTableRow\">\r\n\t\t<td" +
                        " class=\"wrAdminTableCell wrAdminLabelCell\">"));

            #line default
            #line hidden
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl11 = this.__BuildControlAdminGeneralAllowDependentFilters();
            @__parser1.AddParsedSubObject(@__ctrl11);

            #line 175 "AdminGeneralFilterCtrl.ascx"
            @__parser1.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n\t\t<td class=\"wrAdminTableCell\">\r\n\t\t\t"));

            #line default
            #line hidden
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl12 = this.__BuildControlAllowDependentFilters();
            @__parser1.AddParsedSubObject(@__ctrl12);

            #line 178 "AdminGeneralFilterCtrl.ascx"
            @__parser1.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t</td>\r\n\t</tr>\r\n\t<tr class=\"wrAdminTableRow\">\r\n\t\t<td class=\"wrAdminTableC" +
                        "ell wrAdminLabelCell\">"));

            #line default
            #line hidden
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl13 = this.__BuildControlAdminGeneralShowFilterDescription();
            @__parser1.AddParsedSubObject(@__ctrl13);

            #line 185 "AdminGeneralFilterCtrl.ascx"
            @__parser1.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n\t\t<td class=\"wrAdminTableCell\">\r\n\t\t\t"));

            #line default
            #line hidden
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl14 = this.__BuildControlShowFilterDescription();
            @__parser1.AddParsedSubObject(@__ctrl14);

            #line 188 "AdminGeneralFilterCtrl.ascx"
            @__parser1.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t</td>\r\n\t</tr>\r\n\t<tr class=\"wrAdminTableRow\">\r\n\t\t<td class=\"wrAdminTableC" +
                        "ell wrAdminLabelCell\">"));

            #line default
            #line hidden
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl15 = this.__BuildControlAdminGeneralDefaultFilterExecutionWindow();
            @__parser1.AddParsedSubObject(@__ctrl15);

            #line 195 "AdminGeneralFilterCtrl.ascx"
            @__parser1.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n\t\t<td class=\"wrAdminTableCell\">\r\n\t\t\t"));

            #line default
            #line hidden
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl16 = this.__BuildControlDefaultFilterExecutionWindow();
            @__parser1.AddParsedSubObject(@__ctrl16);

            #line 198 "AdminGeneralFilterCtrl.ascx"
            @__parser1.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t</td>\r\n\t</tr>\r\n\t<tr class=\"wrAdminTableRow\">\r\n\t\t<td class=\"wrAdminTableC" +
                        "ell wrAdminLabelCell\">"));

            #line default
            #line hidden
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl17 = this.__BuildControlAdminGeneralChangeableFilterExecutionWindow();
            @__parser1.AddParsedSubObject(@__ctrl17);

            #line 205 "AdminGeneralFilterCtrl.ascx"
            @__parser1.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n\t\t<td class=\"wrAdminTableCell\">\r\n\t\t\t"));

            #line default
            #line hidden
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl18 = this.__BuildControlChangeableFilterExecutionWindow();
            @__parser1.AddParsedSubObject(@__ctrl18);

            #line 208 "AdminGeneralFilterCtrl.ascx"
            // From here the fragments are indented with spaces instead of tabs. That changes only
            // whitespace in the output, not the table structure.
            @__parser1.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t</td>\r\n\t</tr>\r\n    <tr class=\"wrAdminTableRow\">\r\n        <td class=\"w" +
                        "rAdminTableCell wrAdminLabelCell\">"));

            #line default
            #line hidden
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl19 = this.__BuildControlAdminGeneralIncludeNotFilterNullValues();
            @__parser1.AddParsedSubObject(@__ctrl19);

            #line 215 "AdminGeneralFilterCtrl.ascx"
            @__parser1.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">\r\n\t\t\t"));

            #line default
            #line hidden
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl20 = this.__BuildControlIncludeNotFilterNullValues();
            @__parser1.AddParsedSubObject(@__ctrl20);

            #line 218 "AdminGeneralFilterCtrl.ascx"
            @__parser1.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n        </td>\r\n    </tr>\r\n\t<tr class=\"wrAdminTableRow\">\r\n\t\t<td cla" +
                        "ss=\"wrAdminTableCell wrAdminLabelCell\">"));

            #line default
            #line hidden
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl21 = this.__BuildControlAdminGeneralFilterExecutionWindow();
            @__parser1.AddParsedSubObject(@__ctrl21);

            #line 225 "AdminGeneralFilterCtrl.ascx"
            @__parser1.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n\t\t<td class=\"wrAdminTableCell\">\r\n\t\t\t"));

            #line default
            #line hidden
            // Appends the nested input control built above. Its own children were already built
            // during its InitializeAsUserControl call.
            global::ASP.adminwrappedinputctrl_ascx @__ctrl22 = this.__BuildControlFilterExecutionWindow();
            @__parser1.AddParsedSubObject(@__ctrl22);

            #line 228 "AdminGeneralFilterCtrl.ascx"
            @__parser1.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t</td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\">\r\n        <td cl" +
                        "ass=\"wrAdminTableCell wrAdminLabelCell\">"));

            #line default
            #line hidden
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl23 = this.__BuildControlAdminGeneralFilterRestoreDateFilterFunctions();
            @__parser1.AddParsedSubObject(@__ctrl23);

            #line 235 "AdminGeneralFilterCtrl.ascx"
            @__parser1.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">\r\n            "));

            #line default
            #line hidden
            // The image button is the last server control appended; only the closing literal
            // follows it.
            global::ASP.imagebtn_ascx @__ctrl24 = this.__BuildControlRestoreDateFilterFunctions();
            @__parser1.AddParsedSubObject(@__ctrl24);

            #line 238 "AdminGeneralFilterCtrl.ascx"
            // Closes the last cell and row and the table. With the default AddParsedSubObject,
            // Controls now holds 48 children: the 24 built controls alternating with 24 literals,
            // starting with the close image.
            @__parser1.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\t\r\n        </td>\r\n    </tr>\r\n</table>\r\n"));

            #line default
            #line hidden
        }
        
        /// <summary>
        /// FrameworkInitialize method.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize()
        {
            // Base setup runs first, so anything the base class prepares in FrameworkInitialize is
            // in place before any child is added.
            base.FrameworkInitialize();
            // Builds the whole child tree in one pass. Once this returns, every inherited member
            // that the build methods assign refers to its control.
            this.__BuildControlTree(this);
        }
    }
}
