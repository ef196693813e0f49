/*
 * Builds the fixed child-control tree of the join admin user control. FrameworkInitialize calls
 * __BuildControlTree, which appends static HTML literals and three nested user controls to the
 * control in page order. Each __BuildControl* helper creates one child, stores it in the inherited
 * member of the same name, ties it to the current Page and gives it its ID. The literals open and
 * close div elements across separate calls. As a result, the join control sits inside the two
 * nested admin divs, and the Apply and OK buttons sit in a centered strip below a line.
 */
namespace ASP {
    using WebReports.UI.Controls;


    
    public class adminjoinmasterctrl_ascx : WebReports.UI.Controls.AdminJoinMasterCtrl {
        
        /// <summary>
        /// Static, so all instances share it; it becomes true on the first construction and stays
        /// true.
        /// </summary>
        private static bool @__initialized;
        
        public adminjoinmasterctrl_ascx() {
            this.AppRelativeVirtualPath = "~/AdminJoinMasterCtrl.ascx";
            if ((adminjoinmasterctrl_ascx.@__initialized == false)) {
                adminjoinmasterctrl_ascx.@__initialized = true;
            }
        }
        
        /// <summary>
        /// Casts the request's profile. This throws InvalidCastException if Context.Profile is
        /// another type, and NullReferenceException when there is no Context.
        /// </summary>
        protected System.Web.Profile.DefaultProfile Profile {
            get {
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        protected global_asax ApplicationInstance {
            get {
                return ((global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        /// <summary>
        /// The child is assigned to JoinCtrl before it is returned, so the inherited member points
        /// at the same instance that gets added to the tree. InitializeAsUserControl ties it to
        /// this control's Page.
        /// </summary>
        private adminjoinctrl_ascx __BuildControlJoinCtrl() {
            adminjoinctrl_ascx @__ctrl;
            @__ctrl = new adminjoinctrl_ascx();

            this.JoinCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "JoinCtrl";
            
            return @__ctrl;
        }
        
        private imagebtn_ascx __BuildControlApplyBtn() {
            imagebtn_ascx @__ctrl;
            @__ctrl = new imagebtn_ascx();

            this.ApplyBtn = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ApplyBtn";
            
            // The CSS classes are set after the ID. ApplyBtn and OkBtn differ only in ID and CSS
            // classes.
            @__ctrl.CssClass = "wrImageButton wrRippleButton wrRippleButtonBold";
            
            
            @__ctrl.ImageName = "";
            
            return @__ctrl;
        }
        
        private imagebtn_ascx __BuildControlOkBtn() {
            imagebtn_ascx @__ctrl;
            @__ctrl = new imagebtn_ascx();

            this.OkBtn = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "OkBtn";
            
            @__ctrl.CssClass = "wrImageButton wrAdminOkBtn wrRippleButton";
            
            
            @__ctrl.ImageName = "";
            
            return @__ctrl;
        }
        
        private void __BuildControlTree(adminjoinmasterctrl_ascx @__ctrl) {
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));

            // Opens two divs that stay unclosed until the literal after JoinCtrl. Any child added
            // or removed between these literals must keep the opening and closing tags balanced.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl(@"

<div class=""AdminMasterOuter"" id=""AdminMasterOuter"">
	<div class=""AdminMasterInner"" id=""AdminMasterInner"">
		"));
            
            adminjoinctrl_ascx @__ctrl1 = __BuildControlJoinCtrl();

            @__parser.AddParsedSubObject(@__ctrl1);

            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl(@"
	</div>	
</div>
<div class=""wrLine wrAdminOkLine""></div>
<div class="" wrInlineContainer wrAdminOkBtnDiv wrMenuButtonStrip"" style=""left:0; right:0; text-align:center;"">
	"));
            
            // Children render in the order they are appended, so ApplyBtn shows before OkBtn in
            // the button strip.
            imagebtn_ascx @__ctrl2 = __BuildControlApplyBtn();

            @__parser.AddParsedSubObject(@__ctrl2);

            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl(@"
	"));
            
            imagebtn_ascx @__ctrl3 = __BuildControlOkBtn();

            @__parser.AddParsedSubObject(@__ctrl3);

            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl(@"
</div>"));
            
        }
        
        /// <summary>
        /// Runs the base setup first and then adds the children, so the tree exists once this
        /// override returns.
        /// </summary>
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            __BuildControlTree(this);
        }
    }
}
#pragma warning restore 1591
