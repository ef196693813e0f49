/*
 * Builds the server control tree for ~/DashboardBordersCtrl.ascx on top of the
 * DashboardBordersCtrl base class: tile border inputs made of color choosers, numeric edits, a
 * custom checkbox, images and labels. FrameworkInitialize runs base initialization and then
 * __BuildControlTree, which appends literal HTML and one builder result at a time, so the rendered
 * order is the call order. The first section is a grid of three headers (Color, Width, Round)
 * followed by a color chooser and two numeric edits. The second holds the checkbox and a per-side
 * grid written with inline display:none, which repeats image, label, color chooser and width edit
 * for top, right, bottom and left. Each builder named after a member stores its control in that
 * base-class member.
 */
namespace ASP
{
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
    
    
    /// <summary>
    /// Extends the code-behind class. Twenty builders assign their new control to an inherited
    /// member whose name equals the ID they set, so FindControl with a member name returns the same
    /// instance. The header builders __control2 to __control6 store nothing, so their labels are
    /// reachable only through Controls.
    /// </summary>
    public class dashboardbordersctrl_ascx : WebReports.UI.Controls.DashboardBordersCtrl {
        
        private static bool @__initialized;

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public dashboardbordersctrl_ascx() {
            // The app-relative path sets the template source directory to the application root ~/,
            // and relative URLs such as the Images/Border*.png sources below are resolved against
            // it when the images render.
            this.AppRelativeVirtualPath = "~/DashboardBordersCtrl.ascx";
            if ((global::ASP.dashboardbordersctrl_ascx.@__initialized == false)) {
                global::ASP.dashboardbordersctrl_ascx.@__initialized = true;
            }
        }

        /// <summary>
        /// Casts the request's profile to DefaultProfile; if another profile class is configured,
        /// the explicit cast throws InvalidCastException at the first read of this property, not at
        /// construction.
        /// </summary>
        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }

        /// <summary>
        /// Returns the running HttpApplication as ASP.global_asax; like Profile, the cast is
        /// checked only when the property is read, and it throws for any other application type.
        /// </summary>
        protected global::ASP.global_asax ApplicationInstance {
            get {
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }

        /// <summary>
        /// Builds the Color header of the uniform grid as a server-side label element. The class
        /// and data-languageid values are written into the rendered tag, and the Color literal is
        /// its only child, so the label's text is Color. It has no ID and no member.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControl__control2() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
            
            #line 59 "DashboardBordersCtrl.ascx"
            @__ctrl.Attributes.Add("class", "wrDashboardMenuGridHeader");
            
            #line default
            #line hidden
            
            #line 59 "DashboardBordersCtrl.ascx"
            @__ctrl.Attributes.Add("data-languageid", "DashboardTileFormatTitleColorLbl");
            
            #line default
            #line hidden
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Color"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Width header of the uniform grid. Its key, DashboardTileFormatTopBorderWeightLbl, is the
        /// same one the per-side Width header uses, so a single language entry labels both, while
        /// changing the string here leaves the other header's key as it was.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControl__control3() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
            
            #line 60 "DashboardBordersCtrl.ascx"
            @__ctrl.Attributes.Add("class", "wrDashboardMenuGridHeader");
            
            #line default
            #line hidden
            
            #line 60 "DashboardBordersCtrl.ascx"
            @__ctrl.Attributes.Add("data-languageid", "DashboardTileFormatTopBorderWeightLbl");
            
            #line default
            #line hidden
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Width"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Round header, third in the uniform grid. Its key, DashboardTileFormatBorderRadiusLbl,
        /// appears only here, and the radius editor is likewise the third input added to the grid.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControl__control4() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
            
            #line 61 "DashboardBordersCtrl.ascx"
            @__ctrl.Attributes.Add("class", "wrDashboardMenuGridHeader");
            
            #line default
            #line hidden
            
            #line 61 "DashboardBordersCtrl.ascx"
            @__ctrl.Attributes.Add("data-languageid", "DashboardTileFormatBorderRadiusLbl");
            
            #line default
            #line hidden
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Round"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Creates the uniform color chooser user control and stores it in
        /// DashboardFormatDefaultTileBordersUniformBorderColor before any setup, so the member
        /// holds the same instance that the tree builder later adds to Controls.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.moderncolorchooser_ascx @__BuildControlDashboardFormatDefaultTileBordersUniformBorderColor() {
            global::ASP.moderncolorchooser_ascx @__ctrl;
            @__ctrl = new global::ASP.moderncolorchooser_ascx();
            
            #line 65 "DashboardBordersCtrl.ascx"
            this.DashboardFormatDefaultTileBordersUniformBorderColor = @__ctrl;
            
            #line default
            #line hidden
            // A user control created with new rather than LoadControl gets its Page and runs its
            // own initialization only through InitializeAsUserControl. The ID and CssClass are
            // assigned after this call, so those values apply on top of whatever the chooser set
            // up for itself.
            @__ctrl.InitializeAsUserControl(this.Page);
            // The ID becomes part of the UniqueID and ClientID the chooser renders and posts
            // under; FindControl lookups and posted-value reads depend on this exact string.
            @__ctrl.ID = "DashboardFormatDefaultTileBordersUniformBorderColor";
            
            #line 65 "DashboardBordersCtrl.ascx"
            @__ctrl.CssClass = "wrDashboardMenuColorInput";
            
            #line default
            #line hidden
            return @__ctrl;
        }
        
        /// <summary>
        /// Creates the uniform width editor, a numeric edit user control stored in
        /// DashboardFormatDefaultTileBordersUniformBorderWidth. The same settings (this CssClass,
        /// BlankWhenZero false, MinValue zero) recur in all six width and radius editors of this
        /// control, so a change meant for all of them has to be made in each builder.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.numericeditctrl_ascx @__BuildControlDashboardFormatDefaultTileBordersUniformBorderWidth() {
            global::ASP.numericeditctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.numericeditctrl_ascx();
            
            #line 66 "DashboardBordersCtrl.ascx"
            this.DashboardFormatDefaultTileBordersUniformBorderWidth = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "DashboardFormatDefaultTileBordersUniformBorderWidth";
            
            #line 66 "DashboardBordersCtrl.ascx"
            // CssClass takes a space-separated list; here the editor gets two class names, xgInput
            // and wrDashboardMenuThinNumericInput.
            @__ctrl.CssClass = "xgInput wrDashboardMenuThinNumericInput";
            
            #line default
            #line hidden
            
            #line 66 "DashboardBordersCtrl.ascx"
            @__ctrl.BlankWhenZero = false;
            
            #line default
            #line hidden
            
            #line 66 "DashboardBordersCtrl.ascx"
            // decimal(int[]) takes the value's raw bits: three ints for the low, middle and high
            // 32 bits of the 96-bit magnitude and a fourth for sign and scale. All four zero gives
            // 0m with scale 0, so the minimum here is zero.
            @__ctrl.MinValue = new decimal(new int[] {
                        0,
                        0,
                        0,
                        0});
            
            #line default
            #line hidden
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the corner radius editor of the uniform section, stored in
        /// DashboardFormatDefaultTileBordersRadius. It has no per-side counterpart in this tree,
        /// since the per-side grid below carries only colors and widths.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.numericeditctrl_ascx @__BuildControlDashboardFormatDefaultTileBordersRadius() {
            global::ASP.numericeditctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.numericeditctrl_ascx();
            
            #line 67 "DashboardBordersCtrl.ascx"
            this.DashboardFormatDefaultTileBordersRadius = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "DashboardFormatDefaultTileBordersRadius";
            
            #line 67 "DashboardBordersCtrl.ascx"
            @__ctrl.CssClass = "xgInput wrDashboardMenuThinNumericInput";
            
            #line default
            #line hidden
            
            #line 67 "DashboardBordersCtrl.ascx"
            @__ctrl.BlankWhenZero = false;
            
            #line default
            #line hidden
            
            #line 67 "DashboardBordersCtrl.ascx"
            // Zero minimum again, from the same all-zero bit array as the width editors.
            @__ctrl.MinValue = new decimal(new int[] {
                        0,
                        0,
                        0,
                        0});
            
            #line default
            #line hidden
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the custom checkbox that sits between the uniform grid and the per-side grid,
        /// stored in DashboardFormatDefaultTileBordersUniformBorder. Unlike the header labels, it
        /// receives its text key through the LabelLanguageId property rather than a data-languageid
        /// attribute, and it gets a CssClass of its own.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.customcheckboxctrl_ascx @__BuildControlDashboardFormatDefaultTileBordersUniformBorder() {
            global::ASP.customcheckboxctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.customcheckboxctrl_ascx();
            
            #line 72 "DashboardBordersCtrl.ascx"
            this.DashboardFormatDefaultTileBordersUniformBorder = @__ctrl;
            
            #line default
            #line hidden
            // Initialization again comes before the property assignments, so CssClass and
            // LabelLanguageId are set on a checkbox that already has its Page.
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "DashboardFormatDefaultTileBordersUniformBorder";
            
            #line 72 "DashboardBordersCtrl.ascx"
            @__ctrl.CssClass = "wrDashboardMenuCheckboxBlock";
            
            #line default
            #line hidden
            
            #line 72 "DashboardBordersCtrl.ascx"
            @__ctrl.LabelLanguageId = "DashboardTileUniformBorderLbl";
            
            #line default
            #line hidden
            return @__ctrl;
        }
        
        /// <summary>
        /// Color header of the hidden per-side grid. It shares the DashboardTileFormatTitleColorLbl
        /// key with the uniform Color header, and it adds a second class,
        /// wrDashboardTileFormatBordersLabelColor, that the uniform header lacks, so styles aimed
        /// at the per-side grid can single it out.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControl__control5() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
            
            #line 75 "DashboardBordersCtrl.ascx"
            @__ctrl.Attributes.Add("class", "wrDashboardMenuGridHeader wrDashboardTileFormatBordersLabelColor");
            
            #line default
            #line hidden
            
            #line 75 "DashboardBordersCtrl.ascx"
            @__ctrl.Attributes.Add("data-languageid", "DashboardTileFormatTitleColorLbl");
            
            #line default
            #line hidden
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Color"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Width header of the per-side grid, paired with the uniform Width header the same way: it
        /// has the same language key and one extra class, wrDashboardTileFormatBordersLabelWidth.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControl__control6() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
            
            #line 76 "DashboardBordersCtrl.ascx"
            @__ctrl.Attributes.Add("class", "wrDashboardMenuGridHeader wrDashboardTileFormatBordersLabelWidth");
            
            #line default
            #line hidden
            
            #line 76 "DashboardBordersCtrl.ascx"
            @__ctrl.Attributes.Add("data-languageid", "DashboardTileFormatTopBorderWeightLbl");
            
            #line default
            #line hidden
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Width"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the image that opens the top-border row. HtmlImage is a plain HTML server
        /// control, not a user control, so it needs no InitializeAsUserControl; it is stored in
        /// DashboardFormatDefaultTileBordersTopBorderImg and has its ID set directly.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlImage @__BuildControlDashboardFormatDefaultTileBordersTopBorderImg() {
            System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlImage();
            
            #line 79 "DashboardBordersCtrl.ascx"
            this.DashboardFormatDefaultTileBordersTopBorderImg = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.ID = "DashboardFormatDefaultTileBordersTopBorderImg";
            
            #line 79 "DashboardBordersCtrl.ascx"
            // Relative source: with the template directory at ~/, the rendered src points into the
            // application's Images folder, and moving the .ascx to another folder would change
            // what this path resolves to.
            @__ctrl.Src = "Images/BorderTop.png";
            
            #line default
            #line hidden
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the Top caption as a server label stored in
        /// DashboardFormatDefaultTileBordersTopBorderLbl. Unlike the header labels it carries no
        /// class or data-languageid attribute, only the literal text Top, which stays as written
        /// unless code changes it through the member.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlDashboardFormatDefaultTileBordersTopBorderLbl() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
            
            #line 80 "DashboardBordersCtrl.ascx"
            this.DashboardFormatDefaultTileBordersTopBorderLbl = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.ID = "DashboardFormatDefaultTileBordersTopBorderLbl";
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Top"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Top border color chooser, stored in DashboardFormatDefaultTileBordersTopBorderColor; it
        /// is built like the uniform chooser, with the same CssClass.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.moderncolorchooser_ascx @__BuildControlDashboardFormatDefaultTileBordersTopBorderColor() {
            global::ASP.moderncolorchooser_ascx @__ctrl;
            @__ctrl = new global::ASP.moderncolorchooser_ascx();
            
            #line 83 "DashboardBordersCtrl.ascx"
            this.DashboardFormatDefaultTileBordersTopBorderColor = @__ctrl;
            
            #line default
            #line hidden
            // Same ordering as the other user controls: the chooser gets its Page before ID and
            // CssClass are assigned.
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "DashboardFormatDefaultTileBordersTopBorderColor";
            
            #line 83 "DashboardBordersCtrl.ascx"
            @__ctrl.CssClass = "wrDashboardMenuColorInput";
            
            #line default
            #line hidden
            return @__ctrl;
        }
        
        /// <summary>
        /// Top border width editor, stored in DashboardFormatDefaultTileBordersTopBorderWidth, with
        /// the same settings as the uniform width editor. It completes the top row of four
        /// controls: image, caption, color, width.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.numericeditctrl_ascx @__BuildControlDashboardFormatDefaultTileBordersTopBorderWidth() {
            global::ASP.numericeditctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.numericeditctrl_ascx();
            
            #line 84 "DashboardBordersCtrl.ascx"
            this.DashboardFormatDefaultTileBordersTopBorderWidth = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "DashboardFormatDefaultTileBordersTopBorderWidth";
            
            #line 84 "DashboardBordersCtrl.ascx"
            @__ctrl.CssClass = "xgInput wrDashboardMenuThinNumericInput";
            
            #line default
            #line hidden
            
            #line 84 "DashboardBordersCtrl.ascx"
            @__ctrl.BlankWhenZero = false;
            
            #line default
            #line hidden
            
            #line 84 "DashboardBordersCtrl.ascx"
            // Zero minimum for the top width, same bit array as every other width editor here.
            @__ctrl.MinValue = new decimal(new int[] {
                        0,
                        0,
                        0,
                        0});
            
            #line default
            #line hidden
            return @__ctrl;
        }
        
        /// <summary>
        /// Opens the right-border row with BorderRight.png. The row follows the top row's pattern,
        /// and the bottom and left rows repeat it with their own image file and members.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlImage @__BuildControlDashboardFormatDefaultTileBordersRightBorderImg() {
            System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlImage();
            
            #line 87 "DashboardBordersCtrl.ascx"
            this.DashboardFormatDefaultTileBordersRightBorderImg = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.ID = "DashboardFormatDefaultTileBordersRightBorderImg";
            
            #line 87 "DashboardBordersCtrl.ascx"
            @__ctrl.Src = "Images/BorderRight.png";
            
            #line default
            #line hidden
            return @__ctrl;
        }
        
        /// <summary>
        /// Right caption label. Its ID and member use the DashboardTileFormat…BorderColorLbl
        /// pattern instead of the DashboardFormatDefaultTileBorders…BorderLbl pattern of the Top
        /// caption, and the bottom and left captions follow the right one, so code finding captions
        /// by ID must use each name exactly as written.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlDashboardTileFormatRightBorderColorLbl() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
            
            #line 88 "DashboardBordersCtrl.ascx"
            this.DashboardTileFormatRightBorderColorLbl = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.ID = "DashboardTileFormatRightBorderColorLbl";
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Right"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Right border color chooser, stored in DashboardFormatDefaultTileBordersRightBorderColor,
        /// with the same class as the other choosers so all five render alike.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.moderncolorchooser_ascx @__BuildControlDashboardFormatDefaultTileBordersRightBorderColor() {
            global::ASP.moderncolorchooser_ascx @__ctrl;
            @__ctrl = new global::ASP.moderncolorchooser_ascx();
            
            #line 91 "DashboardBordersCtrl.ascx"
            this.DashboardFormatDefaultTileBordersRightBorderColor = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "DashboardFormatDefaultTileBordersRightBorderColor";
            
            #line 91 "DashboardBordersCtrl.ascx"
            @__ctrl.CssClass = "wrDashboardMenuColorInput";
            
            #line default
            #line hidden
            return @__ctrl;
        }
        
        /// <summary>
        /// Right border width editor, stored in DashboardFormatDefaultTileBordersRightBorderWidth;
        /// it ends the right row with the same settings as the other width editors.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.numericeditctrl_ascx @__BuildControlDashboardFormatDefaultTileBordersRightBorderWidth() {
            global::ASP.numericeditctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.numericeditctrl_ascx();
            
            #line 92 "DashboardBordersCtrl.ascx"
            this.DashboardFormatDefaultTileBordersRightBorderWidth = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "DashboardFormatDefaultTileBordersRightBorderWidth";
            
            #line 92 "DashboardBordersCtrl.ascx"
            @__ctrl.CssClass = "xgInput wrDashboardMenuThinNumericInput";
            
            #line default
            #line hidden
            
            #line 92 "DashboardBordersCtrl.ascx"
            @__ctrl.BlankWhenZero = false;
            
            #line default
            #line hidden
            
            #line 92 "DashboardBordersCtrl.ascx"
            // Zero minimum for the right width.
            @__ctrl.MinValue = new decimal(new int[] {
                        0,
                        0,
                        0,
                        0});
            
            #line default
            #line hidden
            return @__ctrl;
        }
        
        /// <summary>
        /// Opens the bottom-border row with BorderBottom.png, stored in
        /// DashboardFormatDefaultTileBordersBottomBorderImg; the relative Src resolves the same way
        /// as the top image's.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlImage @__BuildControlDashboardFormatDefaultTileBordersBottomBorderImg() {
            System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlImage();
            
            #line 95 "DashboardBordersCtrl.ascx"
            this.DashboardFormatDefaultTileBordersBottomBorderImg = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.ID = "DashboardFormatDefaultTileBordersBottomBorderImg";
            
            #line 95 "DashboardBordersCtrl.ascx"
            @__ctrl.Src = "Images/BorderBottom.png";
            
            #line default
            #line hidden
            return @__ctrl;
        }
        
        /// <summary>
        /// Bottom caption with the literal text Bottom, stored in
        /// DashboardTileFormatBottomBorderColorLbl under the same ID pattern as the right caption.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlDashboardTileFormatBottomBorderColorLbl() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
            
            #line 96 "DashboardBordersCtrl.ascx"
            this.DashboardTileFormatBottomBorderColorLbl = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.ID = "DashboardTileFormatBottomBorderColorLbl";
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Bottom"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Bottom border color chooser, stored in
        /// DashboardFormatDefaultTileBordersBottomBorderColor.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.moderncolorchooser_ascx @__BuildControlDashboardFormatDefaultTileBordersBottomBorderColor() {
            global::ASP.moderncolorchooser_ascx @__ctrl;
            @__ctrl = new global::ASP.moderncolorchooser_ascx();
            
            #line 99 "DashboardBordersCtrl.ascx"
            this.DashboardFormatDefaultTileBordersBottomBorderColor = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "DashboardFormatDefaultTileBordersBottomBorderColor";
            
            #line 99 "DashboardBordersCtrl.ascx"
            @__ctrl.CssClass = "wrDashboardMenuColorInput";
            
            #line default
            #line hidden
            return @__ctrl;
        }
        
        /// <summary>
        /// Bottom border width editor, stored in
        /// DashboardFormatDefaultTileBordersBottomBorderWidth; it closes the bottom row.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.numericeditctrl_ascx @__BuildControlDashboardFormatDefaultTileBordersBottomBorderWidth() {
            global::ASP.numericeditctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.numericeditctrl_ascx();
            
            #line 100 "DashboardBordersCtrl.ascx"
            this.DashboardFormatDefaultTileBordersBottomBorderWidth = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "DashboardFormatDefaultTileBordersBottomBorderWidth";
            
            #line 100 "DashboardBordersCtrl.ascx"
            @__ctrl.CssClass = "xgInput wrDashboardMenuThinNumericInput";
            
            #line default
            #line hidden
            
            #line 100 "DashboardBordersCtrl.ascx"
            @__ctrl.BlankWhenZero = false;
            
            #line default
            #line hidden
            
            #line 100 "DashboardBordersCtrl.ascx"
            @__ctrl.MinValue = new decimal(new int[] {
                        0,
                        0,
                        0,
                        0});
            
            #line default
            #line hidden
            return @__ctrl;
        }
        
        /// <summary>
        /// Opens the left-border row with BorderLeft.png, stored in
        /// DashboardFormatDefaultTileBordersLeftBorderImg.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlImage @__BuildControlDashboardFormatDefaultTileBordersLeftBorderImg() {
            System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlImage();
            
            #line 103 "DashboardBordersCtrl.ascx"
            this.DashboardFormatDefaultTileBordersLeftBorderImg = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.ID = "DashboardFormatDefaultTileBordersLeftBorderImg";
            
            #line 103 "DashboardBordersCtrl.ascx"
            @__ctrl.Src = "Images/BorderLeft.png";
            
            #line default
            #line hidden
            return @__ctrl;
        }
        
        /// <summary>
        /// Left caption with the literal text Left, stored in
        /// DashboardTileFormatLeftBorderColorLbl.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlDashboardTileFormatLeftBorderColorLbl() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
            
            #line 104 "DashboardBordersCtrl.ascx"
            this.DashboardTileFormatLeftBorderColorLbl = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.ID = "DashboardTileFormatLeftBorderColorLbl";
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Left"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Left border color chooser, stored in DashboardFormatDefaultTileBordersLeftBorderColor.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.moderncolorchooser_ascx @__BuildControlDashboardFormatDefaultTileBordersLeftBorderColor() {
            global::ASP.moderncolorchooser_ascx @__ctrl;
            @__ctrl = new global::ASP.moderncolorchooser_ascx();
            
            #line 107 "DashboardBordersCtrl.ascx"
            this.DashboardFormatDefaultTileBordersLeftBorderColor = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "DashboardFormatDefaultTileBordersLeftBorderColor";
            
            #line 107 "DashboardBordersCtrl.ascx"
            @__ctrl.CssClass = "wrDashboardMenuColorInput";
            
            #line default
            #line hidden
            return @__ctrl;
        }
        
        /// <summary>
        /// Left border width editor, stored in DashboardFormatDefaultTileBordersLeftBorderWidth; it
        /// is the last server control of the tree and the last item of the per-side grid.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.numericeditctrl_ascx @__BuildControlDashboardFormatDefaultTileBordersLeftBorderWidth() {
            global::ASP.numericeditctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.numericeditctrl_ascx();
            
            #line 108 "DashboardBordersCtrl.ascx"
            this.DashboardFormatDefaultTileBordersLeftBorderWidth = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "DashboardFormatDefaultTileBordersLeftBorderWidth";
            
            #line 108 "DashboardBordersCtrl.ascx"
            @__ctrl.CssClass = "xgInput wrDashboardMenuThinNumericInput";
            
            #line default
            #line hidden
            
            #line 108 "DashboardBordersCtrl.ascx"
            @__ctrl.BlankWhenZero = false;
            
            #line default
            #line hidden
            
            #line 108 "DashboardBordersCtrl.ascx"
            @__ctrl.MinValue = new decimal(new int[] {
                        0,
                        0,
                        0,
                        0});
            
            #line default
            #line hidden
            return @__ctrl;
        }
        
        /// <summary>
        /// Fills this control's Controls collection in markup order, alternating LiteralControl
        /// chunks of static HTML with builder results. Rendering walks Controls in order, so the
        /// divs opened in one literal are closed by a later literal, and each side row depends on
        /// its four builder calls staying together and in sequence.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void @__BuildControlTree(global::ASP.dashboardbordersctrl_ascx @__ctrl) {
            // Casting the root to IParserAccessor routes every AddParsedSubObject below into this
            // control's own Controls collection, in call order.
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            
            #line 57 "DashboardBordersCtrl.ascx"
            // Opens the outer wrapper div and the indented uniform section. The section stays open
            // until the literal after the radius editor, and the wrapper stays open until the
            // final literal.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n<div class=\"wrDashboardDefaultTileBorderInputs\">\r\n\t<div class=" +
                        "\"wrDashboardMenuSection wrDashboardMenuSection--Indented wrDashboardTileFormat" +
                        "UniformBordersGrid\">\r\n\t\t"));
            
            #line default
            #line hidden
            
            #line 59 "DashboardBordersCtrl.ascx"
             {
                
                #line default
                #line hidden
                
                #line 59 "DashboardBordersCtrl.ascx"
                System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
                
                #line default
                #line hidden
                
                #line 59 "DashboardBordersCtrl.ascx"
                // The three uniform headers are added in the order Color, Width, Round, and the
                // three inputs follow in the same order (color chooser, width editor, radius
                // editor), so the nth header corresponds to the nth input.
                @__ctrl1 = this.@__BuildControl__control2();
                
                #line default
                #line hidden
                
                #line 59 "DashboardBordersCtrl.ascx"
                @__parser.AddParsedSubObject(@__ctrl1);
                
                #line default
                #line hidden
                
                #line 59 "DashboardBordersCtrl.ascx"
                
            }
            
            #line default
            #line hidden
            
            #line 59 "DashboardBordersCtrl.ascx"
            // Whitespace-only literal reproducing the markup's newline and tabs between elements;
            // it affects only the spacing of the HTML output.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            
            #line default
            #line hidden
            
            #line 60 "DashboardBordersCtrl.ascx"
             {
                
                #line default
                #line hidden
                
                #line 60 "DashboardBordersCtrl.ascx"
                System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
                
                #line default
                #line hidden
                
                #line 60 "DashboardBordersCtrl.ascx"
                @__ctrl1 = this.@__BuildControl__control3();
                
                #line default
                #line hidden
                
                #line 60 "DashboardBordersCtrl.ascx"
                @__parser.AddParsedSubObject(@__ctrl1);
                
                #line default
                #line hidden
                
                #line 60 "DashboardBordersCtrl.ascx"
                
            }
            
            #line default
            #line hidden
            
            #line 60 "DashboardBordersCtrl.ascx"
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            
            #line default
            #line hidden
            
            #line 61 "DashboardBordersCtrl.ascx"
             {
                
                #line default
                #line hidden
                
                #line 61 "DashboardBordersCtrl.ascx"
                System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
                
                #line default
                #line hidden
                
                #line 61 "DashboardBordersCtrl.ascx"
                @__ctrl1 = this.@__BuildControl__control4();
                
                #line default
                #line hidden
                
                #line 61 "DashboardBordersCtrl.ascx"
                @__parser.AddParsedSubObject(@__ctrl1);
                
                #line default
                #line hidden
                
                #line 61 "DashboardBordersCtrl.ascx"
                
            }
            
            #line default
            #line hidden
            
            #line 61 "DashboardBordersCtrl.ascx"
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            
            #line default
            #line hidden
            
            #line 65 "DashboardBordersCtrl.ascx"
             {
                
                #line default
                #line hidden
                
                #line 65 "DashboardBordersCtrl.ascx"
                global::ASP.moderncolorchooser_ascx @__ctrl1;
                
                #line default
                #line hidden
                
                #line 65 "DashboardBordersCtrl.ascx"
                // First uniform input; the builder also sets
                // DashboardFormatDefaultTileBordersUniformBorderColor as a side effect.
                @__ctrl1 = this.@__BuildControlDashboardFormatDefaultTileBordersUniformBorderColor();
                
                #line default
                #line hidden
                
                #line 65 "DashboardBordersCtrl.ascx"
                @__parser.AddParsedSubObject(@__ctrl1);
                
                #line default
                #line hidden
                
                #line 65 "DashboardBordersCtrl.ascx"
                
            }
            
            #line default
            #line hidden
            
            #line 65 "DashboardBordersCtrl.ascx"
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            
            #line default
            #line hidden
            
            #line 66 "DashboardBordersCtrl.ascx"
             {
                
                #line default
                #line hidden
                
                #line 66 "DashboardBordersCtrl.ascx"
                global::ASP.numericeditctrl_ascx @__ctrl1;
                
                #line default
                #line hidden
                
                #line 66 "DashboardBordersCtrl.ascx"
                @__ctrl1 = this.@__BuildControlDashboardFormatDefaultTileBordersUniformBorderWidth();
                
                #line default
                #line hidden
                
                #line 66 "DashboardBordersCtrl.ascx"
                @__parser.AddParsedSubObject(@__ctrl1);
                
                #line default
                #line hidden
                
                #line 66 "DashboardBordersCtrl.ascx"
                
            }
            
            #line default
            #line hidden
            
            #line 66 "DashboardBordersCtrl.ascx"
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            
            #line default
            #line hidden
            
            #line 67 "DashboardBordersCtrl.ascx"
             {
                
                #line default
                #line hidden
                
                #line 67 "DashboardBordersCtrl.ascx"
                global::ASP.numericeditctrl_ascx @__ctrl1;
                
                #line default
                #line hidden
                
                #line 67 "DashboardBordersCtrl.ascx"
                // The radius editor is the last child of the uniform section.
                @__ctrl1 = this.@__BuildControlDashboardFormatDefaultTileBordersRadius();
                
                #line default
                #line hidden
                
                #line 67 "DashboardBordersCtrl.ascx"
                @__parser.AddParsedSubObject(@__ctrl1);
                
                #line default
                #line hidden
                
                #line 67 "DashboardBordersCtrl.ascx"
                
            }
            
            #line default
            #line hidden
            
            #line 67 "DashboardBordersCtrl.ascx"
            // Closes the uniform section and opens the second indented section, which holds the
            // checkbox and the per-side grid.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t</div>\r\n\t<div class=\"wrDashboardMenuSection wrDashboardMenuSection--" +
                        "Indented\">\r\n\t\t"));
            
            #line default
            #line hidden
            
            #line 72 "DashboardBordersCtrl.ascx"
             {
                
                #line default
                #line hidden
                
                #line 72 "DashboardBordersCtrl.ascx"
                global::ASP.customcheckboxctrl_ascx @__ctrl1;
                
                #line default
                #line hidden
                
                #line 72 "DashboardBordersCtrl.ascx"
                // The checkbox comes before the per-side grid, outside it, so the inline hiding
                // below does not apply to the checkbox.
                @__ctrl1 = this.@__BuildControlDashboardFormatDefaultTileBordersUniformBorder();
                
                #line default
                #line hidden
                
                #line 72 "DashboardBordersCtrl.ascx"
                @__parser.AddParsedSubObject(@__ctrl1);
                
                #line default
                #line hidden
                
                #line 72 "DashboardBordersCtrl.ascx"
                
            }
            
            #line default
            #line hidden
            
            #line 72 "DashboardBordersCtrl.ascx"
            // Opens the per-side grid with inline style display:none, so the browser renders the
            // grid and the sixteen side controls inside it hidden. The two empty divs come first,
            // so the header line has four items (two blanks, Color, Width), matching the four
            // items of each side row.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t<div class=\"wrDashboardTileFormatBordersGrid wrDashboardMenuSection " +
                        "wrDashboardMenuSection--Indented\" style=\"display:none\">\r\n\t\t\t<div></div><di" +
                        "v></div>\r\n\t\t\t"));
            
            #line default
            #line hidden
            
            #line 75 "DashboardBordersCtrl.ascx"
             {
                
                #line default
                #line hidden
                
                #line 75 "DashboardBordersCtrl.ascx"
                System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
                
                #line default
                #line hidden
                
                #line 75 "DashboardBordersCtrl.ascx"
                // Per-side Color header, the third item of the header line.
                @__ctrl1 = this.@__BuildControl__control5();
                
                #line default
                #line hidden
                
                #line 75 "DashboardBordersCtrl.ascx"
                @__parser.AddParsedSubObject(@__ctrl1);
                
                #line default
                #line hidden
                
                #line 75 "DashboardBordersCtrl.ascx"
                
            }
            
            #line default
            #line hidden
            
            #line 75 "DashboardBordersCtrl.ascx"
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            
            #line default
            #line hidden
            
            #line 76 "DashboardBordersCtrl.ascx"
             {
                
                #line default
                #line hidden
                
                #line 76 "DashboardBordersCtrl.ascx"
                System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
                
                #line default
                #line hidden
                
                #line 76 "DashboardBordersCtrl.ascx"
                // Per-side Width header, the fourth item of the header line.
                @__ctrl1 = this.@__BuildControl__control6();
                
                #line default
                #line hidden
                
                #line 76 "DashboardBordersCtrl.ascx"
                @__parser.AddParsedSubObject(@__ctrl1);
                
                #line default
                #line hidden
                
                #line 76 "DashboardBordersCtrl.ascx"
                
            }
            
            #line default
            #line hidden
            
            #line 76 "DashboardBordersCtrl.ascx"
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            
            #line default
            #line hidden
            
            #line 79 "DashboardBordersCtrl.ascx"
             {
                
                #line default
                #line hidden
                
                #line 79 "DashboardBordersCtrl.ascx"
                System.Web.UI.HtmlControls.HtmlImage @__ctrl1;
                
                #line default
                #line hidden
                
                #line 79 "DashboardBordersCtrl.ascx"
                // The top row starts here: image, caption, color chooser and width editor are
                // added in that order, and the right, bottom and left rows repeat the same order.
                @__ctrl1 = this.@__BuildControlDashboardFormatDefaultTileBordersTopBorderImg();
                
                #line default
                #line hidden
                
                #line 79 "DashboardBordersCtrl.ascx"
                @__parser.AddParsedSubObject(@__ctrl1);
                
                #line default
                #line hidden
                
                #line 79 "DashboardBordersCtrl.ascx"
                
            }
            
            #line default
            #line hidden
            
            #line 79 "DashboardBordersCtrl.ascx"
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            
            #line default
            #line hidden
            
            #line 80 "DashboardBordersCtrl.ascx"
             {
                
                #line default
                #line hidden
                
                #line 80 "DashboardBordersCtrl.ascx"
                System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
                
                #line default
                #line hidden
                
                #line 80 "DashboardBordersCtrl.ascx"
                @__ctrl1 = this.@__BuildControlDashboardFormatDefaultTileBordersTopBorderLbl();
                
                #line default
                #line hidden
                
                #line 80 "DashboardBordersCtrl.ascx"
                @__parser.AddParsedSubObject(@__ctrl1);
                
                #line default
                #line hidden
                
                #line 80 "DashboardBordersCtrl.ascx"
                
            }
            
            #line default
            #line hidden
            
            #line 80 "DashboardBordersCtrl.ascx"
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            
            #line default
            #line hidden
            
            #line 83 "DashboardBordersCtrl.ascx"
             {
                
                #line default
                #line hidden
                
                #line 83 "DashboardBordersCtrl.ascx"
                global::ASP.moderncolorchooser_ascx @__ctrl1;
                
                #line default
                #line hidden
                
                #line 83 "DashboardBordersCtrl.ascx"
                @__ctrl1 = this.@__BuildControlDashboardFormatDefaultTileBordersTopBorderColor();
                
                #line default
                #line hidden
                
                #line 83 "DashboardBordersCtrl.ascx"
                @__parser.AddParsedSubObject(@__ctrl1);
                
                #line default
                #line hidden
                
                #line 83 "DashboardBordersCtrl.ascx"
                
            }
            
            #line default
            #line hidden
            
            #line 83 "DashboardBordersCtrl.ascx"
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            
            #line default
            #line hidden
            
            #line 84 "DashboardBordersCtrl.ascx"
             {
                
                #line default
                #line hidden
                
                #line 84 "DashboardBordersCtrl.ascx"
                global::ASP.numericeditctrl_ascx @__ctrl1;
                
                #line default
                #line hidden
                
                #line 84 "DashboardBordersCtrl.ascx"
                @__ctrl1 = this.@__BuildControlDashboardFormatDefaultTileBordersTopBorderWidth();
                
                #line default
                #line hidden
                
                #line 84 "DashboardBordersCtrl.ascx"
                @__parser.AddParsedSubObject(@__ctrl1);
                
                #line default
                #line hidden
                
                #line 84 "DashboardBordersCtrl.ascx"
                
            }
            
            #line default
            #line hidden
            
            #line 84 "DashboardBordersCtrl.ascx"
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            
            #line default
            #line hidden
            
            #line 87 "DashboardBordersCtrl.ascx"
             {
                
                #line default
                #line hidden
                
                #line 87 "DashboardBordersCtrl.ascx"
                System.Web.UI.HtmlControls.HtmlImage @__ctrl1;
                
                #line default
                #line hidden
                
                #line 87 "DashboardBordersCtrl.ascx"
                // The right row starts here, directly after the top width editor.
                @__ctrl1 = this.@__BuildControlDashboardFormatDefaultTileBordersRightBorderImg();
                
                #line default
                #line hidden
                
                #line 87 "DashboardBordersCtrl.ascx"
                @__parser.AddParsedSubObject(@__ctrl1);
                
                #line default
                #line hidden
                
                #line 87 "DashboardBordersCtrl.ascx"
                
            }
            
            #line default
            #line hidden
            
            #line 87 "DashboardBordersCtrl.ascx"
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            
            #line default
            #line hidden
            
            #line 88 "DashboardBordersCtrl.ascx"
             {
                
                #line default
                #line hidden
                
                #line 88 "DashboardBordersCtrl.ascx"
                System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
                
                #line default
                #line hidden
                
                #line 88 "DashboardBordersCtrl.ascx"
                @__ctrl1 = this.@__BuildControlDashboardTileFormatRightBorderColorLbl();
                
                #line default
                #line hidden
                
                #line 88 "DashboardBordersCtrl.ascx"
                @__parser.AddParsedSubObject(@__ctrl1);
                
                #line default
                #line hidden
                
                #line 88 "DashboardBordersCtrl.ascx"
                
            }
            
            #line default
            #line hidden
            
            #line 88 "DashboardBordersCtrl.ascx"
            // Whitespace-only literal with extra leading tabs; it changes nothing visible.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\t\t\t\t\t\t\t\r\n\t\t\t"));
            
            #line default
            #line hidden
            
            #line 91 "DashboardBordersCtrl.ascx"
             {
                
                #line default
                #line hidden
                
                #line 91 "DashboardBordersCtrl.ascx"
                global::ASP.moderncolorchooser_ascx @__ctrl1;
                
                #line default
                #line hidden
                
                #line 91 "DashboardBordersCtrl.ascx"
                @__ctrl1 = this.@__BuildControlDashboardFormatDefaultTileBordersRightBorderColor();
                
                #line default
                #line hidden
                
                #line 91 "DashboardBordersCtrl.ascx"
                @__parser.AddParsedSubObject(@__ctrl1);
                
                #line default
                #line hidden
                
                #line 91 "DashboardBordersCtrl.ascx"
                
            }
            
            #line default
            #line hidden
            
            #line 91 "DashboardBordersCtrl.ascx"
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            
            #line default
            #line hidden
            
            #line 92 "DashboardBordersCtrl.ascx"
             {
                
                #line default
                #line hidden
                
                #line 92 "DashboardBordersCtrl.ascx"
                global::ASP.numericeditctrl_ascx @__ctrl1;
                
                #line default
                #line hidden
                
                #line 92 "DashboardBordersCtrl.ascx"
                @__ctrl1 = this.@__BuildControlDashboardFormatDefaultTileBordersRightBorderWidth();
                
                #line default
                #line hidden
                
                #line 92 "DashboardBordersCtrl.ascx"
                @__parser.AddParsedSubObject(@__ctrl1);
                
                #line default
                #line hidden
                
                #line 92 "DashboardBordersCtrl.ascx"
                
            }
            
            #line default
            #line hidden
            
            #line 92 "DashboardBordersCtrl.ascx"
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            
            #line default
            #line hidden
            
            #line 95 "DashboardBordersCtrl.ascx"
             {
                
                #line default
                #line hidden
                
                #line 95 "DashboardBordersCtrl.ascx"
                System.Web.UI.HtmlControls.HtmlImage @__ctrl1;
                
                #line default
                #line hidden
                
                #line 95 "DashboardBordersCtrl.ascx"
                // The bottom row starts here.
                @__ctrl1 = this.@__BuildControlDashboardFormatDefaultTileBordersBottomBorderImg();
                
                #line default
                #line hidden
                
                #line 95 "DashboardBordersCtrl.ascx"
                @__parser.AddParsedSubObject(@__ctrl1);
                
                #line default
                #line hidden
                
                #line 95 "DashboardBordersCtrl.ascx"
                
            }
            
            #line default
            #line hidden
            
            #line 95 "DashboardBordersCtrl.ascx"
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            
            #line default
            #line hidden
            
            #line 96 "DashboardBordersCtrl.ascx"
             {
                
                #line default
                #line hidden
                
                #line 96 "DashboardBordersCtrl.ascx"
                System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
                
                #line default
                #line hidden
                
                #line 96 "DashboardBordersCtrl.ascx"
                @__ctrl1 = this.@__BuildControlDashboardTileFormatBottomBorderColorLbl();
                
                #line default
                #line hidden
                
                #line 96 "DashboardBordersCtrl.ascx"
                @__parser.AddParsedSubObject(@__ctrl1);
                
                #line default
                #line hidden
                
                #line 96 "DashboardBordersCtrl.ascx"
                
            }
            
            #line default
            #line hidden
            
            #line 96 "DashboardBordersCtrl.ascx"
            // Another whitespace-only literal after the bottom caption.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\t\t\t\t\t\t\t\t\r\n\t\t\t"));
            
            #line default
            #line hidden
            
            #line 99 "DashboardBordersCtrl.ascx"
             {
                
                #line default
                #line hidden
                
                #line 99 "DashboardBordersCtrl.ascx"
                global::ASP.moderncolorchooser_ascx @__ctrl1;
                
                #line default
                #line hidden
                
                #line 99 "DashboardBordersCtrl.ascx"
                @__ctrl1 = this.@__BuildControlDashboardFormatDefaultTileBordersBottomBorderColor();
                
                #line default
                #line hidden
                
                #line 99 "DashboardBordersCtrl.ascx"
                @__parser.AddParsedSubObject(@__ctrl1);
                
                #line default
                #line hidden
                
                #line 99 "DashboardBordersCtrl.ascx"
                
            }
            
            #line default
            #line hidden
            
            #line 99 "DashboardBordersCtrl.ascx"
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            
            #line default
            #line hidden
            
            #line 100 "DashboardBordersCtrl.ascx"
             {
                
                #line default
                #line hidden
                
                #line 100 "DashboardBordersCtrl.ascx"
                global::ASP.numericeditctrl_ascx @__ctrl1;
                
                #line default
                #line hidden
                
                #line 100 "DashboardBordersCtrl.ascx"
                @__ctrl1 = this.@__BuildControlDashboardFormatDefaultTileBordersBottomBorderWidth();
                
                #line default
                #line hidden
                
                #line 100 "DashboardBordersCtrl.ascx"
                @__parser.AddParsedSubObject(@__ctrl1);
                
                #line default
                #line hidden
                
                #line 100 "DashboardBordersCtrl.ascx"
                
            }
            
            #line default
            #line hidden
            
            #line 100 "DashboardBordersCtrl.ascx"
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            
            #line default
            #line hidden
            
            #line 103 "DashboardBordersCtrl.ascx"
             {
                
                #line default
                #line hidden
                
                #line 103 "DashboardBordersCtrl.ascx"
                System.Web.UI.HtmlControls.HtmlImage @__ctrl1;
                
                #line default
                #line hidden
                
                #line 103 "DashboardBordersCtrl.ascx"
                // The left row starts here; its four controls are the last children of the
                // per-side grid.
                @__ctrl1 = this.@__BuildControlDashboardFormatDefaultTileBordersLeftBorderImg();
                
                #line default
                #line hidden
                
                #line 103 "DashboardBordersCtrl.ascx"
                @__parser.AddParsedSubObject(@__ctrl1);
                
                #line default
                #line hidden
                
                #line 103 "DashboardBordersCtrl.ascx"
                
            }
            
            #line default
            #line hidden
            
            #line 103 "DashboardBordersCtrl.ascx"
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            
            #line default
            #line hidden
            
            #line 104 "DashboardBordersCtrl.ascx"
             {
                
                #line default
                #line hidden
                
                #line 104 "DashboardBordersCtrl.ascx"
                System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
                
                #line default
                #line hidden
                
                #line 104 "DashboardBordersCtrl.ascx"
                @__ctrl1 = this.@__BuildControlDashboardTileFormatLeftBorderColorLbl();
                
                #line default
                #line hidden
                
                #line 104 "DashboardBordersCtrl.ascx"
                @__parser.AddParsedSubObject(@__ctrl1);
                
                #line default
                #line hidden
                
                #line 104 "DashboardBordersCtrl.ascx"
                
            }
            
            #line default
            #line hidden
            
            #line 104 "DashboardBordersCtrl.ascx"
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            
            #line default
            #line hidden
            
            #line 107 "DashboardBordersCtrl.ascx"
             {
                
                #line default
                #line hidden
                
                #line 107 "DashboardBordersCtrl.ascx"
                global::ASP.moderncolorchooser_ascx @__ctrl1;
                
                #line default
                #line hidden
                
                #line 107 "DashboardBordersCtrl.ascx"
                @__ctrl1 = this.@__BuildControlDashboardFormatDefaultTileBordersLeftBorderColor();
                
                #line default
                #line hidden
                
                #line 107 "DashboardBordersCtrl.ascx"
                @__parser.AddParsedSubObject(@__ctrl1);
                
                #line default
                #line hidden
                
                #line 107 "DashboardBordersCtrl.ascx"
                
            }
            
            #line default
            #line hidden
            
            #line 107 "DashboardBordersCtrl.ascx"
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            
            #line default
            #line hidden
            
            #line 108 "DashboardBordersCtrl.ascx"
             {
                
                #line default
                #line hidden
                
                #line 108 "DashboardBordersCtrl.ascx"
                global::ASP.numericeditctrl_ascx @__ctrl1;
                
                #line default
                #line hidden
                
                #line 108 "DashboardBordersCtrl.ascx"
                // Last builder call; everything after it is closing markup.
                @__ctrl1 = this.@__BuildControlDashboardFormatDefaultTileBordersLeftBorderWidth();
                
                #line default
                #line hidden
                
                #line 108 "DashboardBordersCtrl.ascx"
                @__parser.AddParsedSubObject(@__ctrl1);
                
                #line default
                #line hidden
                
                #line 108 "DashboardBordersCtrl.ascx"
                
            }
            
            #line default
            #line hidden
            
            #line 108 "DashboardBordersCtrl.ascx"
            // Closes, in order, the per-side grid, the second section and the outer wrapper opened
            // in the first literal; dropping or moving this literal would leave those divs
            // unbalanced in the output.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t</div>\r\n\t</div>\r\n</div>"));
            
            #line default
            #line hidden
            
            #line 111 "DashboardBordersCtrl.ascx"
            
            
            #line default
            #line hidden
        }
        
        /// <summary>
        /// Runs during control creation, before the Init event: base setup first, then the tree, so
        /// all twenty members are assigned and every child is in Controls before any lifecycle
        /// handler of the code-behind runs.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            // The control passes itself as root, so every child lands in its own Controls
            // collection.
            this.@__BuildControlTree(this);
        }
    }
}
