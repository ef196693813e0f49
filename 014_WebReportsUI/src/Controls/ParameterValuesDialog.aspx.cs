using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using WebReports.Ajax;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
    /// <summary>
    /// Dialog wrapper around ParameterValuesCtrl; its PageInfo setter only passes the value to the
    /// inner control.
    /// </summary>
    public class ParameterValuesDialog : UserControl
    {
        protected HtmlGenericControl MainDiv;
        protected ParameterValuesCtrl ParameterValuesCtrl;

        public PageInfo PageInfo
        {
            set
            {
                // The inner control must already exist when this is set, so PageInfo has to be
                // assigned after the control is loaded.
                ParameterValuesCtrl.PageInfo = value;
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, new[] {"ParameterValuesDialog"});
        }

        [AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
        public static ResponseContent LoadCallback()
        {
            PageInfo pageInfo = SessionVar.GetPageInfo();

            ControlLoader loader = new ControlLoader(pageInfo);
            ParameterValuesDialog ctrl = (ParameterValuesDialog) loader.LoadControl("ParameterValuesDialog");
            ctrl.PageInfo = pageInfo;

            // IMPORTANT we don't **have** to do anything else, the values are written to clientParams as we type them in the input, any extra callbacks here might mess
            // with input element retrieval - HOWEVER we don't store them server side 

            return loader.Render("ParametersTitleLbl");
        }
    }
}
