using System.Web.UI.HtmlControls;

namespace ASP
{
    /// <summary>
    /// The nested data fields panel, whose compiled class is missing: its container with the search box (search and
    /// clear buttons) above the data fields tree, the way the page compiler builds them.
    /// </summary>
    public class nesteddatafieldsctrl_ascx : global::WebReports.UI.Controls.NestedDataFieldsCtrl
    {
        public nesteddatafieldsctrl_ascx() { AppRelativeVirtualPath = "~/NestedDataFieldsCtrl.ascx"; }

        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            EnableViewState = false;
            DataFieldsContainer = AdminMarkup.Tag("div", "DataFieldsContainer", null, "wrNestedDataFieldsContainer");
            SearchContainer = AdminMarkup.Tag("div", "SearchContainer", null, "wrNestedDataFieldsSearchContainer");
            SearchBoxContainer = AdminMarkup.Tag("div", "SearchBoxContainer", null, "wrNestedDataFieldsSearchBoxContainer");
            SearchBox = new HtmlInputText { ID = "SearchBox" };
            SearchBox.Attributes["class"] = "wrNestedDataFieldsSearchBox wrInputText";
            SearchButton = new HtmlImage { ID = "SearchButton", Src = "Images/Search.png", Alt = "" };
            ClearButton = new HtmlImage { ID = "ClearButton", Src = "Images/Clear.png", Alt = "" };
            DataFieldsTree = AdminMarkup.Ctrl<treectrl_ascx>(this, "DataFieldsTree");
            AdminMarkup.Add(SearchBoxContainer, SearchBox, SearchButton, ClearButton);
            AdminMarkup.Add(SearchContainer, SearchBoxContainer);
            AdminMarkup.Add(DataFieldsContainer, SearchContainer, DataFieldsTree);
            AdminMarkup.Add(this, DataFieldsContainer);
        }
    }
}
