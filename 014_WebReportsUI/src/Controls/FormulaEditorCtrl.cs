using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using WebReports.Api.Common;
using WebReports.Api.Data;
using WebReports.Api.Reports;
using WebReports.UI.Callbacks;
using WebReports.Ajax;
using Encoding = WebReports.Api.Common.Json.Encoding;

namespace WebReports.UI.Controls
{
	/// <summary>
	/// Displays a list of all functions available to use in a formula, partitioned into folders by category.  The functions
	/// can be clicked or dragged into a FormulaArea to use them.
	/// </summary>
	public class FormulaEditorCtrl : UserControl
	{
		# region Nested class: FormulaFunctionCollection
		private class FormulaFunctionCollection : List<FormulaFunction>
		{
			private FormulaFunctionCollection.FormulaFunctionComparer formulaFunctionComparer = new FormulaFunctionCollection.FormulaFunctionComparer();
			/// <summary>
			/// Sorts this collection.
			/// </summary>
			public void Sort() { base.Sort(formulaFunctionComparer); }
			# region Nested class: FormulaFunctionComparer
			/// <summary>
			/// Compares two FormulaFunctions based on their names.
			/// </summary>
			private class FormulaFunctionComparer : IComparer<FormulaEditorCtrl.FormulaFunction>
			{
				#region IComparer<FormulaFunction> Members
				/// <summary>
				/// Compares 2 FormulaFunctions.
				/// </summary>
				/// <param name="functionX">First FormulaFunction to compare.</param>
				/// <param name="functionY">Second FormulaFunction to compare.</param>
				/// <returns>A value less than zero if the sort order is less than 0,
				/// greater than zero if the sort order is greater than zero,
				/// and zero if the sort order is equal</returns>
				public int Compare(FormulaEditorCtrl.FormulaFunction functionX, FormulaEditorCtrl.FormulaFunction functionY)
				{
					// The comparison ignores case, so "sum" and "SUM" sort as equal.
					if (string.Compare(functionX.Name, functionY.Name, true) > 0)
						return 1;
					else if (string.Compare(functionX.Name, functionY.Name, true) < 0)
						return -1;
					else
						return 0;
				}
				#endregion
			}
			#endregion
		}
		# endregion

		#region Controls

		protected HtmlGenericControl MainDiv;
		protected HtmlGenericControl FormulaEditorInstructionsLbl;
		protected HtmlGenericControl FormulaEditorSplitterOuterContainer;
		protected SplitterCtrl FormulaEditorSplitter;
		protected DataFieldsCtrl DataFieldsCtrl;
		protected ImageBtn FieldAddBtn;
		protected HtmlTextArea ConditionalParameterInfo;
		protected ImageBtn FormulaEditorCellValueBtn;
		protected HtmlGenericControl FunctionsTreeDiv;
		protected TreeCtrl FunctionsTree;
		protected ImageBtn FnAddBtn;
		protected HtmlTextArea FunctionInfoArea;
		protected HtmlGenericControl FormulaEditorEditArea;
		protected HtmlTextArea FormulaArea;
		protected HtmlGenericControl FormulaCompletionDetailSummaryTitle;
		protected HtmlGenericControl FormulaCompletionDetailExampleTitle;
		protected HtmlInputHidden FunctionExclusionInfo;

		/// <summary>
		/// If true, only the formula text editor is shown.
		/// </summary>
		public bool TextEditorOnly;

		#endregion

		#region Private member variables

		FormulaFunctionCollection formulaFunctions = new FormulaFunctionCollection();
		private HashSet<string> removeCategories = new HashSet<string>();

		private PageInfo pageInfo;
		private List<UdfFunction> udfFunctions = null;

		private LanguageDictionary languageDict;

		private Boolean isConditionalWidgetFormat = false;
		private ConditionalChartInfo conditionalChartInfo = null;

		private ConditionalMapInfo conditionalMapInfo = null;
		# endregion

		#region Events

		protected void Page_Load(object sender, EventArgs e)
		{
			UIUtilities.RegisterJavascriptResource(this, new string[] { "FormulaEditorCtrl", "ModernScrollbarCtrl", "FormulaCompletionCtrl", "FormulaArgPlaceholderCtrl", "FormulaDragAndDropCtrl", "codemirror", "matchbrackets", "lint", "CodeMirrorLanvalinMode", "codemirror.runmode" });

			// An explicitly set UiWindow is kept. Only the default None is replaced, according to
			// the conditional flag.
			if (DataFieldsCtrl.UiWindow == wrUiWindow.None) {
				DataFieldsCtrl.UiWindow = isConditionalWidgetFormat ? wrUiWindow.ConditionalWidgetUI : wrUiWindow.FormulaEditor;
			}

			if (isConditionalWidgetFormat) {
				if (ConditionalChartInfo != null) {
					DataFieldsCtrl.ConditionalChartInfo = conditionalChartInfo;
				} else if (ConditionalMapInfo != null) {
					DataFieldsCtrl.ConditionalMapInfo = conditionalMapInfo;
				} else {
					// Conditional format mode requires chart or map info to be set before load.
					// Chart info wins if both are set.
					throw new Exception("No conditional data provided");
				}
			}

			languageDict = new LanguageDictionary();

			// pageInfo must be set through PageInfo before load, and LoadData needs languageDict,
			// which is created just above.
			LoadData();

			if (InstructionsText != null) {
				FormulaEditorInstructionsLbl.InnerHtml = InstructionsText;
			} else {
				FormulaEditorInstructionsLbl.Style.Add("display", "none");
				FormulaEditorSplitterOuterContainer.Attributes["class"] += " wrFormulaEditorSplitterNoInstructions";
			}

			if (TextEditorOnly) {
				FormulaEditorSplitterOuterContainer.Visible = false;
				FormulaEditorInstructionsLbl.Visible = false;
			} else {
				FormulaEditorEditArea.Attributes["class"] += " wrFormulaEditorAreaWithFullUI";
			}

			var functionExclusionInfo = new FormulaFunctionExclusionInfo();
			foreach (var excludeCategory in RemoveCategories) {
				// "Category/Function" entries send only the function part to the client, so the
				// category prefix is lost for that entry.
				if (excludeCategory.IndexOf("/") != -1) {
					functionExclusionInfo.FunctionsToExclude.Add(excludeCategory.Substring(excludeCategory.IndexOf("/") + 1));
				} else {
					functionExclusionInfo.CategoriesToExclude.Add(excludeCategory);
				}
			}

			// The JSON is placed in a hidden input's value, which the control encodes when
			// rendered.
			FunctionExclusionInfo.Value = Json.Serialize(functionExclusionInfo);

			FunctionsTree.SearchMode = TreeCtrl.SearchModes.FilterTree;
			FunctionsTree.SearchBoxFilterModePlaceholderId = "FormulaEditorFunctionSearchPlaceholder";
		}

		#endregion

		#region Utility functions/public properties

		/// <summary>
		/// Sets the page info.
		/// </summary>
		/// <value>The page info.</value>
		public PageInfo PageInfo
		{
			set
			{
				pageInfo = value;
				DataFieldsCtrl.PageInfo = value;
				FunctionsTree.PageInfo = value;
			}
		}

		/// <summary>
		/// Sets the conditional chart info.
		/// </summary>
		/// <value>The conditional chart info.</value>
		public ConditionalChartInfo ConditionalChartInfo
		{
			get
			{
				return conditionalChartInfo;
			}
			set
			{
				conditionalChartInfo = value;
			}
		}
		/// <summary>
		/// Conditional Map Info
		/// </summary>
		public ConditionalMapInfo ConditionalMapInfo
		{
			get
			{
				return conditionalMapInfo;
			}
			set
			{
				conditionalMapInfo = value;
			}
		}
		/// <summary>
		/// Sets the ui window.
		/// </summary>
		/// <value>The ui window.</value>
		public wrUiWindow UiWindow {
			set
			{
				DataFieldsCtrl.UiWindow = value;
			}
		}
		/// <summary>
		/// Gets or sets if the formula editor is conditional format.
		/// </summary>
		/// <value>Bool. True if is conditional format, else false.</value>
		public Boolean IsConditionalFormat
		{
			get
			{
				return isConditionalWidgetFormat;
			}
			set
			{
				isConditionalWidgetFormat = value;
			}
		}

		/// <summary>
		/// A list of entities to display in the fields list.  If this is not set, fields are taken
		/// from the current report.
		/// </summary>
		/// <value>The entities.</value>
		public List<Entity> Entities
		{
			set
			{
				DataFieldsCtrl.Entities = value;
			}
		}

        /// <summary>
        /// Specifies whether the 'SUM', 'COUNT', 'N', 'MIN', and 'MAX' functions should be included or not in the
        /// function list.
        /// </summary>
        /// <param name="includeAggregates">if set to <c>true</c> include aggregates in the functions list.</param>
        /// <param name="includeCellValue">if set to <c>true</c> include the CELLVALUE function in the list.</param>
        [Obsolete("Use FormulaEditorCtrl.RemoveCategories to specify functions and categories to remove from the function list", true)]
        public void SetInclusionParams(bool includeAggregates, bool includeCellValue)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// List of functions/categories to remove from the available functions list.
        /// </summary>
        public HashSet<string> RemoveCategories { get { return removeCategories; } }

		/// <summary>
		/// Instructions text to show above the main function editor UI.
		/// </summary>
		public String InstructionsText { get; set; }

		#endregion

		# region Private methods

		/// <summary>
		/// Loads data about the available built-in and custom functions and produces a tree menu using it
		/// </summary>
		private void LoadData()
		{
			this.udfFunctions = new List<UdfFunction>();

			foreach (UdfFunction udfFunction in this.pageInfo.SetupData.Functions) {
				// Aggregate UDFs are offered only when the whole "Aggregate" category has not been
				// removed. UDFs available in other places are never listed.
				if (udfFunction.AvailableIn == UdfFunctionAvailableType.Formulas || (udfFunction.AvailableIn == UdfFunctionAvailableType.Aggregate && !RemoveCategories.Contains("Aggregate"))) {
					this.udfFunctions.Add(udfFunction);
				}
			}

			// The UDFs are sorted by category so that the head element decides the next folder to
			// build in the loop below.
			this.udfFunctions.Sort(new UdfFunctionCollection.UdfFunctionCategoryComparer());

			List<FormulaFunctionInfo> builtInFunctions = FormulaEditorCtrl.GetBuiltInFunctionInfos(this.pageInfo);

			// Built-in functions arrive grouped by category, so a category's folder is emitted
			// when the next entry has a different category or the list ends. For example, with
			// categories A, A, B, the folder for A is added after index 1 and the folder for B
			// after index 2.
			for (int i = 0; i < builtInFunctions.Count; i++) {
				FormulaFunctionInfo formulaFunctionInfo = builtInFunctions[i];
				AddBuiltinFunction(formulaFunctionInfo.Name, formulaFunctionInfo.Arguments.Count, formulaFunctionInfo.Name);
				if (i == builtInFunctions.Count - 1 || builtInFunctions[i + 1].Category != formulaFunctionInfo.Category)
					AddNodes(formulaFunctionInfo.Category);
			}

			AddBuiltinFunction("&", -1, "StrConcat");
			AddBuiltinFunction("+", -1, "AdditionOp");
			AddBuiltinFunction("-", -1, "SubtractionOp");
			AddBuiltinFunction("*", -1, "MultiplicationOp");
			AddBuiltinFunction("/", -1, "DivisionOp");
			AddNodes("Operators");

			// AddNodes removes every UDF that matches the category it is given. When the category
			// is excluded it returns false, and the head UDF is dropped here so the loop cannot
			// spin on the same entry. Every pass shrinks the list, so the loop always ends.
			while (this.udfFunctions.Count > 0) {
				// A UDF with a null or empty category is filed under "Other", the same rule
				// AddNodes uses when it matches UDFs.
				string udfCategory = String.IsNullOrEmpty(this.udfFunctions[0].Category) ? "Other" : this.udfFunctions[0].Category;
				if (!AddNodes(udfCategory, true, true))
					this.udfFunctions.RemoveAt(0);
			}

			// Hide the CELLVALUE button on overview cells.
			if (RemoveCategories.Contains("Other") || RemoveCategories.Contains("Other/CellValue")) {
				FormulaEditorCellValueBtn.Visible = false;
			}
			
		}

		//To add a fn, call AddFunction then AddNodes
		/// <summary>
		/// Just stores the info for a Formula function or Aggregate, which will be rendered later when AddNodes 
		/// is called subsequently for that category. This allows us to display these functions in alphabetical order
		/// in each category.
		/// </summary>
		/// <param name="name">Name of the fn or aggregate.</param>
		/// <param name="description">Language Id for the formula editor fn info.</param>
		/// <param name="numParams">Num params specified by the function.</param>
		private void AddFunction(string name, string description, int numParams)
		{
			this.formulaFunctions.Add(new FormulaFunction(name, description, numParams));
		}

		/// <summary>
		/// Information passed to AddFunction for a built in function, uses the language id convention.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="numParams">Num params specified by the function</param>
		/// <param name="languageId">The language id we use to find the language info for this function.</param>
		private void AddBuiltinFunction(string name, int numParams, string languageId = null)
		{
			AddFunction(name, string.Format("FormulaEditor{0}", languageId != null ? languageId : name), numParams);
		}

		/// <summary>
		/// Adds the nodes for a Category; call AddFunction for each of the nodes first.
		/// </summary>
		/// <param name="categoryName">Name of the category (e.g. "Operators", "Math" etc.).</param>
		/// <param name="sort">If true, means we should sort each function in this list; 
		/// required as we must display functions from built ins and udfs together.</param>
		/// <param name="customCategoryName">
		/// If false, navigates to a LanguageDictionary id by appending Node to the category name, which is how the
		/// majority of tree categories are set up. Set to true for UDFs, since UDF categories are user-defined (but can
		/// optionally resolve localization entries).</param>
		/// <returns>False when the list is empty (all functions for the category are removed)</returns>
		private bool AddNodes(string categoryName, bool sort = true, bool customCategoryName = false)
		{
			// Use RemoveCategories to determine if any functions should be removed from the list.
			foreach (var removeCategory in RemoveCategories) {
				// An entry of the form "Category/Function" removes one function from that
				// category. A bare name removes the whole category.
				if (removeCategory.Contains("/")) {
					var categoryParts = removeCategory.Split(new[] { '/' });
					// If an entry has more than one '/', only the first two parts are used.
					if (categoryParts[0] == categoryName) {
						// Find function in list to remove and remove it if it exists.
						foreach (var formulaFunction in formulaFunctions) {
							if (formulaFunction.Name == categoryParts[1]) {
								// The loop breaks right after Remove, because changing a List
								// while enumerating it would throw. Only the first function with a
								// matching name is removed.
								formulaFunctions.Remove(formulaFunction);
								break;
							}
						}
					}
				} else
					if (removeCategory == categoryName) {
						// Remove entire category and return.
						formulaFunctions.Clear();
						// Functions already queued for this category are dropped along with it.
						// UDFs in an excluded category are left in udfFunctions, and the caller
						// discards them.
						return false;
					}
			}

			this.pageInfo.LoadLanguageDict();

			var udfsToProcess = new List <UdfFunction>();
			// Only UDFs matching this category are queued, using a case-insensitive comparison, so
			// UDF functions sit in the same folder as built-ins of that category.
			foreach (var udfFunction in this.udfFunctions) {
				string description = pageInfo.LanguageDict.GetInfo(udfFunction.Description + "_wrFunctionId", udfFunction.Description).Html;
				if (String.Compare(String.IsNullOrEmpty(udfFunction.Category) ? "Other" : udfFunction.Category, categoryName, true) == 0) {
					this.AddFunction(udfFunction.Name, description, udfFunction.MinArguments);
					udfsToProcess.Add(udfFunction);
				}
			}

			// Matched UDFs are removed in a second pass, because removing them inside the foreach
			// above would invalidate the enumerator.
			foreach (var udfFunction in udfsToProcess) {
				this.udfFunctions.Remove(udfFunction);
			}

			// A folder node is created only when at least one function survives, so no empty
			// folders appear. The method still returns true in that case.
			if (formulaFunctions.Count > 0) {
				TreeNodeCollection nodeCollection = LoadTreeItem(FunctionsTree.Nodes, categoryName, "", false, -1, customCategoryName);
				if (sort) {
					formulaFunctions.Sort();
				}

				foreach (FormulaFunction formulaFunction in formulaFunctions) {
					string description = pageInfo.LanguageDict.GetInfo(formulaFunction.Description + "_wrFunctionId", formulaFunction.Description).Html;
					nodeCollection = LoadTreeItem(nodeCollection, formulaFunction.Name, description, true, formulaFunction.NumParams);
				}

				// The pending list is cleared so the next category starts empty.
				formulaFunctions.Clear();
			}

			return true;
		}

		private TreeNodeCollection LoadTreeItem(TreeNodeCollection nodes, string nodeNameOrId, string description, bool leafFlag, int paramParam, bool customCategoryName = false)
		{
			// Category folders get -2 as a marker, and operators are passed -1. Only leaves write
			// data-params.
			int numParams = leafFlag ? paramParam : -2;
			if (leafFlag) {
				TreeNode treeNode = nodes.Add(nodeNameOrId, TreeNode.NodeType.Any);
				string description_Html = languageDict.GetInfo(description, true).Html;

				treeNode.CssClass = "wrTrNd";
				treeNode.Attributes.Add("drag-text", nodeNameOrId);
				treeNode.Attributes.Add("data-infotext", description_Html);
				treeNode.Attributes.Add("draggable", "true");
				treeNode.Attributes.Add("data-params", numParams.ToString());
				treeNode.Attributes.Add("data-leaf", "1");

				// A leaf returns the same collection, so callers can keep adding siblings with the
				// return value.
				return nodes;
			}

			string nodeName;
			if (customCategoryName) {
				// UDF categories are defined in the udf and thus might not be a valid Language Dictionary reference,
				// so search for that first.
				nodeName = languageDict.ContainsKey(nodeNameOrId) ? languageDict.GetInfo(nodeNameOrId, false).Html : nodeNameOrId;
			} else {
				nodeName = languageDict.GetInfo("FormulaEditor" + nodeNameOrId + "Node", false).Html;
			}
			TreeNode node = nodes.Add(nodeName, TreeNode.NodeType.Any);
			node.CssClass = "wrTrNd wrTrFolder";
			node.Attributes.Add("data-master", "1");
			return node.Nodes;
		}

		#endregion

		#region Public methods and WebMethods for AJAX Callbacks

		[AjaxMethod(AjaxSessionStateRequirement.ReadOnly, false, false)]
		public static FormulaFunctionAndParameterInfos GetAvailableFunctionsAndParameters()
		{
			PageInfo pageInfo = SessionVar.GetPageInfo(true);
			pageInfo.LoadLanguageDict();

			FormulaFunctionAndParameterInfos result = new FormulaFunctionAndParameterInfos();
			result.FormulaInfos = new List<FormulaFunctionInfo>(GetBuiltInFunctionInfos(pageInfo));
			// Convert UdfFunction list to a FormulaFunctionInfo list.
			foreach (UdfFunction udfFunction in pageInfo.SetupData.Functions) {
				// Unlike LoadData, aggregate UDFs are returned here even when "Aggregate" is in
				// RemoveCategories, since this static callback has no instance settings.
				if (udfFunction.AvailableIn == UdfFunctionAvailableType.Formulas || udfFunction.AvailableIn == UdfFunctionAvailableType.Aggregate) {
					result.FormulaInfos.Add(new FormulaFunctionInfo {
						Name = udfFunction.Name,
						Category = udfFunction.Category,
						Arguments = udfFunction.ArgumentsList.Select(a => new FormulaFunctionArgumentInfo {
							Name = a.Name,
							Description = pageInfo.LanguageDict.GetInfo(a.Description, true).Html,
							Required = a.Required
						}).ToList(),
						Example = udfFunction.Example,
						ExampleExplanation = udfFunction.ExampleExplanation,
						Summary = pageInfo.LanguageDict.GetInfo(udfFunction.Description, true).Html,
						VariableArguments = udfFunction.VariableArguments,
						IsCustomAggregate = udfFunction.AvailableIn == UdfFunctionAvailableType.Aggregate
					});
				}
			}

			result.ParameterInfos = new List<FormulaParameterInfo>();
			foreach (Parameter parameter in pageInfo.SetupData.Parameters) {
				// Hidden parameters are never offered to the client.
				if (!parameter.IsHidden) {
					result.ParameterInfos.Add(new FormulaParameterInfo {
						Name = parameter.Id,
						Value = parameter.Value,
						Prompting = parameter.Prompt,
						DisplayValue = parameter.DisplayValue
					});
				}
			}

			return result;
		}

		/// <summary>
		/// Gets all the FormulaFunctionInfos for all built-in functions.
		/// </summary>
		/// <param name="pageInfo">The page info.</param>
		/// <returns>All FormulaFunctionInfos for built-in functions.</returns>
		private static List<FormulaFunctionInfo> GetBuiltInFunctionInfos(PageInfo pageInfo)
		{
			// The shared list from pageInfo is changed in place and returned, so callers see and
			// keep the localized text.
			List<FormulaFunctionInfo> formulaFunctionInfos = pageInfo.FormulaFunctionInfos;

			foreach (FormulaFunctionInfo formulaFunctionInfo in formulaFunctionInfos) {
				formulaFunctionInfo.Summary = pageInfo.LanguageDict.GetInfo("FormulaEditor" + formulaFunctionInfo.Name, false).Html;
				for (int i = 0; i < formulaFunctionInfo.Arguments.Count; i++) {
					FormulaFunctionArgumentInfo arg = formulaFunctionInfo.Arguments[i];
					// Argument keys are indexed from zero, for example FormulaEditorX_Arg0_Name.
					arg.Name = pageInfo.LanguageDict.GetInfo("FormulaEditor" + formulaFunctionInfo.Name + "_Arg" + i + "_Name", false).Html;
					arg.Description = pageInfo.LanguageDict.GetInfo("FormulaEditor" + formulaFunctionInfo.Name + "_Arg" + i + "_Description", false).Html;
				}

				string example = pageInfo.LanguageDict.GetInfo("FormulaEditor" + formulaFunctionInfo.Name + "_Example", false).Html;
				// The dictionary returns this literal text for a missing key. In that case any
				// existing Example is left unchanged.
				if (example != "Language Data not found") {
					formulaFunctionInfo.Example = example;
				}

				string exampleExplanation = pageInfo.LanguageDict.GetInfo("FormulaEditor" + formulaFunctionInfo.Name + "_Example_Explanation", false).Html;
				if (exampleExplanation != "Language Data not found") {
					formulaFunctionInfo.ExampleExplanation = exampleExplanation;
				}
			}

			return formulaFunctionInfos;
		}

		#endregion

		# region Nested class: FormulaFunction
		/// <summary>
		/// This class holds information about a formula function.
		/// </summary>
		private class FormulaFunction
		{
			#region Constructor

			/// <summary>
			/// Initializes a new instance of the <see cref="FormulaFunction"/> class.
			/// </summary>
			/// <param name="name">The name of the formula function.</param>
			/// <param name="description">A description of the fn.</param>
			/// <param name="numParams">The number of parameters to the fn.</param>
			public FormulaFunction(string name, string description, int numParams)
			{
				Name = name;
				Description = description;
				NumParams = numParams;
			}

			#endregion

			#region Data members
			/// <summary>
			/// Name of the fn.
			/// </summary>
			public string Name;
			/// <summary>
			/// Function description.
			/// </summary>
			public string Description;
			/// <summary>
			/// Number of parameters.
			/// </summary>
			public int NumParams;
			#endregion
		}
		# endregion
	}
}
