/*
 * Builds one input per custom option in the setup data inside the CustomOptionsFieldset, prefilled
 * from the current report's stored value. The option type picks the editor: a checkbox, a
 * dropdown, an integer or decimal numeric edit, or a text box for any other type. Each editor
 * carries data-cid and data-ctype attributes holding the option id and type. PageInfo must be set
 * before Page_Load, because AddItems reads the setup data, language dictionary and report from it.
 */
using System;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
    public partial class ReportOptionsCustomCtrl : System.Web.UI.UserControl
    {
        PageInfo pageInfo;
        protected HtmlGenericControl CustomOptionsFieldset;
        protected HtmlGenericControl ReportOptionsCustomFieldsetLbl;

        protected void Page_Load(object sender, EventArgs e)
        {
            AddItems();
        }

        protected void AddItems()
        {
            // Looks the fieldset up by ID; this local hides the field of the same name.
            HtmlControl CustomOptionsFieldset = (HtmlControl)FindControl("CustomOptionsFieldset");
            foreach (CustomOption item in pageInfo.SetupData.CustomOptions)
            {
                Label label = new Label();
                // The label text comes from the language dictionary, keyed by option id.
                label.Text = pageInfo.LanguageDict.GetInfo(item.Id, true).Html;
                // When val is null, each editor below keeps its default state.
                var val = pageInfo.Report.GetCustomOptionValue(item.Id);
                switch (item.Type)
                {
                    case wrCustomOptionType.CheckBox:
                        HtmlInputCheckBox checkbox = new HtmlInputCheckBox();
                        checkbox.Attributes["data-cid"] = item.Id;
                        checkbox.Attributes["data-ctype"] = item.Type.ToString();
                        if (val != null)
                        {
                            // Anything other than "true" or "false" (any case) fails to parse and
                            // leaves the box unchecked, e.g. "True" checks it and "1" does not.
                            bool value;
                            bool.TryParse(val, out value);
                            checkbox.Checked = value;
                        }
                        checkbox.Attributes["class"] = "wrCheckbox wrCustumOptionsCB";
                        label.Attributes["class"] = "wrLabel1 wrCustumOptionsCBLabel";
                        var div = new HtmlGenericControl("DIV");
                        div.Attributes["class"] = "wrCustomOptionsBottomItem";
                        div.Controls.Add(checkbox);
                        div.Controls.Add(label);
                        CustomOptionsFieldset.Controls.Add(div);
                        break;
                    case wrCustomOptionType.Selector:
                        label.Attributes["class"] = "wrLabel1 wrCustomOptionsTopItem";
                        CustomOptionsFieldset.Controls.Add(label);
                        HtmlSelect select = new HtmlSelect();
                        select.Attributes["data-cid"] = item.Id;
                        select.Attributes["data-ctype"] = item.Type.ToString();
                        select.Attributes["class"] = "wrSelect1 wrInputText wrCustomOptionsBottomItem";
                        foreach (CustomOptionListItem listItem in item.ListItems)
                        {
                            var listItemName = listItem.Id;
                            // Shown text is the translated item id, and the submitted value is the
                            // raw id. The item whose id equals val exactly (case-sensitive) is
                            // selected, and if none matches, none is marked.
                            ListItem listItem1 = new ListItem(pageInfo.LanguageDict.GetInfo(listItemName, true).Html, listItem.Id);
                            select.Items.Add(listItem1);
                            if (listItem.Id == val)
                            {
                                listItem1.Selected = true;
                            }
                        }
                        CustomOptionsFieldset.Controls.Add(select);
                        break;
                    case wrCustomOptionType.IntNumericEdit:
                    case wrCustomOptionType.DecimalNumericEdit:
                        label.Attributes["class"] = "wrLabel1 wrCustomOptionsTopItem";
                        CustomOptionsFieldset.Controls.Add(label);
                        // Integer and decimal options share one NumericEditCtrl; AllowDecimals is
                        // true only for the decimal type.
                        var numEdit = new NumericEditCtrl();
                        var div1 = new HtmlGenericControl("Div");
                        div1.Attributes[("Class")] = "wrCustomOptionsBottomItem wrCustomOptionsNumericEditDiv";
                        div1.Controls.Add(numEdit);
                        CustomOptionsFieldset.Controls.Add(div1);
                        numEdit.ID = item.Id;
                        numEdit.Width = new System.Web.UI.WebControls.Unit("100%");
                        numEdit.ShowBorder = true;
                        numEdit.Is10Pt = false;
                        numEdit.ShowArrows = true;
                        numEdit.AllowBlank = true;
                        // No lower bound in practice, and blank is allowed, so an empty value is
                        // valid input.
                        numEdit.MinValue = decimal.MinValue;
                        numEdit.Attributes["runat"] = "server";
                        numEdit.Attributes["data-cid"] = item.Id;
                        numEdit.Attributes["data-ctype"] = item.Type.ToString();
                        numEdit.PageInfo = pageInfo;
                        numEdit.AllowDecimals = item.Type == wrCustomOptionType.DecimalNumericEdit;
                        if (val != null)
                        {
                            // Parsing follows the option type, e.g. "12" sets 12 for an int
                            // option, "12.5" fails for an int option and leaves no value, and
                            // "12.5" sets 12.5 for a decimal option (decimal.TryParse uses the
                            // current culture).
                            int nr;
                            if (item.Type == wrCustomOptionType.IntNumericEdit && int.TryParse(val, out nr)) {
                            numEdit.Value = nr;}
                            decimal dr;
                            if (item.Type == wrCustomOptionType.DecimalNumericEdit && decimal.TryParse(val, out dr))
                            { numEdit.Value = dr; }
                        }
                        break;
                    default:
                        // Any other type gets a plain text box holding the raw stored string.
                        var textbox = new HtmlInputText("text");
                        if (val != null)
                        {
                            textbox.Value = val;
                        }
                        textbox.Attributes["data-cid"] = item.Id;
                        textbox.Attributes["data-ctype"] = item.Type.ToString();
                        label.Attributes["class"] = "wrLabel1 wrCustomOptionsTopItem";
                        textbox.Attributes["class"] = "wrLabel1 wrInputText wrCustomOptionsTextInput wrCustomOptionsBottomItem";
                        CustomOptionsFieldset.Controls.Add(label);
                        CustomOptionsFieldset.Controls.Add(textbox);
                        break;
                }
            }
        }

        /// <summary>
        /// Write-only; it must be set before Page_Load runs AddItems.
        /// </summary>
        public PageInfo PageInfo
        {
            set { this.pageInfo = value; }
        }
    }
}
