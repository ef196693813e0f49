/*
 * Renders the filter section of the general admin settings and serves its callbacks. Page_Load
 * fills the true/false selects with localized True and False items and the default execution
 * window select with four localized options, then LoadData marks the items that match the current
 * General settings. PageInfo must be set before Page_Load runs, because both the item text and the
 * current values come from it, and LoadCallback does this before rendering. The static callbacks
 * take PageInfo from the session: two of them restore the built-in date or formula functions, save
 * the admin data and return the function list sorted by name.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Newtonsoft.Json;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Ajax;

#endregion

namespace WebReports.UI.Controls
{
    public partial class AdminGeneralFilterCtrl : UserControl
    {
        #region Private Fields

        /// <summary>
        /// Assigned through PageInfo before Page_Load; LoadData reads settings from it and
        /// GetListItem reads localized text from it.
        /// </summary>
        private PageInfo pageInfo;

        #endregion Private Fields

        #region Public Properties

        public PageInfo PageInfo { get { return pageInfo; } set { pageInfo = value; } }

        #endregion Public Properties

        #region Protected Methods

        protected void Page_Load(object sender, EventArgs e)
        {
            // Setup the 'T' and 'F' options
            HtmlSelect[] selects = { ShowGroupFilters, ShowTopN, AllowExecuteNewFilters, AllowDependentFilters, ReadFilterValues, ShowFilterDescription,
                ChangeableFilterExecutionWindow, IncludeNotFilterNullValues };
            // The items have to exist before LoadData runs, because SetDropdownValue can only
            // select items already in a list.
            SetupTrueFalseDD(selects);

            // Setup execution window options as strings
            DefaultFilterExecutionWindow.Items.Add(GetListItem("FilterExecutionStandardWindow", ClientHelper.FilterExecutionWindowToString(wrFilterExecutionWindow.FilterExecutionStandardWindow)));
            DefaultFilterExecutionWindow.Items.Add(GetListItem("FilterExecutionSimpleOpWindow", ClientHelper.FilterExecutionWindowToString(wrFilterExecutionWindow.FilterExecutionSimpleOpWindow)));
            DefaultFilterExecutionWindow.Items.Add(GetListItem("FilterExecutionSimpleWindow", ClientHelper.FilterExecutionWindowToString(wrFilterExecutionWindow.FilterExecutionSimpleWindow)));
            DefaultFilterExecutionWindow.Items.Add(GetListItem("FilterExecutionCustomWindow", ClientHelper.FilterExecutionWindowToString(wrFilterExecutionWindow.FilterExecutionCustomWindow)));

            // Load data
            LoadData();

            // Registering only the AdminGeneralFilterCtrl.js file
            UIUtilities.RegisterJavascriptResource(this, new string[] { "AdminGeneralFilterCtrl" });
        }

        #endregion Protected Methods



        #region Public Methods

        public void LoadData()
        {
            // Boolean settings are matched as ToString().ToLower(), so true becomes "true", which
            // is the value SetupTrueFalseDD gives the True item.
            General general = pageInfo.SetupData.General;

            SetDropdownValue(ShowGroupFilters, general.IsShowGroupFilters.ToString().ToLower());
            SetDropdownValue(ShowTopN, general.IsShowTopN.ToString().ToLower());
            SetDropdownValue(AllowExecuteNewFilters, general.AllowExecuteNewFilters.ToString().ToLower());
            SetDropdownValue(ReadFilterValues, general.IsReadFilterValues.ToString().ToLower());
            SetDropdownValue(AllowDependentFilters, general.AllowDependantFilters.ToString().ToLower());
            SetDropdownValue(ShowFilterDescription, general.IsShowFilterDescription.ToString().ToLower());
            // Page_Load builds the option values with the same FilterExecutionWindowToString
            // conversion, so the stored window matches exactly one of the four items; a value with
            // no match leaves nothing explicitly selected.
            SetDropdownValue(DefaultFilterExecutionWindow, ClientHelper.FilterExecutionWindowToString(general.DefaultFilterExecutionWindow));
            SetDropdownValue(ChangeableFilterExecutionWindow, general.IsChangeableFilterExecutionWindow.ToString().ToLower());
            SetDropdownValue(IncludeNotFilterNullValues, general.IsIncludeNotFilterNullValues.ToString().ToLower());
            // This field is a wrapped input rather than a select, so its value is assigned
            // directly.
            FilterExecutionWindow.Value = general.FilterExecutionWindow;
        }

        #endregion Public Methods

        #region Private Methods

        private void SetDropdownValue(HtmlSelect dd, string value)
        {
            // FindByValue returns null when no item carries the value; in that case the selection
            // is left as it was.
            ListItem item = dd.Items.FindByValue(value);
            if (item != null)
                item.Selected = true;
        }

        private string GetDropdownValue(HtmlSelect dd)
        {
            return dd.Items[dd.SelectedIndex].Value;
        }

        private ListItem GetListItem(String langId, String engId)
        {
            return GetListItem(langId, engId, false);
        }

        /// <summary>
        /// The localized HTML becomes the visible text and the tooltip goes into the Title
        /// attribute, while engId is the submitted value and does not change with the language.
        /// </summary>
        private ListItem GetListItem(String langId, String engId, Boolean setSelected)
        {
            LanguageInfo info = pageInfo.LanguageDict.GetInfo(langId);
            return new ListItem(info.Html, engId)
            {
                Attributes = { ["Title"] = info.Tooltip },
                Selected = setSelected
            };
        }

        private void SetupTrueFalseDD(HtmlSelect[] selects)
        {
            foreach (HtmlSelect select in selects)
            {
                // Clearing first means a repeated call does not add a second True/False pair; True
                // is always added first.
                select.Items.Clear();
                select.Items.Add(GetListItem("True", "true"));
                select.Items.Add(GetListItem("False", "false"));
            }
        }

        #endregion Private Methods

        #region Callbacks

        [AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
        public static ResponseContent RestoreDateFilterFunctionsCallback()
        {
            // Static callbacks have no control instance, so PageInfo comes from the session.
            PageInfo pageInfo = SessionVar.GetPageInfo();
            pageInfo.SetupData.EstablishBuiltInDateFunctions();
            // The built-in date functions are established and saved before the list is built, so
            // the returned list shows the functions after the restore.
            pageInfo.SetupData.SaveAdminData();

            return new ResponseContent()
            {
                Data = GetFunctionList(pageInfo)
            };
        }

        [AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
        public static ResponseContent RestoreFormulaFunctionsCallback()
        {
            PageInfo pageInfo = SessionVar.GetPageInfo();
            pageInfo.SetupData.EstablishBuiltInFormulaFunctions();
            pageInfo.SetupData.SaveAdminData();

            return new ResponseContent()
            {
                Data = GetFunctionList(pageInfo)
            };
        }

        /// <summary>
        /// A reduced copy of UdfFunction that holds only the four fields sent back to the client.
        /// </summary>
        private class SimpleFunction
        {
            public string Name;
            public UdfFunctionAvailableType AvailableIn;
            public string FilterReturnType;
            public int Weight;
        }
        private static List<SimpleFunction> GetFunctionList(PageInfo pageInfo)
        {
            List<SimpleFunction> list = new List<SimpleFunction>();
            foreach (UdfFunction function in pageInfo.SetupData.Functions)
            {
                list.Add(new SimpleFunction()
                {
                    Name = function.Name,
                    AvailableIn = function.AvailableIn,
                    Weight = function.Weight,
                    FilterReturnType = function.FilterReturnType
                });
            }
            // String.CompareTo compares by culture, so "abs" sorts before "Date" even though upper
            // case comes first in ordinal order.
            list.Sort((x, y) => x.Name.CompareTo(y.Name));

            return list;
        }

        [AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
        public static ResponseContent LoadCallback()
        {
            PageInfo pageInfo = SessionVar.GetPageInfo();

            ControlLoader loader = new ControlLoader(pageInfo);
            // The loaded control gets PageInfo before Render, so its Page_Load can read settings
            // and localized text.
            loader.LoadControl("AdminGeneralFilterCtrl");
            ((AdminGeneralFilterCtrl)loader.UserControl).PageInfo = pageInfo;

            return loader.Render("AdminGeneralFilterSettings", "TreeFilter.png");
        }

        [AjaxMethod(AjaxSessionStateRequirement.ReadWrite)]
        public static void OkCallback()
        {
            // Only looks up the session's page info; nothing is read from the client or saved
            // here.
            SessionVar.GetPageInfo();
        }

        #endregion Callbacks
    }
}
