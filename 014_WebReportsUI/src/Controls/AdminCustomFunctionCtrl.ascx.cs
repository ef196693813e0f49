/*
 * Builds the editor form for one user-defined function and saves, deletes or test-compiles
 * functions through static Ajax callbacks. LoadCallback loads the control, sets PageInfo, Name and
 * IsCustomAggregate, then renders it. Page_Load fills the dropdowns, looks the function up by name
 * and copies its fields into the form, or fills in defaults when none is found. OkCallback updates
 * the function found under its original name or adds a new one, then persists the setup data.
 * DeleteCallback also persists after removing a function, and every callback works on the session
 * PageInfo.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebReports.Api.Common;
using WebReports.Api.Programmability;
using WebReports.UI.Core;
using SessionVar = WebReports.Api.Common.SessionVar;

namespace WebReports.UI.Controls
{
	//	****************************************************************
	public partial class AdminCustomFunctionCtrl : UserControl
	{
		//	========================================================
		private String[] FunctionCategories = new String[] { "Aggregate", "Operators", "Logical", "Date", "Financial", "Database", "Arithmetic", "String", "Formatting", "Other" };
		private String[] ReturnTypes = new String[] { "String", "Integer", "Decimal", "Date" };
		private PageInfo pageInfo;
		private String name;
		/// <summary>
		/// Stays null for a new function, which LoadData and LoadCallback treat as the add case.
		/// </summary>
		private UdfFunction function;
		//	========================================================
		public bool IsCustomAggregate { get; set; }

		//	--------------------------------------------------------
		private List<String> OtherCategories()
		{
			// Collects the categories of existing functions that are not built in, each once and
			// sorted; for example, "Date", "Zeta", "Alpha", "Zeta" give ["Alpha", "Zeta"].
			var others = new List<String>();

			var categories = new List<string>(FunctionCategories);

			foreach (UdfFunction function in pageInfo.SetupData.Functions)
			{
				String cat = function.Category;
				if (categories.IndexOf(cat) == -1 && others.IndexOf(cat) == -1)
				{
					others.Add(cat);
				}
			}
			others.Sort();

			return others;
		}

		/// <summary>
		/// The option values are lowercase "true" and "false", the same form LoadData writes for
		/// DisableDatabaseGrouping.
		/// </summary>
		private void SetupTrueFalseDD(HtmlSelect select)
		{
			select.Items.Clear();
			select.Items.Add(GetListItem("True", "true"));
			select.Items.Add(GetListItem("False", "false"));
		}

		//	--------------------------------------------------------
		protected void Page_Load(object sender, EventArgs e)
		{
			// The dropdowns are filled before LoadData because LoadData selects values in them;
			// item text is localized, while each value stays the category name that SetCategory
			// compares.
			var langProvider = new LanguageDictionary();
			foreach (String category in FunctionCategories)
			{
				var item = new ListItem(langProvider.GetInfo("FormulaEditor" + category + "Node").Html, category);
				wrCategoryNameListDD.Items.Add(item);
			}

			if (OtherCategories().Count > 0)
			{
				foreach (String category in OtherCategories())
				{
					var item = new DropDownItem(langProvider.GetInfo("FormulaEditor" + category + "Node", category).Html, category);
					OtherCategoryNameDD.Items.Add(item);
				}
			}

			foreach (String returnType in ReturnTypes)
			{
				wrReturnTypeDD.Items.Add(new ListItem(langProvider.GetInfo("FormulaEditor" + returnType + "FilterReturnType").Html, returnType));
			}

			SetupTrueFalseDD(wrDisableDatabaseGroupingForFunctionDD);
			
			// name comes from the Name setter, so it must be set before the control loads; an
			// empty name leaves function null and opens the form for a new function.
			if (!String.IsNullOrEmpty(name))
			{
				function = pageInfo.SetupData.Functions.GetItem(name);
			}

			LoadData();

			NameString.Placeholder = pageInfo.LanguageDict.GetInfo("AdminFunctionNamePlaceholder").Html;
			DescriptionString.Placeholder = pageInfo.LanguageDict.GetInfo("AdminFunctionDescriptionPlaceholder").Html;

			UIUtilities.RegisterJavascriptResource(this, "AdminCustomFunctionCtrl");

		}

		private void SetCategory()
		{
			// Writes "Other" into a blank category, so such a function is matched as "Other".
			if (String.IsNullOrWhiteSpace(function.Category))
			{
				function.Category = "Other";
			}

			bool found = false;
			// A built-in category is selected by position, so "Date" selects index 3; "Other"
			// selects index 9, and the Value check below then chooses the wide code area.
			for (int i = 0; !found && i < FunctionCategories.Length; i++)
			{
				if (function.Category == FunctionCategories[i])
				{
					wrCategoryNameListDD.SelectedIndex = i;
					found = true;
				}
			}

			// A category used by other functions selects "Other" in the main dropdown and its
			// exact name in the secondary one.
			if (!found)
			{
				var others = OtherCategories();
				for (int i = 0; !found && i < others.Count; i++)
				{
					if (function.Category == others[i])
					{
						wrCategoryNameListDD.Value = "Other";
						OtherCategoryNameDD.Value = function.Category;
						found = true;
					}
				}
			}

			// The "Other" cases keep the secondary row visible and use the wide code-area class;
			// any other built-in category hides that row.
			if (!found)
			{
				wrCategoryNameListDD.Value = "Other";
				OtherCategoryNameDD.Value = function.Category;
				CodeAreaWrapper.Attributes["Class"] = "wrAdminCustomFunctionCodeAreaWrapperOther wrGeneralCtrlDiv";
			}
			else if (wrCategoryNameListDD.Value == "Other")
			{
				CodeAreaWrapper.Attributes["Class"] = "wrAdminCustomFunctionCodeAreaWrapperOther wrGeneralCtrlDiv";
			}
			else
			{
				OtherCategoryNameRow.Style["Display"] = "none";
				CodeAreaWrapper.Attributes["Class"] = "wrAdminCustomFunctionCodeAreaWrapper wrGeneralCtrlDiv";
			}
		}

		//	--------------------------------------------------------
		private void LoadData()
		{
			if (function != null)
			{
				NameString.Value = function.Name;
				DescriptionString.Value = function.Description;
				SetCategory();
				wrReturnTypeDD.Value = function.FilterReturnType;
				// bool.ToString gives "True" or "False", and lowering it matches the values from
				// SetupTrueFalseDD.
				wrDisableDatabaseGroupingForFunctionDD.Value = function.DisableDatabaseGrouping.ToString().ToLower();
				FunctionCodeEditor.UserFunction = function;
			}
			else
			{
				NameString.Value = "";
				// A new function defaults to "Aggregate" when IsCustomAggregate is set, otherwise
				// to "Other", with an empty C# editor.
				wrCategoryNameListDD.Value = IsCustomAggregate ? "Aggregate" : "Other";
				CodeAreaWrapper.Attributes["Class"] = "wrAdminCustomFunctionCodeAreaWrapperOther wrGeneralCtrlDiv";
				FunctionCodeEditor.Language = CodeLanguage.CSharp;
				FunctionCodeEditor.ReferenceStr = "";
				FunctionCodeEditor.NamespaceStr = "";
				FunctionCodeEditor.ProgramCode = "";
				wrReturnTypeDD.Value = "String";
				wrDisableDatabaseGroupingForFunctionDD.Value = "false";
			}
		}

		private ListItem GetListItem(String langId, String engId)
		{
			LanguageInfo requestResult = pageInfo.LanguageDict.GetInfo(langId);
			return new ListItem(requestResult.Html, engId) { Attributes = { ["Title"] = requestResult.Tooltip } };
		}

		//	--------------------------------------------------------
		public PageInfo PageInfo
		{
			// The code editor is initialized as soon as PageInfo is assigned, so PageInfo must be
			// set before the control renders.
			set
			{
				pageInfo = value;
				FunctionCodeEditor.Initialize(value);
			}
		}

		//	--------------------------------------------------------
		public String Name
		{
			set
			{
				name = value;
			}
		}

		//	--------------------------------------------------------
		public UdfFunction Function
		{
			get { return function; }
		}

		//	========================================================
		[Ajax.AjaxMethod(Ajax.AjaxSessionStateRequirement.ReadOnly)]
		public static ResponseContent LoadCallback(String name, bool isAggregate = false)
		{
			// All setters run before Render, since Page_Load reads pageInfo, name and
			// IsCustomAggregate.
			PageInfo pageInfo = SessionVar.GetPageInfo(true);

			ControlLoader loader = new ControlLoader(pageInfo);
			loader.LoadControl("AdminCustomFunctionCtrl");
			AdminCustomFunctionCtrl ctrl = (AdminCustomFunctionCtrl)loader.UserControl;

			ctrl.PageInfo = pageInfo;
			ctrl.Name = name;
			ctrl.IsCustomAggregate = isAggregate;
			ctrl.FunctionCodeEditor.IsCustomAggregate = isAggregate;

			string image = "TreeFunction.png";

			ResponseContent result = loader.Render();
			string defaultTitle = isAggregate ? UIUtilities.ConvertTextToHtml(loader.GetLanguageInfo("AdminCustomAggregateFunctionTitleLbl").Html) : UIUtilities.ConvertTextToHtml(loader.GetLanguageInfo("AdminCustomFunctionTitleLbl").Html);
			// The title is the function name when one is given, otherwise the localized aggregate
			// or ordinary default title.
			result.LanguageData.Html = name != null ? UIUtilities.ConvertTextToHtml(name) : defaultTitle;
			result.ImageName = image;

			UdfFunction currentFunction = ctrl.Function;
			// Sends the argument list and variable-argument flag to the client; a new function
			// gets an empty list and false.
			if (currentFunction != null)
			{
				result.Data = new { args = currentFunction.ArgumentsList, variableArgs = currentFunction.VariableArguments };
			}
			else
			{
				result.Data = new { args = new List<UdfFunctionArgumentInfo>(), variableArgs = false };
			}

			return result;
		}

		[Ajax.AjaxMethod(Ajax.AjaxSessionStateRequirement.ReadOnly)]
		public static void OkCallback(AdminCustomFunctionParcel parcel)
		{
			PageInfo pageInfo = SessionVar.GetPageInfo(true);

			bool adding = false;

			// OrigName is looked up so that a rename still updates the same entry; a new function
			// is added only after all its fields are set.
			UdfFunction function = pageInfo.SetupData.Functions.GetItem(parcel.OrigName);
			if (function == null)
			{
				adding = true;
				function = new UdfFunction();
			}

			function.Name = parcel.Name;
			function.ProgramCode = parcel.codeParcel.ProgramCode;
			function.ArgumentsList = parcel.Arguments;
			function.VariableArguments = parcel.VariableArguments;
			function.AvailableIn = parcel.AvailableIn;
			function.FilterReturnType = parcel.FilterReturnType;
			function.DisableDatabaseGrouping = parcel.DisableDatabaseGrouping;
			function.Weight = 0;

			// The lists are cleared so that a save replaces them; splitting on ';' drops empty
			// entries, so "a;;b;" gives "a" and "b".
			function.References.Clear();
			if (!String.IsNullOrWhiteSpace(parcel.codeParcel.ReferenceStr))
			{
				var references = parcel.codeParcel.ReferenceStr.Split(new Char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
				function.References.AddRange(references);
			}

			function.Namespaces.Clear();
			if (!String.IsNullOrWhiteSpace(parcel.codeParcel.NamespaceStr))
			{
				var namespaces = parcel.codeParcel.NamespaceStr.Split(new Char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
				function.Namespaces.AddRange(namespaces);
			}

			function.Language = parcel.codeParcel.Language.ToString();
			function.Category = parcel.Category;
			function.Description = parcel.Description;

			if (adding)
			{
				pageInfo.SetupData.Functions.Add(function);
			}

			pageInfo.SetupData.SaveAdminData();
		}

		//	--------------------------------------------------------
		[Ajax.AjaxMethod(Ajax.AjaxSessionStateRequirement.ReadWrite)]
		public static void DeleteCallback(String name)
		{
			var pageInfo = SessionVar.GetPageInfo(true);
			UdfFunctionCollection col = pageInfo.SetupData.Functions;

			// An unknown name removes nothing, but the setup data is still saved.
			UdfFunction func = col.GetItem(name);
			if (func != null)
			{
				col.Remove(func);
			}

			pageInfo.SetupData.SaveAdminData();
		}

		//	--------------------------------------------------------
		[Ajax.AjaxMethod(Ajax.AjaxSessionStateRequirement.ReadOnly)]
		public static void TestConnection(AdminCustomFunctionParcel parcel)
		{
			PageInfo pageInfo = SessionVar.GetPageInfo(true);
			// Splits on ';' or ','; both strings must be non-null, and the value GetCompiler
			// returns is not used.
			String[] refs = parcel.codeParcel.ReferenceStr.Split(new Char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
			String[] namespaces = parcel.codeParcel.NamespaceStr.Split(new Char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
			CompilerBase.GetCompiler(pageInfo, parcel.codeParcel.Language.ToString(), parcel.codeParcel.ProgramCode, false, refs, namespaces, true);
		}
	}

	//	****************************************************************
	public class AdminCustomFunctionParcel
	{
		public String Name;
		public String Description;
		public String Category;
		public List<UdfFunctionArgumentInfo> Arguments;
		public bool VariableArguments;
		public UdfFunctionAvailableType AvailableIn;
		public String FilterReturnType;
		public int Weight;
		public bool DisableDatabaseGrouping;
		public UdfFunctionType Type;
		public ServerEventType[] events;
		public CodeEditorParcel codeParcel;
		/// <summary>
		/// The name the function had when the editor opened; OkCallback looks the function up by
		/// this name, not by Name.
		/// </summary>
		public String OrigName;
	}
}
