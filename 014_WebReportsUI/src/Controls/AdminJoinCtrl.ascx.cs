/*
 * Edits a single join between two entities. LoadCallback sets PageInfo and both entity ids, then
 * renders, which runs Page_Load. Page_Load fills the join type and relation dropdowns. When a
 * from-entity id was given, PopulateFields loads the stored join into the name, columns, type,
 * relation and weight. Otherwise the control shows a new join, with its title from the language
 * dictionary and the advanced-join warning hidden. PopulateFields also writes data- attributes
 * with the entity ids, a read-only flag and the raw column pairs.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebReports.Api;
using WebReports.Ajax;
using WebReports.Api.Common;
using WebReports.Api.Reports;

namespace WebReports.UI.Controls
{
    public partial class AdminJoinCtrl : UserControl
    {
        private static readonly Logger logger = Log.GetLogger("Lanvalin Logger");

        private PageInfo pageInfo;
        /// <summary>
        /// A null entityFromId means a new join. entityToId is only read when entityFromId is set.
        /// </summary>
        private string entityFromId;
        private string entityToId;

        protected HtmlGenericControl CtrlWrapper;
        protected HtmlImage CloseBtn;
        protected HtmlGenericControl NewJoinTitleSpan;
        protected HtmlTableRow AdvJoinWarnMsg;
        protected HtmlGenericControl AdvancedJoinCannotEdit;
        protected HtmlGenericControl AdminJoinNameLbl;
        protected AdminEditableMenuItemCtrl NameString;
        protected HtmlGenericControl AdminJoinColumnsLbl;
        protected AdminEditableMenuItemCtrl JoinColumns;
        protected HtmlGenericControl AdminJoinTypeLbl;
        protected HtmlSelect JoinTypeDD;
        protected HtmlGenericControl AdminJoinRelationTypeLbl;
        protected HtmlSelect RelationTypeDD;
        protected HtmlGenericControl AdminJoinWeightLbl;
        protected NumericEditCtrl JoinWeight;

        protected void Page_Load(object sender, EventArgs e)
        {
            SetupJoinTypeDD();
            SetupRelationTypeDD();

            if (entityFromId != null)
            {
                PopulateFields();
            }
            else
            {
                NewJoinTitleSpan.InnerText = pageInfo.LanguageDict.GetInfo("NewJoinTitleName").Html;
                AdvJoinWarnMsg.Visible = false;
            }
            UIUtilities.RegisterJavascriptResource(this, new string[]{"AdminEditableMenuItemCtrl", "AdminJoinColumnsCtrl"});
        }

        private void PopulateFields()
        {
            var entityFrom = pageInfo.SetupData.Entities.GetEntity(entityFromId, true, true);
            var entityTo = pageInfo.SetupData.Entities.GetEntity(entityToId, true, true);

            // For entities shown as Orders and Customers, the name is "Orders=>Customers".
            var joinName = entityFrom.DbDisplayName + "=>" + entityTo.DbDisplayName;

            NewJoinTitleSpan.InnerText = joinName;
            NameString.Value = joinName;
            NameString.SetWrapperAttribute("data-entityfromname", entityFromId);
            NameString.SetWrapperAttribute("data-entitytoname", entityToId);

            if (logger.IsDebugEnabled) logger.Debug("PopulateFields Join " + entityFromId + " => " + entityToId);
            // A pair of ids with no stored join throws, so the whole load fails instead of showing
            // an empty join.
            var join = pageInfo.SetupData.Joins.GetItem(entityFrom, entityTo);
            if (join == null)
            {
                throw new Exception("Unable to locate Join " + entityFromId + " => " + entityToId);
            }

            // For an advanced join the warning row is shown, and data-isreadonly gets "True";
            // otherwise it gets "False", the capitalised bool text.
            var readOnly = join.IsAdvancedJoin;
            AdvJoinWarnMsg.Visible = readOnly;
            NameString.SetWrapperAttribute("data-isreadonly", readOnly.ToString());

            var columns = join.JoinColumns;
            var columnNames = "";
            var columnRaw = "";

            // With ids E1 and E2 and column pairs OrderId→Id and Region→Region, this builds
            // "OrderId-Id, Region-Region" for display. The raw string becomes
            // "E1.OrderId|^|E2.Id|~|E1.Region|^|E2.Region", the format that
            // AdminJoinColumnsCtrl.LoadData reads.
            for (int i = 0; i < columns.Count; i++)
            {
                var col = columns[i]; //We can't use a foreach here since we need the index
                if (i > 0)
                {
                    columnNames += ", ";
                    columnRaw += "|~|";
                }

                columnNames += col.FromColumn.KeyName + "-" + col.ToColumn.KeyName;
                columnRaw += entityFromId + "." + col.FromColumn.KeyName + "|^|" + entityToId + "." + col.ToColumn.KeyName;
            }

            // A join with no columns leaves JoinColumns empty and writes no data-colstring.
            if (!String.IsNullOrEmpty(columnNames))
            {
                JoinColumns.Value = columnNames;
                JoinColumns.SetWrapperAttribute("data-colstring", columnRaw);
            }

            // Selection is by position. SetupJoinTypeDD adds Inner, LeftOuter, RightOuter and
            // FullOuter at indexes 0 to 3, so the cast matches only while the enum's numbers
            // follow that order. Relation 0 is OneToOne and 1 is OneToMany.
            JoinTypeDD.SelectedIndex = (int) join.Type;
            RelationTypeDD.SelectedIndex = join.RelationType;
            JoinWeight.Value = join.Weight;

            var ds1 = pageInfo.SetupData.DataSources.GetItem(entityFrom.DataSourceId);
            var ds2 = pageInfo.SetupData.DataSources.GetItem(entityTo.DataSourceId);
            // When both data sources are mysql, the option at index 3 (FullOuter) is disabled and
            // given a tooltip. This relies on SetupJoinTypeDD having already added the four
            // options in order.
            if (ds1.DbType == "mysql" && ds2.DbType == "mysql")
            {
                JoinTypeDD.Items[3].Attributes.Add("disabled", "");
                JoinTypeDD.Items[3].Attributes.Add("title", pageInfo.LanguageDict.GetInfo("NoMysqlFullOuter").Html);
            }
        }

        /// <summary>
        /// Unlike the settings controls, this helper sets no Selected flag; selection happens
        /// through SelectedIndex in PopulateFields.
        /// </summary>
        private ListItem GetListItem(string langId, string engId)
        {
            var content = pageInfo.LanguageDict.GetInfo(langId);
            return new ListItem(content.Html, engId)
            {
                Attributes = { ["Title"] = content.Tooltip }
            };
        }

        private void SetupJoinTypeDD()
        {
            // Clears first so the option indexes are exactly 0 to 3, which PopulateFields relies
            // on.
            JoinTypeDD.Items.Clear();
            JoinTypeDD.Items.Add(GetListItem("Inner", JoinType.Inner.ToString()));
            JoinTypeDD.Items.Add(GetListItem("LeftOuter", JoinType.LeftOuter.ToString()));
            JoinTypeDD.Items.Add(GetListItem("RightOuter", JoinType.RightOuter.ToString()));
            JoinTypeDD.Items.Add(GetListItem("FullOuter", JoinType.FullOuter.ToString()));
        }

        private void SetupRelationTypeDD()
        {
            RelationTypeDD.Items.Clear();
            // The option values are "0" and "1", in the same order as the integer RelationType.
            RelationTypeDD.Items.Add(GetListItem("OneToOne", 0.ToString()));
            RelationTypeDD.Items.Add(GetListItem("OneToMany", 1.ToString()));
        }

        public String EntityFromId
        {
            set { entityFromId = value; }
        }

        public String EntityToId
        {
            set { entityToId = value; }
        }

        /// <summary>
        /// There is no getter. The setter also passes the PageInfo to JoinWeight, so assign it
        /// before rendering.
        /// </summary>
        public PageInfo PageInfo
        {
            set {
                pageInfo = value;
                JoinWeight.PageInfo = value;
            }
        }

        /// <summary>
        /// All three setters must run before Render, because Page_Load reads pageInfo and
        /// entityFromId during rendering.
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.ReadOnly, isSessionRequired:true)]
        public static ResponseContent LoadCallback(string entityFromId, string entityToId)
        {
            if (logger.IsDebugEnabled)
                logger.Debug("Load join from " + entityFromId + " -> " + entityToId);
            var pageInfo = SessionVar.GetPageInfo(true);
            var loader = new ControlLoader(pageInfo);
            loader.LoadControl("AdminJoinCtrl");
            var ctrl = (AdminJoinCtrl) loader.UserControl;
            ctrl.PageInfo = pageInfo;
            ctrl.EntityFromId = entityFromId;
            ctrl.EntityToId = entityToId;
            return loader.Render("AdminJoinsNode");
        }
    }
}
