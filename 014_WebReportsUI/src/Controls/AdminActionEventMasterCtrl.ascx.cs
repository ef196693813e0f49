/*
 * Wraps the action event editor with Apply and OK buttons and exposes the Ajax endpoints that
 * load, save and delete action events. Name and Id pass straight through to the inner
 * AdminActionEventCtrl, and Page_Load hands it this control's PageInfo, so both controls share the
 * same page state. Saving and deleting go to AdminActionEventSaveManager against the session's
 * PageInfo.
 */
using System;

using WebReports.Ajax;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
    public class AdminActionEventMasterCtrl : System.Web.UI.UserControl
    {
        private PageInfo pageInfo;
        protected AdminActionEventCtrl ActionEventCtrl;
        protected ImageBtn ApplyBtn;
        protected ImageBtn OkBtn;

        protected void Page_Load(object sender, EventArgs e)
        {
            ActionEventCtrl.PageInfo = pageInfo;
            UIUtilities.RegisterJavascriptResource(this, new string[] { "AdminActionEventMasterCtrl", "AdminActionEventCtrl" }, false);

        }

        public PageInfo PageInfo
        {
            get { return pageInfo; }
            set { pageInfo = value; }
        }

        public string Name
        {
            set { this.ActionEventCtrl.Name = value; }
        }

        /// <summary>
        /// Forwards to the inner control, so it can only be set once the child control exists, as
        /// it does after LoadControl.
        /// </summary>
        public int Id
        {
            set { this.ActionEventCtrl.IdVal = value; }
        }

        #region Ajax
        /// <summary>
        /// The response is tagged with the events tree node and the server-event icon, whatever the
        /// event's code language.
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.ReadOnly, fudgeRequest: true)]
        public static ResponseContent LoadCallback(int id)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);

            ControlLoader loader = new ControlLoader(pageInfo);
            loader.LoadControl("AdminActionEventMasterCtrl");
            AdminActionEventMasterCtrl ctrl = (AdminActionEventMasterCtrl)loader.UserControl;
            ctrl.PageInfo = pageInfo;
            ctrl.Id = id;
            return loader.Render("AdminActionEventsNode", "TreeServerEvent.png");
        }

        /// <summary>
        /// Returns the JSON text produced by SaveData, one entry per parcel.
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.ReadWrite, fudgeRequest: true)]
        public static string OkCallback(AdminActionEventParcelList parcels)
        {
            var manager = new AdminActionEventSaveManager(SessionVar.GetPageInfo(true));
            return manager.SaveData(parcels); ;
        }

        [AjaxMethod(AjaxSessionStateRequirement.ReadWrite, fudgeRequest: true)]
        public static void DeleteCallback(int id)
        {
            // Deletion also persists the admin data, even when no event matched the id.
            var manager = new AdminActionEventSaveManager(SessionVar.GetPageInfo(true));
            manager.DeleteData(id);
        }

        #endregion

    }
}
