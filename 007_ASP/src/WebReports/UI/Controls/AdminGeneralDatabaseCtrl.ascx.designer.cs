using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace WebReports.UI.Controls
{
  public partial class AdminGeneralDatabaseCtrl
  {
    protected HtmlImage CloseBtn;

    protected HtmlGenericControl AdminGeneralDatabaseSettings;

    protected HtmlGenericControl AdminGeneralDatabaseTimeout;
    protected UserControl DbTimeout;

    protected HtmlGenericControl AdminGeneralDatabaseRowLimit;
    protected UserControl DbRowLimit;

    protected HtmlGenericControl AdminGeneralDetectJoinedObjects;
    protected HtmlSelect DetectJoinedObjects;

    protected HtmlGenericControl AdminGeneralEnableSpecialCartesianProcessing;
    protected HtmlSelect EnableSpecialCartesianProcessing;

    protected HtmlGenericControl AdminGeneralAggregateAndGroupInDatabase;
    protected HtmlSelect AggregateAndGroupInDatabase;

    protected HtmlGenericControl AdminGeneralDatabaseMsSql;
    protected HtmlImage AdminGeneralDatabaseMsSqlAutofillBtn;
    protected HtmlSelect MsSqlAutoFillDD;
    protected HtmlGenericControl AdminGeneralDatabaseMsSqlProvider;
    protected UserControl MsSqlProvider;
    protected HtmlGenericControl AdminGeneralDatabaseMsSqlProviderTableSchema;
    protected UserControl MsSqlProviderTableSchema;
    protected HtmlGenericControl AdminGeneralDatabaseMsSqlProviderViewSchema;
    protected UserControl MsSqlProviderViewSchema;
    protected HtmlGenericControl AdminGeneralDatabaseMsSqlProviderFunctionSchema;
    protected UserControl MsSqlProviderFunctionSchema;
    protected HtmlGenericControl AdminGeneralDatabaseMsSqlProviderProcedureSchema;
    protected UserControl MsSqlProviderProcedureSchema;

    protected HtmlGenericControl AdminGeneralDatabaseMySql;
    protected HtmlImage AdminGeneralDatabaseMySqlAutofillBtn;
    protected HtmlSelect MySqlAutoFillDD;
    protected HtmlGenericControl AdminGeneralDatabaseMySqlProvider;
    protected UserControl MySqlProvider;
    protected HtmlGenericControl AdminGeneralDatabaseMySqlProviderTableSchema;
    protected UserControl MySqlProviderTableSchema;
    protected HtmlGenericControl AdminGeneralDatabaseMySqlProviderViewSchema;
    protected UserControl MySqlProviderViewSchema;
    protected HtmlGenericControl AdminGeneralDatabaseMySqlProviderFunctionSchema;
    protected UserControl MySqlProviderFunctionSchema;
    protected HtmlGenericControl AdminGeneralDatabaseMySqlProviderProcedureSchema;
    protected UserControl MySqlProviderProcedureSchema;

    protected HtmlGenericControl AdminGeneralDatabaseODBC;
    protected HtmlImage AdminGeneralDatabaseODBCAutofillBtn;
    protected HtmlSelect ODBCAutoFillDD;
    protected HtmlGenericControl AdminGeneralDatabaseODBCProvider;
    protected UserControl ODBCProvider;
    protected HtmlGenericControl AdminGeneralDatabaseODBCProviderTableSchema;
    protected UserControl ODBCProviderTableSchema;
    protected HtmlGenericControl AdminGeneralDatabaseODBCProviderViewSchema;
    protected UserControl ODBCProviderViewSchema;
    protected HtmlGenericControl AdminGeneralDatabaseODBCProviderFunctionSchema;
    protected UserControl ODBCProviderFunctionSchema;
    protected HtmlGenericControl AdminGeneralDatabaseODBCProviderProcedureSchema;
    protected UserControl ODBCProviderProcedureSchema;

    protected HtmlGenericControl AdminGeneralDatabaseOracle;
    protected HtmlImage AdminGeneralDatabaseOracleAutofillBtn;
    protected HtmlSelect OracleAutoFillDD;
    protected HtmlGenericControl AdminGeneralDatabaseOracleProvider;
    protected UserControl OracleProvider;
    protected HtmlGenericControl AdminGeneralDatabaseOracleProviderTableSchema;
    protected UserControl OracleProviderTableSchema;
    protected HtmlGenericControl AdminGeneralDatabaseOracleProviderViewSchema;
    protected UserControl OracleProviderViewSchema;
    protected HtmlGenericControl AdminGeneralDatabaseOracleProviderFunctionSchema;
    protected UserControl OracleProviderFunctionSchema;
    protected HtmlGenericControl AdminGeneralDatabaseOracleProviderProcedureSchema;
    protected UserControl OracleProviderProcedureSchema;

    protected HtmlGenericControl AdminGeneralDatabasePostgres;
    protected HtmlImage AdminGeneralDatabasePostgresAutofillBtn;
    protected HtmlSelect PostgresAutoFillDD;
    protected HtmlGenericControl AdminGeneralDatabasePostgresProvider;
    protected UserControl PostgresProvider;
    protected HtmlGenericControl AdminGeneralDatabasePostgresProviderTableSchema;
    protected UserControl PostgresProviderTableSchema;
    protected HtmlGenericControl AdminGeneralDatabasePostgresProviderViewSchema;
    protected UserControl PostgresProviderViewSchema;
    protected HtmlGenericControl AdminGeneralDatabasePostgresProviderFunctionSchema;
    protected UserControl PostgresProviderFunctionSchema;
    protected HtmlGenericControl AdminGeneralDatabasePostgresProviderProcedureSchema;
    protected UserControl PostgresProviderProcedureSchema;

    protected HtmlGenericControl AdminGeneralDatabaseDB2;
    protected HtmlImage AdminGeneralDatabaseDB2AutofillBtn;
    protected HtmlSelect DB2AutoFillDD;
    protected HtmlGenericControl AdminGeneralDatabaseDB2Provider;
    protected UserControl DB2Provider;
    protected HtmlGenericControl AdminGeneralDatabaseDB2ProviderTableSchema;
    protected UserControl DB2ProviderTableSchema;
    protected HtmlGenericControl AdminGeneralDatabaseDB2ProviderViewSchema;
    protected UserControl DB2ProviderViewSchema;
    protected HtmlGenericControl AdminGeneralDatabaseDB2ProviderFunctionSchema;
    protected UserControl DB2ProviderFunctionSchema;
    protected HtmlGenericControl AdminGeneralDatabaseDB2ProviderProcedureSchema;
    protected UserControl DB2ProviderProcedureSchema;

    protected HtmlGenericControl AdminGeneralDatabaseInformix;
    protected HtmlImage AdminGeneralDatabaseInformixAutofillBtn;
    protected HtmlSelect InformixAutoFillDD;
    protected HtmlGenericControl AdminGeneralDatabaseInformixProvider;
    protected UserControl InformixProvider;
    protected HtmlGenericControl AdminGeneralDatabaseInformixProviderTableSchema;
    protected UserControl InformixProviderTableSchema;
    protected HtmlGenericControl AdminGeneralDatabaseInformixProviderViewSchema;
    protected UserControl InformixProviderViewSchema;
    protected HtmlGenericControl AdminGeneralDatabaseInformixProviderFunctionSchema;
    protected UserControl InformixProviderFunctionSchema;
    protected HtmlGenericControl AdminGeneralDatabaseInformixProviderProcedureSchema;
    protected UserControl InformixProviderProcedureSchema;
  }
}
