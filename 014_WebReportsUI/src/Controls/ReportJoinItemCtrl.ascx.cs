/*
 * Renders the join summary for one join object as a bold label followed by checkboxes with labels.
 * A Join gets left and right outer-join checkboxes wired to the grid row's button handler. Any
 * other object is cast to CartesianJoinCollection and gets one checkbox per many-side entity,
 * checked from MustHaveRow. The object comes through ObjectValue, and pageInfo must come from the
 * constructor because the labels read its language dictionary. Each render clears and rebuilds the
 * child controls.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using WebReports.Api.Common;
using WebReports.Api.Reports;

namespace WebReports.UI.Controls
{
    public class ReportJoinItemCtrl : CustomUserControl
    {
        #region CustomUserControl

        private PageInfo pageInfo;
        private string cssClass;
        /// <summary>
        /// Either a Join or a CartesianJoinCollection; any other type fails the cast in
        /// RenderControl.
        /// </summary>
        private object joinObject;

        public ReportJoinItemCtrl()
        {
        }

        public ReportJoinItemCtrl(PageInfo pageInfo)
        {
            this.pageInfo = pageInfo;
        }
        
        protected void Page_Load(object sender, System.EventArgs e)
        {
            RenderControl(false);
        }

        #region Public Properties

        public string CssClass { set { cssClass = value; } }

        public override object ObjectValue { set { joinObject = value; } }

        #endregion

        protected override void RenderControl(bool renderChildren)
        {
            // Clearing first keeps repeated renders from stacking duplicate labels and checkboxes.
            this.Controls.Clear();
            
            // With no object set, the control renders empty.
            if (joinObject == null)
            {
                return;
            }
            // Exact type match: a subclass of Join falls through to the cartesian branch and its
            // cast.
            if (joinObject.GetType() == typeof(Join))
            {
                Join join = (Join)joinObject;
                // EntityFrom EQUALS EntityTo
                HtmlGenericControl joinSummaryLabel = new HtmlGenericControl("label");
                joinSummaryLabel.InnerText = string.Format(pageInfo.LanguageDict.GetInfo("ReportJoinsSummaryTxt").Html, join.EntityFromName, join.EntityToName);
                joinSummaryLabel.Attributes["class"] = "wrLabel1 wrStrong";
                this.Controls.Add(joinSummaryLabel);

                AddJoinItem(join, true);
                AddJoinItem(join, false);
            }
            else
            {
                // Loop through one-many relationships outer-join control
                CartesianJoinCollection cartJoins = (CartesianJoinCollection)joinObject;
                HtmlGenericControl joinSummaryLabel = new HtmlGenericControl("label");
                // The collection must hold at least one item, since index 0 supplies the one-side
                // entity name.
                joinSummaryLabel.InnerText = string.Format(pageInfo.LanguageDict.GetInfo("ReportJoinsCartesianSummaryTxt").Html, cartJoins[0].OneEntityName);
                joinSummaryLabel.Attributes["class"] = "wrLabel1 wrStrong";
                this.Controls.Add(joinSummaryLabel);
                this.Controls.Add( new LiteralControl("<br/>") );
                // Starts at -1 and is pre-incremented, so the first cartesian join is numbered 0.
                int entityNum = -1;
                foreach (CartesianJoin cartJoin in cartJoins)
                {
                    AddCartesianJoinItem( cartJoin, ++entityNum );
                }
            }
        }

        private void AddJoinItem(Join join, bool isLeftJoin)
        {
            this.Controls.Add(new LiteralControl("<br/>"));

            HtmlInputCheckBox cb = new HtmlInputCheckBox();
            cb.Attributes["class"] = "wrCheckbox2";
            // The ID combines a unique prefix with Left or Right, so the label's for attribute
            // targets the matching box.
            cb.ID = string.Format("{0}_{1}JoinCB", UIUtilities.GetUniqueIdPrefix(), (isLeftJoin ? "Left" : "Right"));
            // Checked state mirrors IsLeftOuter for the left box and IsRightOuter for the right
            // box.
            if ((isLeftJoin && join.IsLeftOuter) || (!isLeftJoin && join.IsRightOuter == true))
            {
                cb.Checked = true;
            }
            // The click sends -leftouter- or -rightouter- to the containing grid row's button
            // handler.
            cb.Attributes["onclick"] = string.Format("Utilities.GetGridObject(this).Row.BtnClickBySender(this,'{0}');", (isLeftJoin ? "-leftouter-" : "-rightouter-"));
            this.Controls.Add(cb);

            // Add label
            HtmlGenericControl label = new HtmlGenericControl("label");
            label.InnerText = (isLeftJoin 
                ? string.Format(pageInfo.LanguageDict.GetInfo("ReportJoinsLeftTxt").Html, join.EntityFromName, join.EntityToName)
                : string.Format(pageInfo.LanguageDict.GetInfo("ReportJoinsRightTxt").Html, join.EntityToName, join.EntityFromName));
            label.Attributes["class"] = "wrLabel1";
            label.Attributes["for"] = cb.ID;
            this.Controls.Add(label);
        }

        private void AddCartesianJoinItem( CartesianJoin cartesianJoin, int entityNum)
        {
            HtmlInputCheckBox cb = new HtmlInputCheckBox();
            cb.Attributes["class"] = "wrCheckbox2";
            // The data-cartesian-entity attribute names the many-side entity so the client can
            // tell the checkboxes apart.
            cb.Attributes["data-cartesian-entity"] = cartesianJoin.ManyEntityName;
            cb.ID = String.Format("{0}_JoinCB", UIUtilities.GetUniqueIdPrefix());
            cb.Checked = cartesianJoin.MustHaveRow;
            this.Controls.Add(cb);

            // Add label
            HtmlGenericControl label = new HtmlGenericControl("label");
            label.InnerText = cartesianJoin.ManyEntityName;
            label.Attributes["class"] = "wrLabel1";
            label.Attributes["for"] = cb.ID;
            label.Style["margin-right"] = "15px";
            this.Controls.Add(label);
        }
        #endregion
    }
}
