/*
 * Builds a dropdown of the visible columns of each entity in Entities, grouped under one option
 * group per entity, and adds a formula button image after it when AllowFormulas is set. Everything
 * is created in Page_Load, so Entities, AllowFormulas and PageInfo must be assigned before the
 * load. Each option shows the column's Name and submits its FullName.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using WebReports.Api.Common;
using WebReports.Api.Reports;

namespace WebReports.UI.Controls
{
    public partial class CategoriesSelectCtrl : UserControl
    {
        public EntityCollection Entities { get; set; }

        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, "CategoriesSelectCtrl");

            // The rendered root div takes the ID assigned to this control instance, replacing its
            // designer ID.
            MainDiv.ID = this.ID;

            var inputWrapper = new HtmlGenericControl("div");

            // The wrapper class switches with AllowFormulas: the "Full" variant is used only when
            // no formula button follows the select.
            inputWrapper.Attributes["class"] = string.Format("wrInputWrapper {0}", AllowFormulas ? "wrCategoriesSelectWrapper" : "wrCategoriesSelectWrapperFull");

            var select = new HtmlGenericControl("select");

            select.ID = "CategoriesFieldDD";
            select.Attributes["class"] = "wrFullWidthSelect";

            inputWrapper.Controls.Add(select);

            foreach (var entity in Entities)
            {
                var optGroup = this.CreateOptionGroup(entity.Name);
                select.Controls.Add(optGroup);

                // The visible-column count is read once per entity, and columns are then fetched
                // by position from 0 up to that count.
                for (int count = entity.GetRowCountForDisplay(Api.Reports.Entity.ColumnTypeFilter.Visible), j = 0; j < count; j++)
                {
                    var col = entity.GetColumn(j);

                    // The visible text is the short column name and the submitted value is the
                    // column's FullName.
                    optGroup.Controls.Add(this.CreateOption(col.Name, col.FullName));
                }
            }

            MainDiv.Controls.Add(inputWrapper);

            if (AllowFormulas)
            {
                var formulaButton = new HtmlGenericControl("img");

                formulaButton.ID = "CategoriesSelectFormulaBtn";
                formulaButton.Attributes["src"] = UIUtilities.GetImageSource("Images/Formula.png", PageInfo);
                formulaButton.Attributes["class"] = "wrCategoriesSelectFormulaBtn";
                formulaButton.Attributes["runat"] = "server";

                MainDiv.Controls.Add(formulaButton);
            }
        }

        /// <summary>
        /// Only read when AllowFormulas is true, to build the image path for the formula button.
        /// </summary>
        public PageInfo PageInfo { private get; set; }

        public bool AllowFormulas { get; set; }

        private HtmlGenericControl CreateOptionGroup(string text)
        {
            var optGroup = new HtmlGenericControl("optgroup");

            optGroup.Attributes["label"] = text;
            optGroup.Attributes["class"] = "wrSelectOptionGroup wrInputText";

            return optGroup;
        }

        /// <summary>
        /// When value is null no value attribute is written.
        /// </summary>
        private HtmlGenericControl CreateOption(string text, string value = null)
        {
            var option = new HtmlGenericControl("option");

            option.InnerText = text;

            if (value != null)
            {
                option.Attributes["value"] = value;
            }

            option.Attributes["class"] = "wrSelectOptionGroupItem";

            return option;
        }
    }
}
