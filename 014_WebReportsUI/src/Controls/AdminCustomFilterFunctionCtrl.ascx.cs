/*
 * Provides the admin editor for a user-defined filter function, which has a name, a description, a
 * return type, a weight and program code. LoadCallback loads the control and sets PageInfo and
 * Name before rendering. Page_Load then looks the function up by name, fills the return-type
 * dropdown and populates the fields from the function or from defaults. OkCallback creates or
 * updates the function from a client parcel and saves the admin data. DeleteCallback removes a
 * function by name, and TestConnection compiles the submitted code without storing anything.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using WebReports.Api.Common;
using WebReports.Api.Programmability;
using WebReports.Ajax;


namespace WebReports.UI.Controls
{

  public class AdminCustomFilterFunctionCtrl : UserControl
  {
    /// <summary>
    /// Each entry is used twice: as the dropdown item's value, and as the middle of its language
    /// key. For example, "Date" looks up "FormulaEditorDateFilterReturnType". The same strings are
    /// matched by the switch in LoadCallback.
    /// </summary>
    private string[] FilterReturnTypes = {"Date", "String", "Integer", "Decimal"};
    private PageInfo pageInfo;
    private string name;
    private UdfFunction function;

    protected HtmlGenericControl AdminCustomFunctionName;
    protected AdminWrappedInputCtrl NameString;
    protected HtmlGenericControl AdminCustomFunctionDescription;
    protected AdminWrappedInputCtrl DescriptionString;
    protected HtmlTableRow FilterReturnTypeRow;
    protected HtmlGenericControl AdminCustomFunctionFilterReturnType;
    protected HtmlSelect wrFilterReturnTypeDD;
    protected HtmlTableRow WeightRow;
    protected HtmlGenericControl AdminCustomFunctionWeight;
    protected NumericEditCtrl Weight;
    protected HtmlGenericControl CodeAreaWrapper;
    protected CodeEditorCtrl FunctionCodeEditor;
    protected ImageBtn ApplyBtn;
    protected ImageBtn OkBtn;

    protected void Page_Load(object sender, EventArgs e)
    {
      LanguageDictionary dict = new LanguageDictionary();

      // A null or empty name leaves function null, so LoadData fills in the blank new-function
      // defaults.
      if (!String.IsNullOrEmpty(name))
      {
        function = pageInfo.SetupData.Functions.GetItem(name);
      }

      foreach (string rt in FilterReturnTypes)
      {
        string type = dict.GetInfo("FormulaEditor" + rt + "FilterReturnType", false).Html;
        wrFilterReturnTypeDD.Items.Add(new ListItem(type, rt));
      }

      // LoadData runs after the dropdown is filled, so assigning wrFilterReturnTypeDD.Value can
      // match one of the items just added.
      LoadData();

      UIUtilities.RegisterJavascriptResource(this, new[] {"AdminCustomFilterFunctionCtrl"});
    }

    private void LoadData()
    {
      if (function != null)
      {
        NameString.Value = function.Name;
        DescriptionString.Value = function.DisplayHtml(pageInfo);
        wrFilterReturnTypeDD.Value = function.FilterReturnType;
        Weight.Value = function.Weight;
        FunctionCodeEditor.UserFunction = function;
      }
      else
      {
        NameString.Value = "";
        // Only the new-function branch sets these classes on the code area wrapper.
        CodeAreaWrapper.Attributes["Class"] = "wrAdminCustomFilterFunctionCodeAreaWrapper wrGeneralCtrlDiv";
        wrFilterReturnTypeDD.Value = "Date";
        Weight.Value = 0;
        FunctionCodeEditor.Language = CodeLanguage.VBNET;
        FunctionCodeEditor.ReferenceStr = "";
        FunctionCodeEditor.NamespaceStr = "";
        FunctionCodeEditor.ProgramCode = "";
      }
    }

    /// <summary>
    /// Builds an item whose text is the localized HTML for langId and whose value is engId, with
    /// the localized tooltip as its Title attribute.
    /// </summary>
    private ListItem GetListItem(string langId, string engId)
    {
      LanguageInfo li = pageInfo.LanguageDict.GetInfo(langId, false);
      var listItem = new ListItem(li.Html, engId);
      listItem.Attributes["Title"] = li.Tooltip;
      return listItem;
    }

    #region Public properties

    /// <summary>
    /// Setting this also passes the PageInfo to Weight and initializes FunctionCodeEditor. It has
    /// to be set before Page_Load, which reads pageInfo.SetupData and passes pageInfo to
    /// DisplayHtml.
    /// </summary>
    public PageInfo PageInfo
    {
      set
      {
        pageInfo = value;
        Weight.PageInfo = pageInfo;
        FunctionCodeEditor.Initialize(pageInfo);
      }
    }
    /// <summary>
    /// Write-only. The value is read only by Page_Load to find an existing function.
    /// </summary>
    public String Name
    {
      set
      {
        name = value;
      }
    }
    /// <summary>
    /// Returns whatever Page_Load looked up. It stays null when no name was given or no function
    /// matched it.
    /// </summary>
    public UdfFunction Function
    {
      get
      {
        return function;
      }
    }

    #endregion

    #region Ajax callbacks

    [AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
    public static ResponseContent LoadCallback(string name)
    {
      PageInfo pi = SessionVar.GetPageInfo();
      var loader = new ControlLoader(pi);

      loader.LoadControl("AdminCustomFilterFunctionCtrl");

      var ctrl = (AdminCustomFilterFunctionCtrl) loader.UserControl;
      ctrl.PageInfo = pi;
      ctrl.Name = name;

      // This default stays when the function is null or its FilterReturnType matches none of the
      // cases below.
      string imageName = "TreeFilterFunction.png";
      ResponseContent rc = loader.Render();

      // The title shows the function's own name when editing, and the localized title label when
      // name is null.
      rc.LanguageData.Html = name != null
                               ? UIUtilities.ConvertTextToHtml(name)
                               : UIUtilities.ConvertTextToHtml(loader.GetLanguageInfo("AdminCustomFilterFunctionTitleLbl").Html);

      UdfFunction function = ctrl.Function;

      if (function != null)
        switch (function.FilterReturnType)
        {
          case "Date":
            imageName = "TreeDate.png";
            break;

          case "Integer":
            imageName = "TreeNumeric.png";
            break;

          case "Decimal":
            imageName = "TreeNumeric.png";
            break;

          case "String":
            imageName = "TreeText.png";
            break;
        }

      rc.ImageName = imageName;

      return rc;
    }

    [AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
    public static void OkCallback(AdminCustomFilterFunctionParcel parcel)
    {
      PageInfo pi = SessionVar.GetPageInfo();
      bool isNewFunction = false;

      // The lookup uses OrigName, the name before editing. A rename from "Foo" to "Bar" finds
      // "Foo" and renames it in place. Only an unknown OrigName creates a new function.
      UdfFunction function = pi.SetupData.Functions.GetItem(parcel.OrigName);

      if (function == null)
      {
        isNewFunction = true;
        function = new UdfFunction();
      }

      function.Name = parcel.Name;
      function.ProgramCode = parcel.codeParcel.ProgramCode;
      function.AvailableIn = UdfFunctionAvailableType.FilterFunctions;
      function.FilterReturnType = parcel.FilterReturnType;
      function.Weight = parcel.Weight;
      // Lists are cleared and then rebuilt from a ';'-separated string with empty entries dropped.
      // "a.dll;;b.dll" gives two references. A blank or whitespace string leaves the list empty.
      function.References.Clear();
      if (!String.IsNullOrWhiteSpace(parcel.codeParcel.ReferenceStr))
      {
        var references = parcel.codeParcel.ReferenceStr.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
        function.References.AddRange(references);
      }
      function.Namespaces.Clear();
      if (!String.IsNullOrWhiteSpace(parcel.codeParcel.NamespaceStr))
      {
        var namespaces = parcel.codeParcel.NamespaceStr.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
        function.Namespaces.AddRange(namespaces);
      }
      function.Language = parcel.codeParcel.Language.ToString();
      function.Category = parcel.Category;
      function.Description = parcel.Description;

      // Only new functions are added. Existing ones were changed in place above.
      if (isNewFunction)
        pi.SetupData.Functions.Add(function);

      pi.SetupData.SaveAdminData();
    }

    [AjaxMethod(AjaxSessionStateRequirement.ReadWrite)]
    public static void DeleteCallback(string name)
    {
      PageInfo pi = SessionVar.GetPageInfo();
      UdfFunctionCollection functions = pi.SetupData.Functions;
      var function = functions.GetItem(name);

      // An unknown name is ignored, but the admin data is still saved.
      if (function != null)
        functions.Remove(function);

      pi.SetupData.SaveAdminData();
    }

    [AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
    public static void TestConnection(AdminCustomFilterFunctionParcel parcel)
    {
      PageInfo pi = SessionVar.GetPageInfo();
      // Here both ';' and ',' separate entries, so "a.dll,b.dll;c.dll" yields three references.
      // The compiler returned by GetCompiler is discarded.
      var references = parcel.codeParcel.ReferenceStr.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
      var namespaces = parcel.codeParcel.NamespaceStr.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries);

      CompilerBase.GetCompiler(pi, parcel.codeParcel.Language.ToString(), parcel.codeParcel.ProgramCode, false, references, namespaces);
    }

    #endregion
  }

  /// <summary>
  /// Client data for OkCallback and TestConnection. OkCallback copies Name, Description, Category,
  /// FilterReturnType, Weight and the codeParcel fields, and uses OrigName to find the function
  /// being edited.
  /// </summary>
  public class AdminCustomFilterFunctionParcel
  {
    public string Name;
    public string Description;
    public string Category;
    public int MinArgs;
    public int MaxArgs;
    public UdfFunctionAvailableType AvailableIn;
    public string FilterReturnType;
    public int Weight;
    public UdfFunctionType Type;
    public ServerEventType[] events;
    public Core.CodeEditorParcel codeParcel;
    public string OrigName;
  }
}
