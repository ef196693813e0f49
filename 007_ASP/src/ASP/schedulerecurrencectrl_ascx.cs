/*
 * Builds the server-side element tree for a schedule editing form. The form has a name section
 * with hidden inputs, an export type section with password fields, an execute-immediately
 * checkbox, a schedule time, a recurrence pattern chooser with one detail panel per pattern, and a
 * recurrence range. FrameworkInitialize runs __BuildControlTree, which calls the nested
 * __BuildControl* methods depth first. Each builder creates one element, stores it in the
 * inherited field of the same name and returns it, and its caller adds it to a parent between
 * LiteralControl runs of static markup. An open tag written in one literal is often closed in a
 * later one, so the order of the AddParsedSubObject calls is what keeps the rendered HTML well
 * nested. After the tree exists, FrameworkInitialize attaches a few more elements through
 * AdminMarkup.
 */
namespace ASP {
    using System;
    using System.Web;
    using System.Web.Caching;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using WebReports.UI.Controls;
    
    
    /// <summary>
    /// The class derives from ScheduleRecurrenceCtrl, so every this.X assigned in the builders is
    /// an inherited member. Base-class code can use each element through its field only after
    /// FrameworkInitialize has run; before that, none of these members holds an element built here.
    /// </summary>
    public class schedulerecurrencectrl_ascx : ScheduleRecurrenceCtrl {
        
        /// <summary>
        /// Static, so one flag is shared by every instance in the application domain. The
        /// constructor sets it on the first construction, and no member shown here reads it.
        /// </summary>
        private static bool @__initialized;
        
        /// <summary>
        /// Records the control's app-relative virtual path. UserControl derives its template source
        /// directory from this path, so URLs that the framework resolves relative to this control
        /// resolve against the application root.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        public schedulerecurrencectrl_ascx() {
            this.AppRelativeVirtualPath = "~/ScheduleRecurrenceCtrl.ascx";
            // The test and the assignment are not locked together, so two first constructions on
            // different threads can both enter. The body only ever writes true, so the flag ends
            // up the same either way.
            if ((schedulerecurrencectrl_ascx.@__initialized == false)) {
                schedulerecurrencectrl_ascx.@__initialized = true;
            }
        }
        
        /// <summary>
        /// Typed view of the current request's profile. The cast throws InvalidCastException if the
        /// configured profile object is not a DefaultProfile, and Context must be non-null, so this
        /// property only works while a request is being served.
        /// </summary>
        protected System.Web.Profile.DefaultProfile Profile {
            get {
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        /// Typed view of the HttpApplication instance handling the request, cast to global_asax.
        /// The cast throws if the running application object is of another type, and, as with
        /// Profile, a live Context is required.
        /// </summary>
        protected global_asax ApplicationInstance {
            get {
                return ((global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        /// <summary>
        /// Builds the caption div that sits above the schedule name input. Its only child is the
        /// fixed text literal, so changing the caption at run time means editing or replacing that
        /// child control, because no text property is set.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlScheduleNameLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            // The inherited field is assigned before ID or any attribute is set, so the field and
            // the returned object are one instance from here on. Every builder in this class
            // follows the same order: create, store in the field, configure, return.
            this.ScheduleNameLbl = @__ctrl;
            @__ctrl.ID = "ScheduleNameLbl";
            @__ctrl.Attributes.Add("class", "wrLabel2 wrFullWidth");
            global::System.Web.UI.IParserAccessor @__parser;
            // Children go in through IParserAccessor.AddParsedSubObject, the same entry point the
            // page parser uses. For these HTML containers that appends to Controls, and children
            // render in the order they were added.
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Schedule Name"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds a text input with an inline display:none style and no caption. ScheduleNameDiv
        /// places it, together with Fake_Password, ahead of ScheduleNameInput. Being an
        /// HtmlInputText, it still takes part in form posting even though it is never displayed.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlInputText __BuildControlFake_Username() {
            global::System.Web.UI.HtmlControls.HtmlInputText @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputText();
            this.Fake_Username = @__ctrl;
            @__ctrl.ID = "Fake_Username";
            @__ctrl.Attributes.Add("type", "text");
            // The inline style is the only thing hiding this input. A stylesheet rule with
            // !important or a script that changes the style would make it appear in the name
            // section.
            @__ctrl.Attributes.Add("style", "display:none");
            return @__ctrl;
        }
        
        /// <summary>
        /// Password-type counterpart of Fake_Username: also hidden through an inline display:none
        /// style. In the name section it comes after Fake_Username and before the visible name box,
        /// so the two hidden fields precede ScheduleNameInput in form order.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlInputPassword __BuildControlFake_Password() {
            global::System.Web.UI.HtmlControls.HtmlInputPassword @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputPassword();
            this.Fake_Password = @__ctrl;
            @__ctrl.ID = "Fake_Password";
            @__ctrl.Attributes.Add("type", "password");
            @__ctrl.Attributes.Add("style", "display:none");
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the visible schedule name text box. It carries three class names at once, and any
        /// stylesheet or script selecting on any one of them has to follow a rename.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlInputText __BuildControlScheduleNameInput() {
            global::System.Web.UI.HtmlControls.HtmlInputText @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputText();
            this.ScheduleNameInput = @__ctrl;
            @__ctrl.ID = "ScheduleNameInput";
            @__ctrl.Attributes.Add("type", "text");
            @__ctrl.Attributes.Add("class", "wrFullWidthInput wrInputText wrScheduleNameInput");
            // autocomplete="off" is the standard HTML hint asking the browser not to offer stored
            // entries for this field. It only affects browser behaviour and is not enforced on the
            // server.
            @__ctrl.Attributes.Add("autocomplete", "off");
            return @__ctrl;
        }
        
        /// <summary>
        /// Assembles the name section in this fixed order: caption, Fake_Username, Fake_Password,
        /// ScheduleNameInput. The whitespace literals only change rendered spacing. Moving a hidden
        /// input after the name box changes the order of fields in the form, which matters to any
        /// script that walks the inputs in order.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlScheduleNameDiv() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.ScheduleNameDiv = @__ctrl;
            @__ctrl.ID = "ScheduleNameDiv";
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    \t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            @__ctrl1 = this.__BuildControlScheduleNameLbl();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    \t\r\n\t\t"));
            global::System.Web.UI.HtmlControls.HtmlInputText @__ctrl2;
            @__ctrl2 = this.__BuildControlFake_Username();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t"));
            global::System.Web.UI.HtmlControls.HtmlInputPassword @__ctrl3;
            @__ctrl3 = this.__BuildControlFake_Password();
            @__parser.AddParsedSubObject(@__ctrl3);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    \t"));
            global::System.Web.UI.HtmlControls.HtmlInputText @__ctrl4;
            @__ctrl4 = this.__BuildControlScheduleNameInput();
            @__parser.AddParsedSubObject(@__ctrl4);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    "));
            return @__ctrl;
        }
        
        /// <summary>
        /// Caption for the export type list, rendered as a label element. No for attribute is
        /// added, so clicking the caption does not move focus to ExportTypeDD unless one is added.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlScheduleExportTypeLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.ScheduleExportTypeLbl = @__ctrl;
            @__ctrl.ID = "ScheduleExportTypeLbl";
            @__ctrl.Attributes.Add("class", "wrLabel2");
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Export Type"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the export type select without any options, so it renders as an empty list unless
        /// ExportTypeDD.Items is filled elsewhere. View state is switched off for this whole
        /// control in __BuildControlTree, so options added in code are not carried between requests
        /// and must be supplied again on every request that renders the list.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlExportTypeDD() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.ExportTypeDD = @__ctrl;
            @__ctrl.ID = "ExportTypeDD";
            @__ctrl.Attributes.Add("class", "wrSelect2");
            return @__ctrl;
        }
        
        /// <summary>
        /// Caption for the password entry. It shares the wrScheduleNamePasswordLbl class with the
        /// confirm caption, so a style keyed on that class changes both captions together.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlSchedulePasswordLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.SchedulePasswordLbl = @__ctrl;
            @__ctrl.ID = "SchedulePasswordLbl";
            @__ctrl.Attributes.Add("class", "wrLabel2 wrScheduleNamePasswordLbl");
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Password"));
            return @__ctrl;
        }
        
        /// <summary>
        /// "(required)" label placed next to the password caption. Nothing here hides it, so, as
        /// built, it renders together with the "(optional)" label that follows.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlSchedulePasswordRequiredLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.SchedulePasswordRequiredLbl = @__ctrl;
            @__ctrl.ID = "SchedulePasswordRequiredLbl";
            @__ctrl.Attributes.Add("class", "wrLabel2");
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("(required)"));
            return @__ctrl;
        }
        
        /// <summary>
        /// "(optional)" label, built in the same way as the required one and added right after it
        /// in the wrapper. Any choice between the two has to be made by setting Visible or a style
        /// on one of them.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlSchedulePasswordOptionalLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.SchedulePasswordOptionalLbl = @__ctrl;
            @__ctrl.ID = "SchedulePasswordOptionalLbl";
            @__ctrl.Attributes.Add("class", "wrLabel2");
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("(optional)"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Password entry built as an HtmlInputText with no type attribute added, so it renders
        /// with the default type text. Its posted value is read back through the usual Value
        /// property of HtmlInputText.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlInputText __BuildControlSchedulePassword() {
            global::System.Web.UI.HtmlControls.HtmlInputText @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputText();
            this.SchedulePassword = @__ctrl;
            @__ctrl.ID = "SchedulePassword";
            @__ctrl.Attributes.Add("class", "wrInput wrInputText wrScheduleNamePassword");
            // autocomplete="new-password" is the standard HTML token telling browsers that the
            // field takes a newly chosen secret rather than a stored login. The confirm field uses
            // the same token, so the browser treats the two fields alike.
            @__ctrl.Attributes.Add("autocomplete", "new-password");
            return @__ctrl;
        }
        
        /// <summary>
        /// Caption for the confirm field, sharing the password caption's wrScheduleNamePasswordLbl
        /// class.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlScheduleConfirmPasswordLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.ScheduleConfirmPasswordLbl = @__ctrl;
            @__ctrl.ID = "ScheduleConfirmPasswordLbl";
            @__ctrl.Attributes.Add("class", "wrLabel2 wrScheduleNamePasswordLbl");
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Confirm Password"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Confirm entry, configured identically to SchedulePassword: same class list, same
        /// autocomplete token, and also an HtmlInputText. Any comparison between the two values
        /// happens outside this tree, since nothing here links them.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlInputText __BuildControlScheduleConfirmPassword() {
            global::System.Web.UI.HtmlControls.HtmlInputText @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputText();
            this.ScheduleConfirmPassword = @__ctrl;
            @__ctrl.ID = "ScheduleConfirmPassword";
            @__ctrl.Attributes.Add("class", "wrInput wrInputText wrScheduleNamePassword");
            @__ctrl.Attributes.Add("autocomplete", "new-password");
            return @__ctrl;
        }
        
        /// <summary>
        /// Groups every password element in one div, in this order: caption, "(required)",
        /// "(optional)", entry, confirm caption, confirm entry. Because all six share one parent,
        /// setting Visible false on the wrapper removes the whole password block from the output in
        /// one step.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlScheduleNamePasswordWrapper() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.ScheduleNamePasswordWrapper = @__ctrl;
            @__ctrl.ID = "ScheduleNamePasswordWrapper";
            // wrInlineContainer sits next to the wrapper's own class, so a layout rule on that
            // generic class also applies here.
            @__ctrl.Attributes.Add("class", "wrScheduleNamePasswordWrapper wrInlineContainer");
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    \t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            @__ctrl1 = this.__BuildControlSchedulePasswordLbl();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    \t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl2;
            @__ctrl2 = this.__BuildControlSchedulePasswordRequiredLbl();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    \t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl3;
            @__ctrl3 = this.__BuildControlSchedulePasswordOptionalLbl();
            @__parser.AddParsedSubObject(@__ctrl3);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n                "));
            global::System.Web.UI.HtmlControls.HtmlInputText @__ctrl4;
            @__ctrl4 = this.__BuildControlSchedulePassword();
            @__parser.AddParsedSubObject(@__ctrl4);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    \t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl5;
            @__ctrl5 = this.__BuildControlScheduleConfirmPasswordLbl();
            @__parser.AddParsedSubObject(@__ctrl5);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n                "));
            global::System.Web.UI.HtmlControls.HtmlInputText @__ctrl6;
            @__ctrl6 = this.__BuildControlScheduleConfirmPassword();
            @__parser.AddParsedSubObject(@__ctrl6);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    \t\t"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Export type section: caption, select, the password wrapper, then literal markup ending
        /// in two wrLineBreak1 divs. The password wrapper is a child of this div, so hiding
        /// ExportTypeDiv also hides the password fields. The closing literal's line breaks belong
        /// to this div and disappear with it.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlExportTypeDiv() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.ExportTypeDiv = @__ctrl;
            @__ctrl.ID = "ExportTypeDiv";
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\r\n    \t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            @__ctrl1 = this.__BuildControlScheduleExportTypeLbl();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    \t\t"));
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl2;
            @__ctrl2 = this.__BuildControlExportTypeDD();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    \t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl3;
            @__ctrl3 = this.__BuildControlScheduleNamePasswordWrapper();
            @__parser.AddParsedSubObject(@__ctrl3);
            // The line-break divs are plain markup inside a literal, so no server-side code can
            // reach them by ID. Their spacing is fixed unless this string changes.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n            \r\n    \t\t<div class=\"wrLineBreak1\"></div>\r\n            <div class=\"wrLineBreak1\"></div>\r\n\r\n        "));
            return @__ctrl;
        }
        
        /// <summary>
        /// Execute-immediately checkbox. A browser posts a checkbox only when it is ticked, so
        /// after a postback Checked is true only if the box was ticked on submit, and it comes back
        /// false when it was cleared.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlInputCheckBox __BuildControlExecuteImmediatelyCB() {
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputCheckBox();
            this.ExecuteImmediatelyCB = @__ctrl;
            @__ctrl.ID = "ExecuteImmediatelyCB";
            @__ctrl.Attributes.Add("type", "checkbox");
            @__ctrl.Attributes.Add("class", "wrInlineCheckbox");
            return @__ctrl;
        }
        
        /// <summary>
        /// Caption for the execute-immediately checkbox. As a label element without a for
        /// attribute, clicking it does not toggle the box.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlScheduleExecuteImmediatelyLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.ScheduleExecuteImmediatelyLbl = @__ctrl;
            @__ctrl.ID = "ScheduleExecuteImmediatelyLbl";
            @__ctrl.Attributes.Add("class", "wrLabel2");
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Execute Immediately"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Wraps the execute-immediately checkbox and its caption. This div is a sibling of
        /// ExportTypeDiv, not part of it, so it can be shown or hidden independently of the export
        /// and password fields.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlImmediateModeDiv() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.ImmediateModeDiv = @__ctrl;
            @__ctrl.ID = "ImmediateModeDiv";
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl1;
            @__ctrl1 = this.__BuildControlExecuteImmediatelyCB();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl2;
            @__ctrl2 = this.__BuildControlScheduleExecuteImmediatelyLbl();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n        "));
            return @__ctrl;
        }
        
        /// <summary>
        /// Legend for the schedule time fieldset. The fieldset tags are plain markup in
        /// ScheduleRecurrenceLowerContainer's literals, so this legend is the only server-side
        /// element of that fieldset itself.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlScheduleTimeLegendLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("legend");
            this.ScheduleTimeLegendLbl = @__ctrl;
            @__ctrl.ID = "ScheduleTimeLegendLbl";
            @__ctrl.Attributes.Add("class", "wrLegend2");
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Schedule Time"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Label above the time picker. Its text is the same fixed string as the legend above, and
        /// each is set separately.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlScheduleTimeLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.ScheduleTimeLbl = @__ctrl;
            @__ctrl.ID = "ScheduleTimeLbl";
            @__ctrl.Attributes.Add("class", "wrLabel2");
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Schedule Time"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Nested date/time user control in "time" mode. InitializeAsUserControl runs with this
        /// control's Page before ID and the other properties are set, so the child is set up on the
        /// same page first and the setters act on an initialized control.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private datetimeeditctrl_ascx __BuildControlScheduleTime() {
            global::ASP.datetimeeditctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.datetimeeditctrl_ascx();
            this.ScheduleTime = @__ctrl;
            ((global::System.Web.UI.UserControl)(@__ctrl)).InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ScheduleTime";
            // Type is the only property that differs among the four datetimeeditctrl_ascx
            // instances: "time" here, "date" for OnceDate and RangeStartDate. The value has to be
            // a string that control accepts.
            @__ctrl.Type = "time";
            @__ctrl.Is10Pt = true;
            @__ctrl.CssClass = "wrScheduleDateTime";
            return @__ctrl;
        }
        
        /// <summary>
        /// Repeat-every checkbox. The inline margin-left:0 outranks any margin from the
        /// wrInlineCheckbox class for this box alone, which the other checkboxes with that class do
        /// not have.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlInputCheckBox __BuildControlRepeatEveryCB() {
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputCheckBox();
            this.RepeatEveryCB = @__ctrl;
            @__ctrl.Attributes.Add("type", "checkbox");
            @__ctrl.ID = "RepeatEveryCB";
            @__ctrl.Attributes.Add("class", "wrInlineCheckbox");
            @__ctrl.Attributes.Add("style", "margin-left:0");
            return @__ctrl;
        }
        
        /// <summary>
        /// Caption for the repeat checkbox, with fixed text.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlScheduleRepeatEveryLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.ScheduleRepeatEveryLbl = @__ctrl;
            @__ctrl.ID = "ScheduleRepeatEveryLbl";
            @__ctrl.Attributes.Add("class", "wrLabel2");
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Repeat every..."));
            return @__ctrl;
        }
        
        /// <summary>
        /// As built, this div holds only a whitespace literal. position:relative makes it the
        /// containing block for any absolutely positioned content later placed inside it.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlRepeatEveryInputContainer() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.RepeatEveryInputContainer = @__ctrl;
            @__ctrl.ID = "RepeatEveryInputContainer";
            @__ctrl.Attributes.Add("style", "position:relative");
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Floats left with a 14px left margin. It follows the float:left div that holds the time
        /// picker in the same fieldset, so the two sit side by side when the width allows. Its
        /// children are the checkbox, the caption and the empty input container, in that order.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlRepeatEveryContainer() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.RepeatEveryContainer = @__ctrl;
            @__ctrl.ID = "RepeatEveryContainer";
            @__ctrl.Attributes.Add("style", "float:left; margin-left:14px");
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl1;
            @__ctrl1 = this.__BuildControlRepeatEveryCB();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl2;
            @__ctrl2 = this.__BuildControlScheduleRepeatEveryLbl();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl3;
            @__ctrl3 = this.__BuildControlRepeatEveryInputContainer();
            @__parser.AddParsedSubObject(@__ctrl3);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Legend for the recurrence pattern fieldset, which, like the time fieldset, is opened and
        /// closed in literal markup.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlScheduleRecurrencePatternLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("legend");
            this.ScheduleRecurrencePatternLbl = @__ctrl;
            @__ctrl.ID = "ScheduleRecurrencePatternLbl";
            @__ctrl.Attributes.Add("class", "wrLegend2");
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Recurrence Pattern"));
            return @__ctrl;
        }
        
        /// <summary>
        /// First of five radio buttons sharing the name RecurrenceRBGroup, with values once, daily,
        /// weekly, monthly and yearly. The browser keeps at most one of them checked and posts only
        /// that button's value.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlInputRadioButton __BuildControlOnceRB() {
            global::System.Web.UI.HtmlControls.HtmlInputRadioButton @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputRadioButton();
            this.OnceRB = @__ctrl;
            @__ctrl.ID = "OnceRB";
            @__ctrl.Attributes.Add("type", "radio");
            @__ctrl.Name = "RecurrenceRBGroup";
            @__ctrl.Value = "once";
            // Once is the default choice. This matches the panels: OnceContainer has no display
            // style, while the daily, weekly, monthly and yearly containers start with
            // display:none. A different default button leaves the visible panel out of step until
            // something toggles it.
            @__ctrl.Checked = true;
            return @__ctrl;
        }
        
        /// <summary>
        /// Caption for the Once choice, with fixed text.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlScheduleRecurrenceOnceLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.ScheduleRecurrenceOnceLbl = @__ctrl;
            @__ctrl.ID = "ScheduleRecurrenceOnceLbl";
            @__ctrl.Attributes.Add("class", "wrLabel2");
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Once"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Row for the Once choice: radio, caption, then a wrLineBreak2 spacer in literal markup.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlOnceRBDiv() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.OnceRBDiv = @__ctrl;
            @__ctrl.ID = "OnceRBDiv";
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    \t\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlInputRadioButton @__ctrl1;
            @__ctrl1 = this.__BuildControlOnceRB();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    \t\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl2;
            @__ctrl2 = this.__BuildControlScheduleRecurrenceOnceLbl();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    \t\t\t\t\t\t\t<div class=\"wrLineBreak2\"></div>\r\n                            "));
            return @__ctrl;
        }
        
        /// <summary>
        /// Daily choice in RecurrenceRBGroup. It posts "daily" when checked and is unchecked at
        /// first load.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlInputRadioButton __BuildControlDailyRB() {
            global::System.Web.UI.HtmlControls.HtmlInputRadioButton @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputRadioButton();
            this.DailyRB = @__ctrl;
            @__ctrl.ID = "DailyRB";
            @__ctrl.Attributes.Add("type", "radio");
            @__ctrl.Name = "RecurrenceRBGroup";
            @__ctrl.Value = "daily";
            return @__ctrl;
        }
        
        /// <summary>
        /// Caption for the Daily choice.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlScheduleRecurrenceDailyLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.ScheduleRecurrenceDailyLbl = @__ctrl;
            @__ctrl.ID = "ScheduleRecurrenceDailyLbl";
            @__ctrl.Attributes.Add("class", "wrLabel2");
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Daily"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Row for the Daily choice, laid out the same way as the Once row, ending in a
        /// wrLineBreak2 spacer.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDailyRBDiv() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.DailyRBDiv = @__ctrl;
            @__ctrl.ID = "DailyRBDiv";
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    \t\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlInputRadioButton @__ctrl1;
            @__ctrl1 = this.__BuildControlDailyRB();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    \t\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl2;
            @__ctrl2 = this.__BuildControlScheduleRecurrenceDailyLbl();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    \t\t\t\t\t\t\t<div class=\"wrLineBreak2\"></div>\r\n                            "));
            return @__ctrl;
        }
        
        /// <summary>
        /// Weekly choice in RecurrenceRBGroup. It posts "weekly" when checked.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlInputRadioButton __BuildControlWeeklyRB() {
            global::System.Web.UI.HtmlControls.HtmlInputRadioButton @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputRadioButton();
            this.WeeklyRB = @__ctrl;
            @__ctrl.ID = "WeeklyRB";
            @__ctrl.Attributes.Add("type", "radio");
            @__ctrl.Name = "RecurrenceRBGroup";
            @__ctrl.Value = "weekly";
            return @__ctrl;
        }
        
        /// <summary>
        /// Caption for the Weekly choice.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlScheduleRecurrenceWeeklyLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.ScheduleRecurrenceWeeklyLbl = @__ctrl;
            @__ctrl.ID = "ScheduleRecurrenceWeeklyLbl";
            @__ctrl.Attributes.Add("class", "wrLabel2");
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Weekly"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Row for the Weekly choice: radio, caption, spacer.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlWeeklyRBDiv() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.WeeklyRBDiv = @__ctrl;
            @__ctrl.ID = "WeeklyRBDiv";
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    \t\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlInputRadioButton @__ctrl1;
            @__ctrl1 = this.__BuildControlWeeklyRB();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    \t\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl2;
            @__ctrl2 = this.__BuildControlScheduleRecurrenceWeeklyLbl();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    \t\t\t\t\t\t\t<div class=\"wrLineBreak2\"></div>\r\n                            "));
            return @__ctrl;
        }
        
        /// <summary>
        /// Monthly choice in RecurrenceRBGroup. It posts "monthly" when checked.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlInputRadioButton __BuildControlMonthlyRB() {
            global::System.Web.UI.HtmlControls.HtmlInputRadioButton @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputRadioButton();
            this.MonthlyRB = @__ctrl;
            @__ctrl.ID = "MonthlyRB";
            @__ctrl.Attributes.Add("type", "radio");
            @__ctrl.Name = "RecurrenceRBGroup";
            @__ctrl.Value = "monthly";
            return @__ctrl;
        }
        
        /// <summary>
        /// Caption for the Monthly choice.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlScheduleRecurrenceMonthlyLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.ScheduleRecurrenceMonthlyLbl = @__ctrl;
            @__ctrl.ID = "ScheduleRecurrenceMonthlyLbl";
            @__ctrl.Attributes.Add("class", "wrLabel2");
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Monthly"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Row for the Monthly choice: radio, caption, spacer.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlMonthlyRBDiv() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.MonthlyRBDiv = @__ctrl;
            @__ctrl.ID = "MonthlyRBDiv";
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    \t\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlInputRadioButton @__ctrl1;
            @__ctrl1 = this.__BuildControlMonthlyRB();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    \t\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl2;
            @__ctrl2 = this.__BuildControlScheduleRecurrenceMonthlyLbl();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    \t\t\t\t\t\t\t<div class=\"wrLineBreak2\"></div>\r\n                            "));
            return @__ctrl;
        }
        
        /// <summary>
        /// Yearly choice, the last of the five buttons in RecurrenceRBGroup. It posts "yearly" when
        /// checked.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlInputRadioButton __BuildControlYearlyRB() {
            global::System.Web.UI.HtmlControls.HtmlInputRadioButton @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputRadioButton();
            this.YearlyRB = @__ctrl;
            @__ctrl.ID = "YearlyRB";
            @__ctrl.Attributes.Add("type", "radio");
            @__ctrl.Name = "RecurrenceRBGroup";
            @__ctrl.Value = "yearly";
            return @__ctrl;
        }
        
        /// <summary>
        /// Caption for the Yearly choice.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlScheduleRecurrenceYearlyLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.ScheduleRecurrenceYearlyLbl = @__ctrl;
            @__ctrl.ID = "ScheduleRecurrenceYearlyLbl";
            @__ctrl.Attributes.Add("class", "wrLabel2");
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Yearly"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Row for the Yearly choice. Unlike the four rows above it, its closing literal holds only
        /// whitespace with no wrLineBreak2 spacer, because it is the last row in the list.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlYearlyRBDiv() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.YearlyRBDiv = @__ctrl;
            @__ctrl.ID = "YearlyRBDiv";
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    \t\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlInputRadioButton @__ctrl1;
            @__ctrl1 = this.__BuildControlYearlyRB();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    \t\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl2;
            @__ctrl2 = this.__BuildControlScheduleRecurrenceYearlyLbl();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n                            "));
            return @__ctrl;
        }
        
        /// <summary>
        /// Stacks the five choice rows in the order Once, Daily, Weekly, Monthly, Yearly. The class
        /// is added before ID here, but the order has no effect because both are only stored until
        /// rendering.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlScheduleRecurrenceTypeDiv() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.ScheduleRecurrenceTypeDiv = @__ctrl;
            @__ctrl.Attributes.Add("class", "wrScheduleRecurrenceContainer");
            @__ctrl.ID = "ScheduleRecurrenceTypeDiv";
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n                            "));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            @__ctrl1 = this.__BuildControlOnceRBDiv();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n                            "));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl2;
            @__ctrl2 = this.__BuildControlDailyRBDiv();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n                            "));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl3;
            @__ctrl3 = this.__BuildControlWeeklyRBDiv();
            @__parser.AddParsedSubObject(@__ctrl3);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n                            "));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl4;
            @__ctrl4 = this.__BuildControlMonthlyRBDiv();
            @__parser.AddParsedSubObject(@__ctrl4);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n                            "));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl5;
            @__ctrl5 = this.__BuildControlYearlyRBDiv();
            @__parser.AddParsedSubObject(@__ctrl5);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Caption for the one-time date picker.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlScheduleRecurrenceOnceDateLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.ScheduleRecurrenceOnceDateLbl = @__ctrl;
            @__ctrl.ID = "ScheduleRecurrenceOnceDateLbl";
            @__ctrl.Attributes.Add("class", "wrLabel2");
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Schedule On"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Date picker for a one-time run, initialized in the same order as ScheduleTime but in
        /// "date" mode.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private datetimeeditctrl_ascx __BuildControlOnceDate() {
            global::ASP.datetimeeditctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.datetimeeditctrl_ascx();
            this.OnceDate = @__ctrl;
            ((global::System.Web.UI.UserControl)(@__ctrl)).InitializeAsUserControl(this.Page);
            @__ctrl.ID = "OnceDate";
            @__ctrl.Type = "date";
            @__ctrl.Is10Pt = true;
            @__ctrl.CssClass = "wrScheduleDateTime";
            return @__ctrl;
        }
        
        /// <summary>
        /// Detail panel for the Once choice: caption and date picker. It is the only pattern panel
        /// built without display:none, so it is the one visible at first load.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlOnceContainer() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.OnceContainer = @__ctrl;
            @__ctrl.ID = "OnceContainer";
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            @__ctrl1 = this.__BuildControlScheduleRecurrenceOnceDateLbl();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t"));
            global::ASP.datetimeeditctrl_ascx @__ctrl2;
            @__ctrl2 = this.__BuildControlOnceDate();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Default choice inside the daily panel, in its own DailyRBGroup, separate from
        /// RecurrenceRBGroup. Its posted value "specific" is also used by the monthly and yearly
        /// groups, so only the group name tells these posts apart.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlInputRadioButton __BuildControlDailyEveryNDaysRB() {
            global::System.Web.UI.HtmlControls.HtmlInputRadioButton @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputRadioButton();
            this.DailyEveryNDaysRB = @__ctrl;
            @__ctrl.ID = "DailyEveryNDaysRB";
            @__ctrl.Attributes.Add("type", "radio");
            @__ctrl.Name = "DailyRBGroup";
            @__ctrl.Value = "specific";
            @__ctrl.Checked = true;
            return @__ctrl;
        }
        
        /// <summary>
        /// Holds only the every-N-days radio and whitespace. No count input is built in this div
        /// here.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlEveryNDaysPattern() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.EveryNDaysPattern = @__ctrl;
            @__ctrl.ID = "EveryNDaysPattern";
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlInputRadioButton @__ctrl1;
            @__ctrl1 = this.__BuildControlDailyEveryNDaysRB();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Alternative daily choice in DailyRBGroup, posting "weekday". It starts unchecked because
        /// DailyEveryNDaysRB carries the group's default.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlInputRadioButton __BuildControlDailyEveryWeekdayRB() {
            global::System.Web.UI.HtmlControls.HtmlInputRadioButton @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputRadioButton();
            this.DailyEveryWeekdayRB = @__ctrl;
            @__ctrl.ID = "DailyEveryWeekdayRB";
            @__ctrl.Attributes.Add("type", "radio");
            @__ctrl.Name = "DailyRBGroup";
            @__ctrl.Value = "weekday";
            return @__ctrl;
        }
        
        /// <summary>
        /// Holds only the weekday radio and whitespace.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlEveryWeekdayPattern() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.EveryWeekdayPattern = @__ctrl;
            @__ctrl.ID = "EveryWeekdayPattern";
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlInputRadioButton @__ctrl1;
            @__ctrl1 = this.__BuildControlDailyEveryWeekdayRB();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Daily detail panel: the every-N-days row, a wrLineBreak1 spacer, then the weekday row.
        /// The inline display:none hides it at first load, and only a change to that style, on the
        /// server or in the browser, reveals it.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDailyContainer() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.DailyContainer = @__ctrl;
            @__ctrl.ID = "DailyContainer";
            @__ctrl.Attributes.Add("style", "display:none");
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            @__ctrl1 = this.__BuildControlEveryNDaysPattern();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t<div class=\"wrLineBreak1\"></div>\r\n\t\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl2;
            @__ctrl2 = this.__BuildControlEveryWeekdayPattern();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Holds only a whitespace literal as built, so it renders empty unless content is added to
        /// it later.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlRecurNWeeksPattern() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.RecurNWeeksPattern = @__ctrl;
            @__ctrl.ID = "RecurNWeeksPattern";
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Checkbox for the first weekday cell. It and DayOfWeek5CB, which open the two table rows,
        /// carry only wrInlineCheckbox, while boxes 2–4 and 6–7 also carry
        /// wrScheduleRecurrenceWeeklyCheckbox. Styles on that second class skip the first box of
        /// each row.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlInputCheckBox __BuildControlDayOfWeek1CB() {
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputCheckBox();
            this.DayOfWeek1CB = @__ctrl;
            @__ctrl.ID = "DayOfWeek1CB";
            @__ctrl.Attributes.Add("type", "checkbox");
            @__ctrl.Attributes.Add("class", "wrInlineCheckbox");
            return @__ctrl;
        }
        
        /// <summary>
        /// Caption for the first weekday checkbox, built with no text, so it renders empty unless
        /// its content is set after construction. The same holds for CalendarDayOfWeek2 to 7.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlCalendarDayOfWeek1() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.CalendarDayOfWeek1 = @__ctrl;
            @__ctrl.ID = "CalendarDayOfWeek1";
            @__ctrl.Attributes.Add("class", "wrLabel2");
            return @__ctrl;
        }
        
        /// <summary>
        /// Second weekday checkbox, with the extra weekly checkbox class.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlInputCheckBox __BuildControlDayOfWeek2CB() {
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputCheckBox();
            this.DayOfWeek2CB = @__ctrl;
            @__ctrl.ID = "DayOfWeek2CB";
            @__ctrl.Attributes.Add("type", "checkbox");
            @__ctrl.Attributes.Add("class", "wrScheduleRecurrenceWeeklyCheckbox wrInlineCheckbox");
            return @__ctrl;
        }
        
        /// <summary>
        /// Empty caption for the second weekday.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlCalendarDayOfWeek2() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.CalendarDayOfWeek2 = @__ctrl;
            @__ctrl.ID = "CalendarDayOfWeek2";
            @__ctrl.Attributes.Add("class", "wrLabel2");
            return @__ctrl;
        }
        
        /// <summary>
        /// Third weekday checkbox, with the extra weekly checkbox class.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlInputCheckBox __BuildControlDayOfWeek3CB() {
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputCheckBox();
            this.DayOfWeek3CB = @__ctrl;
            @__ctrl.ID = "DayOfWeek3CB";
            @__ctrl.Attributes.Add("type", "checkbox");
            @__ctrl.Attributes.Add("class", "wrScheduleRecurrenceWeeklyCheckbox wrInlineCheckbox");
            return @__ctrl;
        }
        
        /// <summary>
        /// Empty caption for the third weekday.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlCalendarDayOfWeek3() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.CalendarDayOfWeek3 = @__ctrl;
            @__ctrl.ID = "CalendarDayOfWeek3";
            @__ctrl.Attributes.Add("class", "wrLabel2");
            return @__ctrl;
        }
        
        /// <summary>
        /// Fourth weekday checkbox, the last cell of the first table row.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlInputCheckBox __BuildControlDayOfWeek4CB() {
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputCheckBox();
            this.DayOfWeek4CB = @__ctrl;
            @__ctrl.ID = "DayOfWeek4CB";
            @__ctrl.Attributes.Add("type", "checkbox");
            @__ctrl.Attributes.Add("class", "wrScheduleRecurrenceWeeklyCheckbox wrInlineCheckbox");
            return @__ctrl;
        }
        
        /// <summary>
        /// Empty caption for the fourth weekday.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlCalendarDayOfWeek4() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.CalendarDayOfWeek4 = @__ctrl;
            @__ctrl.ID = "CalendarDayOfWeek4";
            @__ctrl.Attributes.Add("class", "wrLabel2");
            return @__ctrl;
        }
        
        /// <summary>
        /// Fifth weekday checkbox. It opens the second table row and, like the first box, carries
        /// only wrInlineCheckbox.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlInputCheckBox __BuildControlDayOfWeek5CB() {
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputCheckBox();
            this.DayOfWeek5CB = @__ctrl;
            @__ctrl.ID = "DayOfWeek5CB";
            @__ctrl.Attributes.Add("type", "checkbox");
            @__ctrl.Attributes.Add("class", "wrInlineCheckbox");
            return @__ctrl;
        }
        
        /// <summary>
        /// Empty caption for the fifth weekday.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlCalendarDayOfWeek5() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.CalendarDayOfWeek5 = @__ctrl;
            @__ctrl.ID = "CalendarDayOfWeek5";
            @__ctrl.Attributes.Add("class", "wrLabel2");
            return @__ctrl;
        }
        
        /// <summary>
        /// Sixth weekday checkbox, with the extra weekly checkbox class.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlInputCheckBox __BuildControlDayOfWeek6CB() {
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputCheckBox();
            this.DayOfWeek6CB = @__ctrl;
            @__ctrl.ID = "DayOfWeek6CB";
            @__ctrl.Attributes.Add("type", "checkbox");
            @__ctrl.Attributes.Add("class", "wrScheduleRecurrenceWeeklyCheckbox wrInlineCheckbox");
            return @__ctrl;
        }
        
        /// <summary>
        /// Empty caption for the sixth weekday.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlCalendarDayOfWeek6() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.CalendarDayOfWeek6 = @__ctrl;
            @__ctrl.ID = "CalendarDayOfWeek6";
            @__ctrl.Attributes.Add("class", "wrLabel2");
            return @__ctrl;
        }
        
        /// <summary>
        /// Seventh weekday checkbox, the last cell of the table.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlInputCheckBox __BuildControlDayOfWeek7CB() {
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputCheckBox();
            this.DayOfWeek7CB = @__ctrl;
            @__ctrl.ID = "DayOfWeek7CB";
            @__ctrl.Attributes.Add("type", "checkbox");
            @__ctrl.Attributes.Add("class", "wrScheduleRecurrenceWeeklyCheckbox wrInlineCheckbox");
            return @__ctrl;
        }
        
        /// <summary>
        /// Empty caption for the seventh weekday.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlCalendarDayOfWeek7() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.CalendarDayOfWeek7 = @__ctrl;
            @__ctrl.ID = "CalendarDayOfWeek7";
            @__ctrl.Attributes.Add("class", "wrLabel2");
            return @__ctrl;
        }
        
        /// <summary>
        /// Lays the seven day checkboxes out in a two-row table: boxes 1–4 in the first row, boxes
        /// 5–7 in the second. The table, row and cell tags live in the literals between the
        /// controls, so adding or removing a day means editing the neighbouring literal strings
        /// too, or the cells no longer close properly.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlRecurNWeeksDays() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.RecurNWeeksDays = @__ctrl;
            @__ctrl.ID = "RecurNWeeksDays";
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            // Opens the table, the first row and the first cell; the matching closing tags appear
            // only in the final literal of this method.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t\t<table>\r\n\t\t\t\t\t\t\t\t\t<tr>\r\n\t\t\t\t\t\t\t\t\t\t<td>\r\n\t\t\t\t\t\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl1;
            @__ctrl1 = this.__BuildControlDayOfWeek1CB();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl2;
            @__ctrl2 = this.__BuildControlCalendarDayOfWeek1();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t\t\t\t</td>\r\n\t\t\t\t\t\t\t\t\t\t<td>\r\n\t\t\t\t\t\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl3;
            @__ctrl3 = this.__BuildControlDayOfWeek2CB();
            @__parser.AddParsedSubObject(@__ctrl3);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl4;
            @__ctrl4 = this.__BuildControlCalendarDayOfWeek2();
            @__parser.AddParsedSubObject(@__ctrl4);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t\t\t\t</td>\r\n\t\t\t\t\t\t\t\t\t\t<td>\r\n\t\t\t\t\t\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl5;
            @__ctrl5 = this.__BuildControlDayOfWeek3CB();
            @__parser.AddParsedSubObject(@__ctrl5);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl6;
            @__ctrl6 = this.__BuildControlCalendarDayOfWeek3();
            @__parser.AddParsedSubObject(@__ctrl6);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t\t\t\t</td>\r\n\t\t\t\t\t\t\t\t\t\t<td>\r\n\t\t\t\t\t\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl7;
            @__ctrl7 = this.__BuildControlDayOfWeek4CB();
            @__parser.AddParsedSubObject(@__ctrl7);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl8;
            @__ctrl8 = this.__BuildControlCalendarDayOfWeek4();
            @__parser.AddParsedSubObject(@__ctrl8);
            // Closes the fourth cell and the first row, then opens the second row and its first
            // cell. This is the single place where the 4-then-3 split of days is set.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t\t\t\t</td>\r\n\t\t\t\t\t\t\t\t\t</tr>\r\n\t\t\t\t\t\t\t\t\t<tr>\r\n\t\t\t\t\t\t\t\t\t\t<td>\r\n\t\t\t\t\t\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl9;
            @__ctrl9 = this.__BuildControlDayOfWeek5CB();
            @__parser.AddParsedSubObject(@__ctrl9);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl10;
            @__ctrl10 = this.__BuildControlCalendarDayOfWeek5();
            @__parser.AddParsedSubObject(@__ctrl10);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t\t\t\t</td>\r\n\t\t\t\t\t\t\t\t\t\t<td>\r\n\t\t\t\t\t\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl11;
            @__ctrl11 = this.__BuildControlDayOfWeek6CB();
            @__parser.AddParsedSubObject(@__ctrl11);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl12;
            @__ctrl12 = this.__BuildControlCalendarDayOfWeek6();
            @__parser.AddParsedSubObject(@__ctrl12);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t\t\t\t</td>\r\n\t\t\t\t\t\t\t\t\t\t<td>\r\n\t\t\t\t\t\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl13;
            @__ctrl13 = this.__BuildControlDayOfWeek7CB();
            @__parser.AddParsedSubObject(@__ctrl13);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl14;
            @__ctrl14 = this.__BuildControlCalendarDayOfWeek7();
            @__parser.AddParsedSubObject(@__ctrl14);
            // Closes the seventh cell, the second row and the table. It balances the opening
            // literal at the top of this method.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t\t\t\t</td>\r\n\t\t\t\t\t\t\t\t\t</tr>\r\n\t\t\t\t\t\t\t\t</table>\r\n\t\t\t\t\t\t\t"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Weekly detail panel: the empty RecurNWeeksPattern div, two spacer divs, then the day
        /// table. It starts hidden by inline display:none, like the daily, monthly and yearly
        /// panels.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlWeeklyContainer() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.WeeklyContainer = @__ctrl;
            @__ctrl.ID = "WeeklyContainer";
            @__ctrl.Attributes.Add("style", "display:none");
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            @__ctrl1 = this.__BuildControlRecurNWeeksPattern();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t<div class=\"wrLineBreak1\"></div>\r\n\t\t\t\t\t\t\t<div class=\"wrLineBreak2\"></div>\r\n\t\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl2;
            @__ctrl2 = this.__BuildControlRecurNWeeksDays();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Default monthly choice in MonthlyRecurrenceRBGroup, posting "specific".
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlInputRadioButton __BuildControlSpecificDayOfMonthRB() {
            global::System.Web.UI.HtmlControls.HtmlInputRadioButton @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputRadioButton();
            this.SpecificDayOfMonthRB = @__ctrl;
            @__ctrl.ID = "SpecificDayOfMonthRB";
            @__ctrl.Attributes.Add("type", "radio");
            @__ctrl.Name = "MonthlyRecurrenceRBGroup";
            @__ctrl.Value = "specific";
            @__ctrl.Checked = true;
            return @__ctrl;
        }
        
        /// <summary>
        /// Holds only the specific-day radio and whitespace.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlSpecificDayOfMonthPattern() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.SpecificDayOfMonthPattern = @__ctrl;
            @__ctrl.ID = "SpecificDayOfMonthPattern";
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlInputRadioButton @__ctrl1;
            @__ctrl1 = this.__BuildControlSpecificDayOfMonthRB();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Alternative monthly choice, posting "relative". It starts unchecked because
        /// SpecificDayOfMonthRB is the group default.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlInputRadioButton __BuildControlRelativeDayOfMonthRB() {
            global::System.Web.UI.HtmlControls.HtmlInputRadioButton @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputRadioButton();
            this.RelativeDayOfMonthRB = @__ctrl;
            @__ctrl.ID = "RelativeDayOfMonthRB";
            @__ctrl.Attributes.Add("type", "radio");
            @__ctrl.Name = "MonthlyRecurrenceRBGroup";
            @__ctrl.Value = "relative";
            return @__ctrl;
        }
        
        /// <summary>
        /// Holds only the relative-day radio and whitespace.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlRelativeDayOfMonthPattern() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.RelativeDayOfMonthPattern = @__ctrl;
            @__ctrl.ID = "RelativeDayOfMonthPattern";
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlInputRadioButton @__ctrl1;
            @__ctrl1 = this.__BuildControlRelativeDayOfMonthRB();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Monthly detail panel: the specific row, a wrLineBreak1 spacer, then the relative row. It
        /// starts hidden.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlMonthlyContainer() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.MonthlyContainer = @__ctrl;
            @__ctrl.ID = "MonthlyContainer";
            @__ctrl.Attributes.Add("style", "display:none");
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            @__ctrl1 = this.__BuildControlSpecificDayOfMonthPattern();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t<div class=\"wrLineBreak1\"></div>\r\n\t\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl2;
            @__ctrl2 = this.__BuildControlRelativeDayOfMonthPattern();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Default yearly choice in YearlyRecurrenceRBGroup, posting "specific". The name differs
        /// from the monthly group, so monthly and yearly choices do not uncheck each other in the
        /// browser.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlInputRadioButton __BuildControlSpecificDayOfYearRB() {
            global::System.Web.UI.HtmlControls.HtmlInputRadioButton @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputRadioButton();
            this.SpecificDayOfYearRB = @__ctrl;
            @__ctrl.ID = "SpecificDayOfYearRB";
            @__ctrl.Attributes.Add("type", "radio");
            @__ctrl.Name = "YearlyRecurrenceRBGroup";
            @__ctrl.Value = "specific";
            @__ctrl.Checked = true;
            return @__ctrl;
        }
        
        /// <summary>
        /// Holds only the specific-day-of-year radio and whitespace.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlSpecificDayOfYearPattern() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.SpecificDayOfYearPattern = @__ctrl;
            @__ctrl.ID = "SpecificDayOfYearPattern";
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlInputRadioButton @__ctrl1;
            @__ctrl1 = this.__BuildControlSpecificDayOfYearRB();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Alternative yearly choice, posting "relative". It starts unchecked.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlInputRadioButton __BuildControlRelativeDayOfYearRB() {
            global::System.Web.UI.HtmlControls.HtmlInputRadioButton @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputRadioButton();
            this.RelativeDayOfYearRB = @__ctrl;
            @__ctrl.ID = "RelativeDayOfYearRB";
            @__ctrl.Attributes.Add("type", "radio");
            @__ctrl.Name = "YearlyRecurrenceRBGroup";
            @__ctrl.Value = "relative";
            return @__ctrl;
        }
        
        /// <summary>
        /// Holds only the relative-day-of-year radio and whitespace.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlRelativeDayOfYearPattern() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.RelativeDayOfYearPattern = @__ctrl;
            @__ctrl.ID = "RelativeDayOfYearPattern";
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlInputRadioButton @__ctrl1;
            @__ctrl1 = this.__BuildControlRelativeDayOfYearRB();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Yearly detail panel, laid out the same way as the monthly one, and hidden at first load.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlYearlyContainer() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.YearlyContainer = @__ctrl;
            @__ctrl.ID = "YearlyContainer";
            @__ctrl.Attributes.Add("style", "display:none");
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            @__ctrl1 = this.__BuildControlSpecificDayOfYearPattern();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t<div class=\"wrLineBreak1\"></div>\r\n\t\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl2;
            @__ctrl2 = this.__BuildControlRelativeDayOfYearPattern();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Legend for the recurrence range fieldset. Unlike the time and pattern legends, its
        /// fieldset is a server element, RangeOfRecurrenceFieldSet.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlScheduleRecurrenceRangeLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("legend");
            this.ScheduleRecurrenceRangeLbl = @__ctrl;
            @__ctrl.ID = "ScheduleRecurrenceRangeLbl";
            @__ctrl.Attributes.Add("class", "wrLegend2");
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Range of Recurrence"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Caption for the range start date picker.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlScheduleRangeStartLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.ScheduleRangeStartLbl = @__ctrl;
            @__ctrl.ID = "ScheduleRangeStartLbl";
            @__ctrl.Attributes.Add("class", "wrLabel2");
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Start"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Range start picker, in "date" mode, initialized like the other pickers.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private datetimeeditctrl_ascx __BuildControlRangeStartDate() {
            global::ASP.datetimeeditctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.datetimeeditctrl_ascx();
            this.RangeStartDate = @__ctrl;
            ((global::System.Web.UI.UserControl)(@__ctrl)).InitializeAsUserControl(this.Page);
            @__ctrl.ID = "RangeStartDate";
            @__ctrl.Type = "date";
            @__ctrl.Is10Pt = true;
            @__ctrl.CssClass = "wrScheduleDateTime";
            return @__ctrl;
        }
        
        /// <summary>
        /// Default range choice in RangeRBGroup, posting "none". The other two buttons in the group
        /// post "occurences" and "date", and code reading the posted value has to compare against
        /// these strings exactly as written here.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlInputRadioButton __BuildControlRangeNoEndRB() {
            global::System.Web.UI.HtmlControls.HtmlInputRadioButton @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputRadioButton();
            this.RangeNoEndRB = @__ctrl;
            @__ctrl.ID = "RangeNoEndRB";
            @__ctrl.Attributes.Add("type", "radio");
            @__ctrl.Name = "RangeRBGroup";
            @__ctrl.Value = "none";
            @__ctrl.Checked = true;
            return @__ctrl;
        }
        
        /// <summary>
        /// Caption for the no-end choice.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlScheduleRangeNoEndLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.ScheduleRangeNoEndLbl = @__ctrl;
            @__ctrl.ID = "ScheduleRangeNoEndLbl";
            @__ctrl.Attributes.Add("class", "wrLabel2");
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("No end date"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Wraps the no-end radio, its caption and a wrLineBreak1 spacer.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlRangeNoEndRBContainer() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.RangeNoEndRBContainer = @__ctrl;
            @__ctrl.ID = "RangeNoEndRBContainer";
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    \t\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlInputRadioButton @__ctrl1;
            @__ctrl1 = this.__BuildControlRangeNoEndRB();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    \t\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl2;
            @__ctrl2 = this.__BuildControlScheduleRangeNoEndLbl();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    \t\t\t\t\t\t\t<div class=\"wrLineBreak1\"></div>\r\n    \t\t\t\t\t\t"));
            return @__ctrl;
        }
        
        /// <summary>
        /// End-after-occurrences choice, posting "occurences". It starts unchecked.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlInputRadioButton __BuildControlRangeEndNOccurencesRB() {
            global::System.Web.UI.HtmlControls.HtmlInputRadioButton @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputRadioButton();
            this.RangeEndNOccurencesRB = @__ctrl;
            @__ctrl.ID = "RangeEndNOccurencesRB";
            @__ctrl.Attributes.Add("type", "radio");
            @__ctrl.Name = "RangeRBGroup";
            @__ctrl.Value = "occurences";
            return @__ctrl;
        }
        
        /// <summary>
        /// Holds only the occurrences radio and whitespace.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlEndAfterOccurrenceRange() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.EndAfterOccurrenceRange = @__ctrl;
            @__ctrl.ID = "EndAfterOccurrenceRange";
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    \t\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlInputRadioButton @__ctrl1;
            @__ctrl1 = this.__BuildControlRangeEndNOccurencesRB();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    \t\t\t\t\t\t"));
            return @__ctrl;
        }
        
        /// <summary>
        /// End-by-date choice, posting "date". It starts unchecked.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlInputRadioButton __BuildControlRangeEndDateRB() {
            global::System.Web.UI.HtmlControls.HtmlInputRadioButton @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputRadioButton();
            this.RangeEndDateRB = @__ctrl;
            @__ctrl.ID = "RangeEndDateRB";
            @__ctrl.Attributes.Add("type", "radio");
            @__ctrl.Name = "RangeRBGroup";
            @__ctrl.Value = "date";
            return @__ctrl;
        }
        
        /// <summary>
        /// Holds only the end-date radio and whitespace. The wrLineBreak1 spacer between it and the
        /// occurrences row belongs to the fieldset's literal, not to either div.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlEndAfterDateRange() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.EndAfterDateRange = @__ctrl;
            @__ctrl.ID = "EndAfterDateRange";
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    \t\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlInputRadioButton @__ctrl1;
            @__ctrl1 = this.__BuildControlRangeEndDateRB();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    \t\t\t\t\t\t"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Range fieldset, built as a server element so it can be shown, hidden or styled as a
        /// unit. Inside a literal table it puts the start caption and picker in a top-aligned left
        /// cell, and the three end choices in a right cell with class wrScheduleRangeContainer.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlRangeOfRecurrenceFieldSet() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("fieldset");
            this.RangeOfRecurrenceFieldSet = @__ctrl;
            @__ctrl.ID = "RangeOfRecurrenceFieldSet";
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    \t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            @__ctrl1 = this.__BuildControlScheduleRecurrenceRangeLbl();
            @__parser.AddParsedSubObject(@__ctrl1);
            // Opens the table, its row and the left cell; the matching closing tags come in the
            // final literal of this method.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    \t\t\t<table>\r\n    \t\t\t\t<tr>\r\n    \t\t\t\t\t<td style=\"vertical-align:top;\">\r\n    \t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl2;
            @__ctrl2 = this.__BuildControlScheduleRangeStartLbl();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    \t\t\t\t\t\t"));
            global::ASP.datetimeeditctrl_ascx @__ctrl3;
            @__ctrl3 = this.__BuildControlRangeStartDate();
            @__parser.AddParsedSubObject(@__ctrl3);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    \t\t\t\t\t</td>\r\n    \t\t\t\t\t<td class=\"wrScheduleRangeContainer\">\r\n    \t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl4;
            @__ctrl4 = this.__BuildControlRangeNoEndRBContainer();
            @__parser.AddParsedSubObject(@__ctrl4);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    \t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl5;
            @__ctrl5 = this.__BuildControlEndAfterOccurrenceRange();
            @__parser.AddParsedSubObject(@__ctrl5);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    \t\t\t\t\t\t<div class=\"wrLineBreak1\"></div>\r\n    \t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl6;
            @__ctrl6 = this.__BuildControlEndAfterDateRange();
            @__parser.AddParsedSubObject(@__ctrl6);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    \t\t\t\t\t</td>\r\n    \t\t\t\t</tr>\r\n    \t\t\t</table>\r\n    \t\t"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Thin server-side wrapper whose only element is the range fieldset. Hiding it removes the
        /// whole range section while the pattern and time sections stay.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlRangeOfRecurrenceDiv() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.RangeOfRecurrenceDiv = @__ctrl;
            @__ctrl.ID = "RangeOfRecurrenceDiv";
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\r\n            "));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            @__ctrl1 = this.__BuildControlRangeOfRecurrenceFieldSet();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\r\n        "));
            return @__ctrl;
        }
        
        /// <summary>
        /// Lower half of the form: two spacers, the time fieldset, two spacers, the pattern
        /// fieldset, two spacers, then the range wrapper. The two fieldsets here are literal
        /// markup, not server elements, so they cannot be hidden from the server as a whole.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlScheduleRecurrenceLowerContainer() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.ScheduleRecurrenceLowerContainer = @__ctrl;
            @__ctrl.ID = "ScheduleRecurrenceLowerContainer";
            @__ctrl.Attributes.Add("style", "position:relative");
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            // Opens the time fieldset. It is closed in the literal added after
            // RepeatEveryContainer.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t<div class=\"wrLineBreak1\"></div>\r\n        <div class=\"wrLineBreak1\"></div>\r\n\t\t\r\n\t\t<fieldset>\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            @__ctrl1 = this.__BuildControlScheduleTimeLegendLbl();
            @__parser.AddParsedSubObject(@__ctrl1);
            // Opens a floated div around the time caption and picker, closed in the next literal,
            // so the time label and picker move as one block.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\r\n\t\t\t<div style=\"float:left\">\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl2;
            @__ctrl2 = this.__BuildControlScheduleTimeLbl();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::ASP.datetimeeditctrl_ascx @__ctrl3;
            @__ctrl3 = this.__BuildControlScheduleTime();
            @__parser.AddParsedSubObject(@__ctrl3);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t</div>\r\n\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl4;
            @__ctrl4 = this.__BuildControlRepeatEveryContainer();
            @__parser.AddParsedSubObject(@__ctrl4);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t</fieldset>\r\n        <div class=\"wrLineBreak1\"></div>\r\n        <div class=\"wrLineBreak1\"></div>\r\n        <fieldset>\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl5;
            @__ctrl5 = this.__BuildControlScheduleRecurrencePatternLbl();
            @__parser.AddParsedSubObject(@__ctrl5);
            // Inside the pattern fieldset, opens a one-row table: the left cell takes the choice
            // list and the right cell takes all five detail panels.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t<table>\r\n\t\t\t\t<tr>\r\n\t\t\t\t\t<td>\r\n\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl6;
            @__ctrl6 = this.__BuildControlScheduleRecurrenceTypeDiv();
            @__parser.AddParsedSubObject(@__ctrl6);
            // Closes the choice cell and opens the middle-aligned cell holding the Once, Daily,
            // Weekly, Monthly and Yearly panels, which are stacked and shown or hidden by their
            // display styles.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t</td>\r\n\t\t\t\t\t<td style=\"vertical-align:middle;\">\r\n\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl7;
            @__ctrl7 = this.__BuildControlOnceContainer();
            @__parser.AddParsedSubObject(@__ctrl7);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl8;
            @__ctrl8 = this.__BuildControlDailyContainer();
            @__parser.AddParsedSubObject(@__ctrl8);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl9;
            @__ctrl9 = this.__BuildControlWeeklyContainer();
            @__parser.AddParsedSubObject(@__ctrl9);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl10;
            @__ctrl10 = this.__BuildControlMonthlyContainer();
            @__parser.AddParsedSubObject(@__ctrl10);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl11;
            @__ctrl11 = this.__BuildControlYearlyContainer();
            @__parser.AddParsedSubObject(@__ctrl11);
            // Closes the panel cell, the table and the pattern fieldset, then writes two spacers
            // before the range wrapper.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t</td>\r\n\t\t\t\t</tr>\r\n\t\t\t</table>\r\n\t\t</fieldset>\r\n        <div class=\"wrLineBreak1\"></div>\r\n        <div class=\"wrLineBreak1\"></div>\r\n\r\n        "));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl12;
            @__ctrl12 = this.__BuildControlRangeOfRecurrenceDiv();
            @__parser.AddParsedSubObject(@__ctrl12);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Fills the control with its full element tree. It opens the dialog div, adds the name
        /// section, opens the ScheduleNameExportTypeWrapper div, adds the export section, the
        /// immediate-mode div and the lower container, and closes both divs in the last literal.
        /// Run it only once per instance: a second call would add a second copy of every child and
        /// point each field at the new copy.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControlTree(schedulerecurrencectrl_ascx __ctrl) {
            // Turns off view state for this control and, through it, for every child. Input values
            // still return from the posted form, but server-side changes such as added list items,
            // set attributes or Visible flips are not kept between requests and have to be redone
            // on each one.
            __ctrl.EnableViewState = false;
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
            // Opens the outer wrDialogMainDivNoOverflow div, which is closed only by the final
            // literal of this method.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\r\n<div class=\"wrDialogMainDivNoOverflow\">\r\n\r\n    "));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            @__ctrl1 = this.__BuildControlScheduleNameDiv();
            @__parser.AddParsedSubObject(@__ctrl1);
            // This wrapper div is literal markup, so its id renders exactly as written. The server
            // elements, by contrast, are inside this naming container and render a ClientID
            // derived from it, and scripts have to use each element's rendered id rather than the
            // ID string set here.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\r\n\t<div id=\"ScheduleNameExportTypeWrapper\" class=\"wrScheduleNameExportTypeWrapper\">\r\n\r\n\r\n        "));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl2;
            @__ctrl2 = this.__BuildControlExportTypeDiv();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\r\n        "));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl3;
            @__ctrl3 = this.__BuildControlImmediateModeDiv();
            @__parser.AddParsedSubObject(@__ctrl3);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\r\n\r\n\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl4;
            @__ctrl4 = this.__BuildControlScheduleRecurrenceLowerContainer();
            @__parser.AddParsedSubObject(@__ctrl4);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t</div>\r\n</div>"));
        }
        
        /// <summary>
        /// Runs the framework's own initialization first, then builds the element tree, then
        /// attaches the extra elements. The tree has to exist before the AdminMarkup calls, because
        /// they add to this control after all of the markup.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            // Every inherited field assigned by the builders is populated from this point on.
            this.__BuildControlTree(this);
            // this compiled version predates the cache visibility, time zone note and job type controls
            this.ScheduleCacheVisibilityDiv = AdminMarkup.Tag("div", "ScheduleCacheVisibilityDiv", null, "wrScheduleCacheVisibilityDiv");
            // The cache visibility div gets a label, a select and a span through AdminMarkup.Add.
            // C# evaluates the arguments left to right, so each inherited field is set before Add
            // receives it. CacheVisibilityDD is a bare HtmlSelect with only an ID and no options,
            // and with view state off its options have to be supplied on every request.
            AdminMarkup.Add(this.ScheduleCacheVisibilityDiv, this.CacheVisibilityLbl = AdminMarkup.Tag("label", "CacheVisibilityLbl", null, "wrLabel2"),
                this.CacheVisibilityDD = new HtmlSelect { ID = "CacheVisibilityDD" }, this.CacheVisibilityTb = AdminMarkup.Tag("span", "CacheVisibilityTb"));
            // The alert image starts with Visible false, so ASP.NET writes no markup for it at all
            // until some code sets Visible to true during the request.
            this.AlertSmall = new HtmlImage { ID = "AlertSmall", Src = "Images/AlertSmall.png", Alt = "", Visible = false };
            // Attaches the cache visibility div, the alert image, the time zone message span and a
            // hidden JobType input to this control itself. __BuildControlTree's last literal has
            // already closed both outer divs, so any of these that end up at the end of
            // this.Controls render after that markup rather than inside the dialog div. JobType,
            // as an HtmlInputHidden, posts its value with the form.
            AdminMarkup.Add(this, this.ScheduleCacheVisibilityDiv, this.AlertSmall, this.ScheduleTimeZoneMsg = AdminMarkup.Tag("span", "ScheduleTimeZoneMsg"),
                this.JobType = new HtmlInputHidden { ID = "JobType" });
        }
    }
}
