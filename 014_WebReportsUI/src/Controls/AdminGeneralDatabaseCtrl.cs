/*
 * Shows and edits an admin panel of database settings read from the page's setup data. The
 * settings are a timeout, two row limits, four true/false flags, and a provider name with four
 * schema strings for each of seven database kinds. Page_Load first fills the true/false and
 * autofill dropdowns with localized items, then LoadData copies the stored values into the inputs
 * and selects the matching dropdown items. PageInfo must be assigned before loading, because both
 * steps read it. Two static Ajax entry points are provided: LoadCallback renders the whole control
 * from the session's page info, and Autofill returns preset provider and schema strings for a
 * chosen database kind and preset.
 */
using WebReports.Api.Common;
using WebReports.Ajax;
using System;
using System.Data.Common;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Resources;
using System.Web;
using System.Web.UI.HtmlControls;

namespace WebReports.UI.Controls
{
  /// <summary>
  /// A user control whose protected fields are bound to its markup; the instance methods fill the
  /// inputs from setup data, while the static methods serve Ajax calls without an instance.
  /// </summary>
  public class AdminGeneralDatabaseCtrl : UserControl
  {
    /// <summary>
    /// Holds the page context shared by LoadData, GetListItem and the three numeric editors; it is
    /// set only through the PageInfo property.
    /// </summary>
    private PageInfo pageInfo;

    /// <summary>
    /// The dropdowns must be populated before LoadData runs, because SetDropdownValue can only
    /// select an item that already exists; run in the other order, every flag would keep its
    /// default selection.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
      // update dropdowns & listitems
      HtmlSelect[ ] trueFalseSelects = new HtmlSelect[ ]
      {
       this.DetectJoinedObjects,
       this.EnableSpecialCartesianProcessing,
       this.AggregateAndGroupInDatabase,
       this.EvaluateFormulasInDatabase
      };
      // These four selects all hold stored booleans, so they get the same two items whose values
      // match the lowercased strings LoadData looks up.
      SetupTrueFalseDD( trueFalseSelects );
      // The item values added here ("microsoft", "devart", "npgsql" and the rest) are the exact
      // strings the Autofill helpers compare against.
      SetupAutofillDD( );

      // Runs after both dropdown setups so stored flag values can be matched to existing items.
      LoadData( );
      // Registers the client script resource named after this control; the third argument is
      // passed as false.
      UIUtilities.RegisterJavascriptResource( this, new string[ ] { "AdminGeneralDatabaseCtrl" }, false );
    }

    /// <summary>
    /// Copies every setting from the General section of pageInfo.SetupData into its input; pageInfo
    /// must already be set or the first line fails on null.
    /// </summary>
    public void LoadData()
    {
      // All reads below come from this one General object, so the panel shows one consistent
      // snapshot of the settings.
      General general = pageInfo.SetupData.General;
      this.DbTimeout.Value = general.DbTimeout;
      this.DbRowLimit.Value = general.DbRowLimit;
      this.DbRowLimitStepSize.Value = general.DbRowLimitStepSize;

      // A bool prints as "True" or "False", so it is lowercased to match the item values; for
      // example, true becomes "true", which selects the item added by SetupTrueFalseDD.
      SetDropdownValue( DetectJoinedObjects, general.IsDetectJoinedObjects.ToString( ).ToLower( ) );
      SetDropdownValue( EnableSpecialCartesianProcessing, general.IsEnableSpecialCartesianProcessing.ToString( ).ToLower( ) );
      SetDropdownValue( AggregateAndGroupInDatabase, general.IsAggregateAndGroupInDatabase.ToString( ).ToLower( ) );
      SetDropdownValue( EvaluateFormulasInDatabase, general.EvaluateFormulasInDatabase.ToString( ).ToLower( ) );

      // Each database kind fills the same five inputs (provider plus table, view, function and
      // procedure schema) from its own sub-object of General, in the same order.
      this.MsSqlProvider.Value = general.MsSql.Provider;
      this.MsSqlProviderTableSchema.Value = general.MsSql.TableSchema;
      this.MsSqlProviderViewSchema.Value = general.MsSql.ViewSchema;
      this.MsSqlProviderFunctionSchema.Value = general.MsSql.FunctionSchema;
      this.MsSqlProviderProcedureSchema.Value = general.MsSql.ProcedureSchema;

      // Same five-field pattern as above, taken from the MySql sub-object.
      this.MySqlProvider.Value = general.MySql.Provider;
      this.MySqlProviderTableSchema.Value = general.MySql.TableSchema;
      this.MySqlProviderViewSchema.Value = general.MySql.ViewSchema;
      this.MySqlProviderFunctionSchema.Value = general.MySql.FunctionSchema;
      this.MySqlProviderProcedureSchema.Value = general.MySql.ProcedureSchema;

      // Same five-field pattern, taken from the ODBC sub-object.
      this.ODBCProvider.Value = general.ODBC.Provider;
      this.ODBCProviderTableSchema.Value = general.ODBC.TableSchema;
      this.ODBCProviderViewSchema.Value = general.ODBC.ViewSchema;
      this.ODBCProviderFunctionSchema.Value = general.ODBC.FunctionSchema;
      this.ODBCProviderProcedureSchema.Value = general.ODBC.ProcedureSchema;

      // Same five-field pattern, taken from the Oracle sub-object.
      this.OracleProvider.Value = general.Oracle.Provider;
      this.OracleProviderTableSchema.Value = general.Oracle.TableSchema;
      this.OracleProviderViewSchema.Value = general.Oracle.ViewSchema;
      this.OracleProviderFunctionSchema.Value = general.Oracle.FunctionSchema;
      this.OracleProviderProcedureSchema.Value = general.Oracle.ProcedureSchema;

      // Same five-field pattern, taken from the Postgres sub-object.
      this.PostgresProvider.Value = general.Postgres.Provider;
      this.PostgresProviderTableSchema.Value = general.Postgres.TableSchema;
      this.PostgresProviderViewSchema.Value = general.Postgres.ViewSchema;
      this.PostgresProviderFunctionSchema.Value = general.Postgres.FunctionSchema;
      this.PostgresProviderProcedureSchema.Value = general.Postgres.ProcedureSchema;

      // Same five-field pattern, taken from the DB2 sub-object.
      this.DB2Provider.Value = general.DB2.Provider;
      this.DB2ProviderTableSchema.Value = general.DB2.TableSchema;
      this.DB2ProviderViewSchema.Value = general.DB2.ViewSchema;
      this.DB2ProviderFunctionSchema.Value = general.DB2.FunctionSchema;
      this.DB2ProviderProcedureSchema.Value = general.DB2.ProcedureSchema;

      // Same five-field pattern, taken from the Informix sub-object; this is the last group the
      // panel shows.
      this.InformixProvider.Value = general.Informix.Provider;
      this.InformixProviderTableSchema.Value = general.Informix.TableSchema;
      this.InformixProviderViewSchema.Value = general.Informix.ViewSchema;
      this.InformixProviderFunctionSchema.Value = general.Informix.FunctionSchema;
      this.InformixProviderProcedureSchema.Value = general.Informix.ProcedureSchema;
    }

    /// <summary>
    /// Marks the item whose value equals the given string as selected; when no item matches, the
    /// select is left exactly as it was and no error is raised.
    /// </summary>
    private void SetDropdownValue( HtmlSelect dd, string value )
    {
      ListItem li = dd.Items.FindByValue( value );
      if ( li != null )
        li.Selected = true;
    }

    /// <summary>
    /// Returns the value of the currently selected item; the select must hold at least one item,
    /// since a negative SelectedIndex would make the indexer throw.
    /// </summary>
    private string GetDropdownValue( HtmlSelect dd )
    {
      return dd.Items[ dd.SelectedIndex ].Value;
    }

    /// <summary>
    /// Shorthand for building an item that is not marked selected.
    /// </summary>
    private ListItem GetListItem( string langId, string engId )
    {
      return GetListItem( langId, engId, false );
    }

    /// <summary>
    /// Builds one option: the visible text is the localized Html for langId, the submitted value is
    /// the fixed engId, and the localized tooltip goes into a Title attribute. Keeping engId
    /// independent of language means the stored and compared values never change with the display
    /// language.
    /// </summary>
    private ListItem GetListItem( string langId, string engId, bool setSelected )
    {
      LanguageInfo li = pageInfo.LanguageDict.GetInfo( langId, false );
      return new ListItem( li.Html, engId )
      {
        Attributes =
          {
            [ "Title" ] = li.Tooltip
          },
        Selected = setSelected
      };
    }

    /// <summary>
    /// Clears each select before adding items, so calling this again rebuilds exactly two options
    /// per select instead of appending more.
    /// </summary>
    private void SetupTrueFalseDD( HtmlSelect[ ] selects )
    {
      foreach ( HtmlSelect dd in selects )
      {
        dd.Items.Clear( );
        dd.Items.Add( GetListItem( "True", "true" ) );
        dd.Items.Add( GetListItem( "False", "false" ) );
      }
    }

    /// <summary>
    /// Gives each database's autofill select its preset choices, one or two per kind. Each item
    /// value is the second argument later passed to Autofill; for example, Postgres offers "devart"
    /// and "npgsql". DB2 and Informix both use "ibm", but they reach different helpers because
    /// Autofill first switches on the database key.
    /// </summary>
    private void SetupAutofillDD()
    {
      MsSqlAutoFillDD.Items.Add( GetListItem( "AdminGeneralDatabaseMsSqlAutofillMicrosoft", "microsoft" ) );
      ODBCAutoFillDD.Items.Add( GetListItem( "AdminGeneralDatabaseODBCAutofillODBC", "odbc" ) );
      MySqlAutoFillDD.Items.Add( GetListItem( "AdminGeneralDatabaseMySqlAutofillDevart", "devart" ) );
      MySqlAutoFillDD.Items.Add( GetListItem( "AdminGeneralDatabaseMySqlAutofillMySql", "mysql" ) );
      OracleAutoFillDD.Items.Add( GetListItem( "AdminGeneralDatabaseOracleAutofillOracle", "oracle" ) );
      PostgresAutoFillDD.Items.Add( GetListItem( "AdminGeneralDatabasePostgresAutofillDevart", "devart" ) );
      PostgresAutoFillDD.Items.Add( GetListItem( "AdminGeneralDatabasePostgresAutofillNpgsql", "npgsql" ) );
      DB2AutoFillDD.Items.Add( GetListItem( "AdminGeneralDatabaseDB2AutofillIBM", "ibm" ) );
      InformixAutoFillDD.Items.Add( GetListItem( "AdminGeneralDatabaseInformixAutofillIBM", "ibm" ) );
      InformixAutoFillDD.Items.Add( GetListItem( "AdminGeneralDatabaseInformixAutofillODBC", "odbc" ) );
    }

    /// <summary>
    /// Setting this property also passes the same page info to the three numeric editors, so they
    /// must exist (be bound from markup) before it is assigned.
    /// </summary>
    public PageInfo PageInfo
    {
      get { return this.pageInfo; }
      set
      {
        this.pageInfo = value;
        this.DbTimeout.PageInfo = value;
        this.DbRowLimit.PageInfo = value;
        this.DbRowLimitStepSize.PageInfo = value;
      }
    }

    /// <summary>
    /// Ajax entry point that needs only read-only session access; it builds a fresh instance of
    /// this control and returns its rendered output.
    /// </summary>
    [AjaxMethod( AjaxSessionStateRequirement.ReadOnly, false, true )]
    public static ResponseContent LoadCallback()
    {
      // The page info comes from the session, not from an instance, because this method is static.
      PageInfo pageInfo = SessionVar.GetPageInfo( true );

      // The loader creates the control by name; it is then cast back to this class so that
      // PageInfo can be set on it.
      ControlLoader loader = new ControlLoader( pageInfo );
      loader.LoadControl( "AdminGeneralDatabaseCtrl" );
      ( ( AdminGeneralDatabaseCtrl ) loader.UserControl ).PageInfo = pageInfo;
      // PageInfo is assigned before rendering so that the instance has the context that LoadData
      // and GetListItem read; the two strings passed here name the settings heading and an image
      // file.
      return loader.Render( "AdminGeneralDatabaseSettings", "TreeDataSource.png" );
    }

    /// <summary>
    /// A plain data carrier for one preset; its five fields mirror the five inputs each database
    /// kind has on the panel.
    /// </summary>
    public class AutofillResponse
    {
      public string Provider;
      public string TableSchema;
      public string ViewSchema;
      public string FunctionSchema;
      public string ProcedureSchema;
    }

    /// <summary>
    /// Two-level lookup: key picks the database kind and value picks the preset within it. For
    /// example, Autofill("mysql", "mysql") returns the MySql.Data.MySqlClient preset. Both strings
    /// are compared exactly and case-sensitively, so "MsSql" or an unlisted preset ends in an
    /// exception.
    /// </summary>
    [AjaxMethod( AjaxSessionStateRequirement.ReadOnly, false, true )]
    public static AutofillResponse Autofill( string key, string value )
    {
      switch ( key )
      {
        case "mssql":
          return MsSqlAutofill( value );
        case "mysql":
          return MySqlAutofill( value );
        case "odbc":
          return ODBCAutofill( value );
        case "oracle":
          return OracleAutofill( value );
        case "postgres":
          return PostgresAutofill( value );
        case "db2":
          return DB2Autofill( value );
        case "informix":
          return InformixAutofill( value );
        default:
          // Any key outside the seven lowercase names throws a general Exception back to the Ajax
          // caller.
          throw new Exception( "Unknown key for autofill" );
      }
    }

    /// <summary>
    /// Each schema string names a Collection, a Restrictions list by position, and which result
    /// columns hold the object name and its schema. Here tables and views share the "Tables"
    /// collection and are told apart only by the fourth restriction, "BASE TABLE" or "VIEW";
    /// functions and procedures are split the same way within "Procedures".
    /// </summary>
    private static AutofillResponse MsSqlAutofill( string value )
    {
      if ( value == "microsoft" )
      {
        return new AutofillResponse( )
        {
          Provider = "System.Data.SqlClient",
          TableSchema = "Collection:\"Tables\",Restrictions:[null, null, null, \"BASE TABLE\"],NameColumn:\"TABLE_NAME\",SchemaColumn:\"TABLE_SCHEMA\"",
          ViewSchema = "Collection:\"Tables\",Restrictions:[null, null, null, \"VIEW\"],NameColumn:\"TABLE_NAME\",SchemaColumn:\"TABLE_SCHEMA\"",
          FunctionSchema = "Collection:\"Procedures\",Restrictions:[null, null, null, \"FUNCTION\"],NameColumn:\"SPECIFIC_NAME\",SchemaColumn:\"SPECIFIC_SCHEMA\"",
          ProcedureSchema = "Collection:\"Procedures\",Restrictions:[null, null, null, \"PROCEDURE\"],NameColumn:\"SPECIFIC_NAME\",SchemaColumn:\"SPECIFIC_SCHEMA\""
        };
      }
      // Only "microsoft" is accepted for this kind; any other value throws.
      throw new Exception( "Unknown fillin for MsSql" );
    }

    private static AutofillResponse ODBCAutofill( string value )
    {
      if ( value == "odbc" )
      {
        return new AutofillResponse( )
        {
          Provider = "System.Data.Odbc",
          TableSchema = "Collection:\"Tables\", Restrictions:[\"@database@\", null, null], NameColumn:\"table_name\", SchemaColumn:\"TABLE_SCHEM\"",
          ViewSchema = "Collection:\"Views\", Restrictions:[null, null, null], NameColumn:\"table_name\", SchemaColumn:\"TABLE_SCHEM\"",
          FunctionSchema = "",
          ProcedureSchema = ""
        };
      }
      // Any value other than "odbc" throws.
      throw new Exception( "Unknown fillin for ODBC" );
    }

    private static AutofillResponse MySqlAutofill( string value )
    {
      switch ( value )
      {
        case "devart":
          return new AutofillResponse( )
          {
            Provider = "Devart.Data.MySql",
            TableSchema = "Collection:\"Tables\", Restrictions:[\"@database@\", null], NameColumn:\"Name\", SchemaColumn:null",
            ViewSchema = "Collection:\"Views\", Restrictions:[\"@database@\", null], NameColumn:\"Name\", SchemaColumn:null",
            FunctionSchema = "",
            ProcedureSchema = "Collection:\"Procedures\", Restrictions:[\"@database@\", null], NameColumn:\"Name\", SchemaColumn:null"
          };
        case "mysql":
          return new AutofillResponse( )
          {
            Provider = "MySql.Data.MySqlClient",
            TableSchema = "Collection:\"Tables\", Restrictions:[null, \"@database@\"], NameColumn:\"TABLE_NAME\", SchemaColumn:null",
            ViewSchema = "Collection:\"Views\", Restrictions:[null, \"@database@\"], NameColumn:\"TABLE_NAME\", SchemaColumn:null",
            FunctionSchema = "",
            ProcedureSchema = "Collection:\"Procedures\", Restrictions:[null, \"@database@\"], NameColumn:\"ROUTINE_NAME\", SchemaColumn:null"
          };
      }
      // Reached by any value other than the two cases, including null.
      throw new Exception( "Unknown fillin for MySql" );
    }

    private static AutofillResponse OracleAutofill( string value )
    {
      if ( value == "oracle" )
      {
        return new AutofillResponse( )
        {
          Provider = "Oracle.ManagedDataAccess.Client",
          TableSchema = "Collection:\"Tables\", Restrictions:[\"@user id@\", null], NameColumn:\"TABLE_NAME\", SchemaColumn:\"OWNER\"",
          ViewSchema = "Collection:\"Views\", Restrictions:[\"@user id@\", null], NameColumn:\"VIEW_NAME\", SchemaColumn:\"OWNER\"",
          FunctionSchema = "",
          ProcedureSchema = "Collection:\"Procedures\", Restrictions:[\"@user id@\", null], NameColumn:\"OBJECT_NAME\", SchemaColumn:\"OWNER\""
        };
      }
      // Any value other than "oracle" throws.
      throw new Exception( "Unknown fillin for Oracle" );
    }

    private static AutofillResponse PostgresAutofill( string value )
    {
      switch ( value )
      {
        case "devart":
          return new AutofillResponse( )
          {
            Provider = "Devart.Data.PostgreSql",
            TableSchema = "Collection:\"Tables\", Restrictions:[null, null, null, null], NameColumn:\"name\", SchemaColumn:\"schema\"",
            ViewSchema = "Collection:\"Views\", Restrictions:[null, null, null, null], NameColumn:\"name\", SchemaColumn:\"schema\"",
            FunctionSchema = "",
            ProcedureSchema = "Collection:\"Procedures\", Restrictions:[null, null, null, null], NameColumn:\"name\", SchemaColumn:\"schema\""
          };
        case "npgsql":
          return new AutofillResponse( )
          {
            Provider = "Npgsql",
            TableSchema = "Collection:\"Tables\", Restrictions:[\"@database@\", null, null, null], NameColumn:\"table_name\", SchemaColumn:\"table_schema\"",
            ViewSchema = "Collection:\"Views\", Restrictions:[null, null, null, null], NameColumn:\"table_name\", SchemaColumn:\"table_schema\"",
            FunctionSchema = "",
            ProcedureSchema = "Collection:\"Procedures\", Restrictions:[null, null, null, null], NameColumn:\"specific_name\", SchemaColumn:\"specific_schema\""
          };
      }
      // Any value other than "devart" or "npgsql" throws.
      throw new Exception( "Unknown fillin for Postgres" );
    }

    /// <summary>
    /// Like MsSql, tables and views come from one "Tables" collection and are split by the fourth
    /// restriction, "TABLE" or "VIEW"; procedures are read without restrictions.
    /// </summary>
    private static AutofillResponse DB2Autofill( string value )
    {
      if ( value == "ibm" )
      {
        return new AutofillResponse( )
        {
          Provider = "IBM.Data.DB2",
          TableSchema = "Collection:\"Tables\", Restrictions:[null, null, null, \"TABLE\"], NameColumn:\"TABLE_NAME\", SchemaColumn:\"TABLE_SCHEMA\"",
          ViewSchema = "Collection:\"Tables\", Restrictions:[null, null, null, \"VIEW\"], NameColumn:\"TABLE_NAME\", SchemaColumn:\"TABLE_SCHEMA\"",
          FunctionSchema = "",
          ProcedureSchema = "Collection:\"Procedures\", Restrictions:[null, null, null, null], NameColumn:\"PROCEDURE_NAME\", SchemaColumn:\"PROCEDURE_SCHEMA\""
        };
      }
      // Any value other than "ibm" throws.
      throw new Exception( "Unknown fillin for DB2" );
    }

    /// <summary>
    /// The "ibm" preset is field-for-field the same as the DB2 preset, including the IBM.Data.DB2
    /// provider. The "odbc" preset uses three null restrictions and sets no schema column.
    /// </summary>
    private static AutofillResponse InformixAutofill( string value )
    {
      switch ( value )
      {
        case "ibm":
          return new AutofillResponse( )
          {
            Provider = "IBM.Data.DB2",
            TableSchema = "Collection:\"Tables\", Restrictions:[null, null, null, \"TABLE\"], NameColumn:\"TABLE_NAME\", SchemaColumn:\"TABLE_SCHEMA\"",
            ViewSchema = "Collection:\"Tables\", Restrictions:[null, null, null, \"VIEW\"], NameColumn:\"TABLE_NAME\", SchemaColumn:\"TABLE_SCHEMA\"",
            FunctionSchema = "",
            ProcedureSchema = "Collection:\"Procedures\", Restrictions:[null, null, null, null], NameColumn:\"PROCEDURE_NAME\", SchemaColumn:\"PROCEDURE_SCHEMA\""
          };
        case "odbc":
          return new AutofillResponse( )
          {
            Provider = "System.Data.Odbc",
            TableSchema = "Collection:\"Tables\", Restrictions:[null, null, null], NameColumn:\"TABLE_NAME\", SchemaColumn:null",
            ViewSchema = "Collection:\"Views\", Restrictions:[null, null, null], NameColumn:\"TABLE_NAME\", SchemaColumn:null",
            FunctionSchema = "",
            ProcedureSchema = "Collection:\"Procedures\", Restrictions:[null, null, null], NameColumn:\"PROCEDURE_NAME\", SchemaColumn:null"
          };
      }
      // Any value other than "ibm" or "odbc" throws.
      throw new Exception( "Unknown fillin for Informix" );
    }

    #region Html controls
    /// <summary>
    /// Markup elements with matching IDs are assigned to these fields; renaming one on either side
    /// breaks the binding, and code such as LoadData then fails on null.
    /// </summary>
    protected HtmlImage CloseBtn;
    protected HtmlGenericControl AdminGeneralDatabaseSettings;
    protected HtmlGenericControl AdminGeneralDatabaseTimeout;
    /// <summary>
    /// The three numeric editors are the only children that receive PageInfo through the property
    /// setter.
    /// </summary>
    protected NumericEditCtrl DbTimeout;
    protected HtmlGenericControl AdminGeneralDatabaseRowLimit;
    protected NumericEditCtrl DbRowLimit;
    protected HtmlGenericControl AdminGeneralInitialLimit;
    protected NumericEditCtrl DbRowLimitStepSize;
    protected HtmlGenericControl AdminGeneralDetectJoinedObjects;
    /// <summary>
    /// The four true/false selects hold lowercase "true"/"false" values, as set up in
    /// SetupTrueFalseDD.
    /// </summary>
    protected HtmlSelect DetectJoinedObjects;
    protected HtmlGenericControl AdminGeneralEnableSpecialCartesianProcessing;
    protected HtmlSelect EnableSpecialCartesianProcessing;
    protected HtmlGenericControl AdminGeneralAggregateAndGroupInDatabase;
    protected HtmlSelect AggregateAndGroupInDatabase;
    protected HtmlGenericControl AdminGeneralEvaluateFormulasInDatabase;
    protected HtmlSelect EvaluateFormulasInDatabase;

    /// <summary>
    /// Each database group follows one layout: a heading container, an autofill button image, the
    /// autofill select, and five label and input pairs matching the AutofillResponse fields.
    /// </summary>
    protected HtmlGenericControl AdminGeneralDatabaseMsSql;
    protected HtmlImage AdminGeneralDatabaseMsSqlAutofillBtn;
    protected HtmlSelect MsSqlAutoFillDD;
    protected HtmlGenericControl AdminGeneralDatabaseMsSqlProvider;
    protected AdminWrappedInputCtrl MsSqlProvider;
    protected HtmlGenericControl AdminGeneralDatabaseMsSqlProviderTableSchema;
    protected AdminWrappedInputCtrl MsSqlProviderTableSchema;
    protected HtmlGenericControl AdminGeneralDatabaseMsSqlProviderViewSchema;
    protected AdminWrappedInputCtrl MsSqlProviderViewSchema;
    protected HtmlGenericControl AdminGeneralDatabaseMsSqlProviderFunctionSchema;
    protected AdminWrappedInputCtrl MsSqlProviderFunctionSchema;
    protected HtmlGenericControl AdminGeneralDatabaseMsSqlProviderProcedureSchema;
    protected AdminWrappedInputCtrl MsSqlProviderProcedureSchema;

    protected HtmlGenericControl AdminGeneralDatabaseMySql;
    protected HtmlImage AdminGeneralDatabaseMySqlAutofillBtn;
    /// <summary>
    /// MySqlAutoFillDD is one of the three selects that get two presets; the other two are Postgres
    /// and Informix.
    /// </summary>
    protected HtmlSelect MySqlAutoFillDD;
    protected HtmlGenericControl AdminGeneralDatabaseMySqlProvider;
    protected AdminWrappedInputCtrl MySqlProvider;
    protected HtmlGenericControl AdminGeneralDatabaseMySqlProviderTableSchema;
    protected AdminWrappedInputCtrl MySqlProviderTableSchema;
    protected HtmlGenericControl AdminGeneralDatabaseMySqlProviderViewSchema;
    protected AdminWrappedInputCtrl MySqlProviderViewSchema;
    protected HtmlGenericControl AdminGeneralDatabaseMySqlProviderFunctionSchema;
    protected AdminWrappedInputCtrl MySqlProviderFunctionSchema;
    protected HtmlGenericControl AdminGeneralDatabaseMySqlProviderProcedureSchema;
    protected AdminWrappedInputCtrl MySqlProviderProcedureSchema;

    protected HtmlGenericControl AdminGeneralDatabaseODBC;
    protected HtmlImage AdminGeneralDatabaseODBCAutofillBtn;
    protected HtmlSelect ODBCAutoFillDD;
    protected HtmlGenericControl AdminGeneralDatabaseODBCProvider;
    protected AdminWrappedInputCtrl ODBCProvider;
    protected HtmlGenericControl AdminGeneralDatabaseODBCProviderTableSchema;
    protected AdminWrappedInputCtrl ODBCProviderTableSchema;
    protected HtmlGenericControl AdminGeneralDatabaseODBCProviderViewSchema;
    protected AdminWrappedInputCtrl ODBCProviderViewSchema;
    protected HtmlGenericControl AdminGeneralDatabaseODBCProviderFunctionSchema;
    protected AdminWrappedInputCtrl ODBCProviderFunctionSchema;
    protected HtmlGenericControl AdminGeneralDatabaseODBCProviderProcedureSchema;
    protected AdminWrappedInputCtrl ODBCProviderProcedureSchema;

    protected HtmlGenericControl AdminGeneralDatabaseOracle;
    protected HtmlImage AdminGeneralDatabaseOracleAutofillBtn;
    protected HtmlSelect OracleAutoFillDD;
    protected HtmlGenericControl AdminGeneralDatabaseOracleProvider;
    protected AdminWrappedInputCtrl OracleProvider;
    protected HtmlGenericControl AdminGeneralDatabaseOracleProviderTableSchema;
    protected AdminWrappedInputCtrl OracleProviderTableSchema;
    protected HtmlGenericControl AdminGeneralDatabaseOracleProviderViewSchema;
    protected AdminWrappedInputCtrl OracleProviderViewSchema;
    protected HtmlGenericControl AdminGeneralDatabaseOracleProviderFunctionSchema;
    protected AdminWrappedInputCtrl OracleProviderFunctionSchema;
    protected HtmlGenericControl AdminGeneralDatabaseOracleProviderProcedureSchema;
    protected AdminWrappedInputCtrl OracleProviderProcedureSchema;

    protected HtmlGenericControl AdminGeneralDatabasePostgres;
    protected HtmlImage AdminGeneralDatabasePostgresAutofillBtn;
    protected HtmlSelect PostgresAutoFillDD;
    protected HtmlGenericControl AdminGeneralDatabasePostgresProvider;
    protected AdminWrappedInputCtrl PostgresProvider;
    protected HtmlGenericControl AdminGeneralDatabasePostgresProviderTableSchema;
    protected AdminWrappedInputCtrl PostgresProviderTableSchema;
    protected HtmlGenericControl AdminGeneralDatabasePostgresProviderViewSchema;
    protected AdminWrappedInputCtrl PostgresProviderViewSchema;
    protected HtmlGenericControl AdminGeneralDatabasePostgresProviderFunctionSchema;
    protected AdminWrappedInputCtrl PostgresProviderFunctionSchema;
    protected HtmlGenericControl AdminGeneralDatabasePostgresProviderProcedureSchema;
    protected AdminWrappedInputCtrl PostgresProviderProcedureSchema;

    protected HtmlGenericControl AdminGeneralDatabaseDB2;
    protected HtmlImage AdminGeneralDatabaseDB2AutofillBtn;
    protected HtmlSelect DB2AutoFillDD;
    protected HtmlGenericControl AdminGeneralDatabaseDB2Provider;
    protected AdminWrappedInputCtrl DB2Provider;
    protected HtmlGenericControl AdminGeneralDatabaseDB2ProviderTableSchema;
    protected AdminWrappedInputCtrl DB2ProviderTableSchema;
    protected HtmlGenericControl AdminGeneralDatabaseDB2ProviderViewSchema;
    protected AdminWrappedInputCtrl DB2ProviderViewSchema;
    protected HtmlGenericControl AdminGeneralDatabaseDB2ProviderFunctionSchema;
    protected AdminWrappedInputCtrl DB2ProviderFunctionSchema;
    protected HtmlGenericControl AdminGeneralDatabaseDB2ProviderProcedureSchema;
    protected AdminWrappedInputCtrl DB2ProviderProcedureSchema;

    protected HtmlGenericControl AdminGeneralDatabaseInformix;
    protected HtmlImage AdminGeneralDatabaseInformixAutofillBtn;
    /// <summary>
    /// InformixAutoFillDD offers "ibm" and "odbc", the two values that InformixAutofill accepts.
    /// </summary>
    protected HtmlSelect InformixAutoFillDD;
    protected HtmlGenericControl AdminGeneralDatabaseInformixProvider;
    protected AdminWrappedInputCtrl InformixProvider;
    protected HtmlGenericControl AdminGeneralDatabaseInformixProviderTableSchema;
    protected AdminWrappedInputCtrl InformixProviderTableSchema;
    protected HtmlGenericControl AdminGeneralDatabaseInformixProviderViewSchema;
    protected AdminWrappedInputCtrl InformixProviderViewSchema;
    protected HtmlGenericControl AdminGeneralDatabaseInformixProviderFunctionSchema;
    protected AdminWrappedInputCtrl InformixProviderFunctionSchema;
    protected HtmlGenericControl AdminGeneralDatabaseInformixProviderProcedureSchema;
    /// <summary>
    /// Last of the five Informix inputs; LoadData fills it from general.Informix.ProcedureSchema.
    /// </summary>
    protected AdminWrappedInputCtrl InformixProviderProcedureSchema;
    #endregion
  }
}
