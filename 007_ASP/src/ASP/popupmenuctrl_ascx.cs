/*
 * Wraps the PopupMenuCtrl base control as a user control tied to ~/PopupMenuCtrl.ascx. The
 * constructor records that path. FrameworkInitialize runs the base setup and then a tree builder
 * that adds no children. Two properties give typed access to the request's profile and application
 * object.
 */
#pragma warning disable 1591

namespace ASP {
    
    
    /// <summary>
    ///popupmenuctrl_ascx 的控件包装器类
    ///</summary>
    public class popupmenuctrl_ascx : global::WebReports.UI.Controls.PopupMenuCtrl {
        
        /// <summary>
        /// Shared by every instance. It is set by the first constructed instance, and nothing else
        /// in this class reads it.
        /// </summary>
        private static bool @__initialized;
        
        /// <summary>
        ///popupmenuctrl_ascx 控件构造函数
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public popupmenuctrl_ascx() {
            this.AppRelativeVirtualPath = "~/PopupMenuCtrl.ascx";
            if ((popupmenuctrl_ascx.@__initialized == false)) {
                popupmenuctrl_ascx.@__initialized = true;
            }
        }
        
        /// <summary>
        ///重写以设置 Profile 对象的强类型引用。
        ///</summary>
        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                // A null Context.Profile yields null here. A profile of any other type throws
                // InvalidCastException when the property is read.
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        ///ApplicationInstance 的强模型声明。
        ///</summary>
        protected global::ASP.global_asax ApplicationInstance {
            get {
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        /// <summary>
        ///__BuildControlTree 控件的生成的方法。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void __BuildControlTree(popupmenuctrl_ascx @__ctrl) {
        }
        
        /// <summary>
        ///FrameworkInitialize 方法
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            // The tree builder adds nothing, so this control renders no markup of its own beyond
            // what PopupMenuCtrl supplies.
            this.__BuildControlTree(this);
        }
    }
}

#pragma warning restore 1591
