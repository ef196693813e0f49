/*
 * Code-behind for a join editor panel that wraps a child join control and passes it the page info
 * and the two entity ids. LoadCallback builds a fresh instance for an Ajax request, sets its
 * properties and returns the rendered markup. OkCallback and DeleteCallback pass posted join edits
 * or a delete request to AdminJoinSaveManager, using the page info held in session.
 */
using System;
using System.Web.UI;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
    public partial class AdminJoinMasterCtrl : UserControl
    {
        #region Private instance variables

        /// <summary>
        /// Set only through the PageInfo property and read in Page_Load, so it must be assigned
        /// before the control loads.
        /// </summary>
        private PageInfo pageInfo;

        #endregion

        #region Protected control methods

        protected void Page_Load(object sender, EventArgs e)
        {
            // Pushes the stored page info down to the child join control at load time, because the
            // setter itself only keeps a local copy.
            JoinCtrl.PageInfo = pageInfo;

            UIUtilities.RegisterJavascriptResource(this, new[] { "AdminJoinMasterCtrl", "AdminJoinCtrl" });
        }

        #endregion

        #region Public properties

        public PageInfo PageInfo
        {
            set { pageInfo = value; }
        }

        public string EntityFromId
        {
            // Writes straight through to the child control with no local field, so JoinCtrl must
            // already exist when this is set.
            set { JoinCtrl.EntityFromId = value; }
        }

        public string EntityToId
        {
            set { JoinCtrl.EntityToId = value; }
        }

        #endregion

        #region Ajax methods
        [WebReports.Ajax.AjaxMethod(WebReports.Ajax.AjaxSessionStateRequirement.ReadOnly, false)]
        public static ResponseContent LoadCallback(string entityFromId, string entityToId)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);

            ControlLoader loader = new ControlLoader(pageInfo);
            loader.LoadControl("AdminJoinMasterCtrl");

            AdminJoinMasterCtrl ctrl = (AdminJoinMasterCtrl)loader.UserControl;
            ctrl.PageInfo = pageInfo;
            ctrl.EntityFromId = entityFromId;
            ctrl.EntityToId = entityToId;

            // The loaded control is rendered only after all three properties are set, so Page_Load
            // sees the page info.
            return loader.Render("AdminJoinsNode", "TreeJoin.png");
        }
        [WebReports.Ajax.AjaxMethod(WebReports.Ajax.AjaxSessionStateRequirement.ReadWrite, false)]
        public static void OkCallback(
            AdminJoinParcelList joins)
        {

            AdminJoinSaveManager mgr = new AdminJoinSaveManager(SessionVar.GetPageInfo(true));

            // All parcels are applied and saved in one call.
            mgr.SaveData(joins);
        }

        [WebReports.Ajax.AjaxMethod(WebReports.Ajax.AjaxSessionStateRequirement.ReadWrite, false)]
        public static void DeleteCallback(
            string dbFromName,
            string dbToName)
        {

            AdminJoinSaveManager mgr = new AdminJoinSaveManager(SessionVar.GetPageInfo(true));

            // The two names are matched against an existing join's from and to entity names; if no
            // join matches, DeleteData throws a user message.
            mgr.DeleteData(dbFromName, dbToName);
        }



        #endregion
    }
}
