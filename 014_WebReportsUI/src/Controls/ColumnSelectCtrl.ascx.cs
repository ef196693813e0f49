/*
 * Builds a dropdown of the visible columns of each entity, grouped under one option group per
 * entity. It can add a leading "none" choice and, when AllowFormulas is set, a formula button
 * image. The properties are read in Page_Load, so they must be assigned before the load. Each
 * option submits an "Entity.Column" value.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using WebReports.Api.Common;
using WebReports.Api.Reports;

namespace WebReports.UI.Controls
{
    public partial class ColumnSelectCtrl : UserControl
    {
        /// <summary>
        /// When set, the first option uses the localised "none" text and submits an empty value.
        /// </summary>
        public bool AllowNone { get; set; }
        public bool AllowFormulas { get; set; }
        public List<Entity> Entities { get; set; }
        public PageInfo PageInfo { get; set; }

        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, "ColumnSelectCtrl");

            // The rendered root div takes the ID assigned to this control instance.
            MainDiv.ID = this.ID;

            var inputWrapper = new HtmlGenericControl("div");

            inputWrapper.Attributes["class"] = string.Format("wrInputWrapper {0}", AllowFormulas ? "wrColumnSelectWrapper" : "wrColumnSelectWrapperFull");

            var select = new HtmlGenericControl("select");

            select.ID = "ColumnFieldSel";
            select.Attributes["class"] = "wrFullWidthSelect";

            inputWrapper.Controls.Add(select);

            if (this.AllowNone)
            {
                // An empty string rather than null is passed, so a value attribute is still
                // written, with an empty value.
                select.Controls.Add(this.CreateOption(PageInfo.LanguageDict.GetInfo("ColumnMenuSortNone").Html, String.Empty));
            }

            foreach (var entity in this.Entities)
            {
                var optGroup = this.CreateOptionGroup(entity.Name);
                select.Controls.Add(optGroup);

                foreach (var columnName in this.GetColumns(entity))
                {
                    // The value joins the entity and column names with a dot; for example, entity
                    // Orders with column Total gives "Orders.Total".
                    optGroup.Controls.Add(this.CreateOption(columnName, string.Format("{0}.{1}", entity.Name, columnName)));
                }
            }

            MainDiv.Controls.Add(inputWrapper);

            if (AllowFormulas)
            {
                var formulaButton = new HtmlGenericControl("img");

                formulaButton.ID = "ColumnSelectFormulaBtn";
                formulaButton.Attributes["src"] = UIUtilities.GetImageSource("Images/Formula.png", this.PageInfo);
                formulaButton.Attributes["class"] = "wrColumnSelectFormulaBtn";

                MainDiv.Controls.Add(formulaButton);
            }
        }

        private HtmlGenericControl CreateOptionGroup(string name)
        {
            var optGroup = new HtmlGenericControl("optgroup");

            optGroup.Attributes["label"] = name;
            optGroup.Attributes["class"] = "wrSelectOptionGroup wrInputText";

            return optGroup;
        }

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

        /// <summary>
        /// Collects the names of the first columns by position, up to the entity's visible-column
        /// count, in order.
        /// </summary>
        private List<string> GetColumns(Entity entity)
        {
            var columns = new List<string>();
            var columnCount = entity.GetRowCountForDisplay(Entity.ColumnTypeFilter.Visible);

            for (var j = 0; j < columnCount; j++)
            {
                columns.Add(entity.GetColumn(j).Name);
            }

            return columns;
        }
    }
}
