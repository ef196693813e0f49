/*
 * Renders a control whose only job is registering a list of JavaScript resources, so the client
 * can request scripts by name through Ajax. LoadCallback stores the names on the loaded instance
 * before Render, and Page_Load registers them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WebReports.Ajax;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
    public class JavascriptRequireCtrl : System.Web.UI.UserControl
    {
        private string[] scriptNames;

        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, scriptNames, false);
        }

        #region Ajax
        /// <summary>
        ///  Ajax method to get the control info.
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.ReadOnly, false, false)]
        public static ResponseContent LoadCallback(List<string> scriptNames)
        {
            
            PageInfo pageInfo = SessionVar.GetPageInfo(true);

            ControlLoader loader = new ControlLoader(pageInfo);
            loader.LoadControl("JavascriptRequireCtrl");
            ((JavascriptRequireCtrl)loader.UserControl).scriptNames = scriptNames.ToArray();
            return loader.Render();
        }
        #endregion
    }
}
