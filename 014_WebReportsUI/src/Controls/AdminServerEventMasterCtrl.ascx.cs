/*
 * Hosts the server event editor with apply and OK buttons, and exposes the Ajax calls that load,
 * save and delete server events. The Name and Id setters pass straight through to the embedded
 * AdminServerEventCtrl, while PageInfo is handed to it in Page_Load. Saving and deleting go
 * through AdminServerEventSaveManager and require a writable session.
 */
using WebReports.Ajax;
using WebReports.Api.Common;
using Newtonsoft.Json;
using System;
using System.Web.UI;

namespace WebReports.UI.Controls {
    public class AdminServerEventMasterCtrl : System.Web.UI.UserControl {
        private PageInfo pageInfo;
        protected AdminServerEventCtrl ServerEventCtrl;
        protected ImageBtn ApplyBtn;
        protected ImageBtn OkBtn;

        protected void Page_Load(object sender, EventArgs e) {
            // ASP.NET runs a parent's Load before its children's, so the inner control has
            // pageInfo by the time its own Page_Load looks up the event.
            ServerEventCtrl.PageInfo = pageInfo;
            UIUtilities.RegisterJavascriptResource(this, new string[] { "AdminServerEventMasterCtrl", "AdminServerEventCtrl" }, false);
        }

        public PageInfo PageInfo {
            get { return pageInfo; }
            set { pageInfo = value; }
        }

        public string Name {
            set { ServerEventCtrl.Name = value; }
        }

        public int Id {
            set { ServerEventCtrl.IdVal = value; }
        }

        [AjaxMethod(AjaxSessionStateRequirement.RequiresReadOnly, GenerateOnError = true)]
        public static ResponseContent LoadCallback(int id) {
            PageInfo pageInfo = SessionVar.GetPageInfo();
            ControlLoader controlLoader = new ControlLoader(pageInfo);
            controlLoader.LoadControl("AdminServerEventMasterCtrl");
            AdminServerEventMasterCtrl uc = (AdminServerEventMasterCtrl)controlLoader.UserControl;
            uc.PageInfo = pageInfo;
            uc.Id = id;
            return controlLoader.Render("AdminServerEventsNode", "TreeServerEvent.png");
        }
        [AjaxMethod(AjaxSessionStateRequirement.RequiresWrite, GenerateOnError = true)]
        public static string OkCallback(AdminServerEventParcelList parcels) {
            AdminServerEventSaveManager sm = new AdminServerEventSaveManager(SessionVar.GetPageInfo());
            return sm.SaveData(parcels);
        }
        [AjaxMethod(AjaxSessionStateRequirement.RequiresWrite, GenerateOnError = true)]
        public static void DeleteCallback(int id) {
            AdminServerEventSaveManager sm = new AdminServerEventSaveManager(SessionVar.GetPageInfo());
            sm.DeleteData(id);
        }

        #region Render

        #endregion
    }
}
