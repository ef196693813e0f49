namespace SqlFunctions
{
    using System;
    using System.Data.Common;
    using System.Runtime.InteropServices;
    using EvdeFen.Sql;

    /// <summary>
    /// Common schema collection names.
    /// </summary>
    internal class SchemaCollectionNames
    {
        /// <summary>
        /// These strings are the ADO.NET schema collection names that GetSchema callers pass in, so
        /// they must match exactly.
        /// </summary>
        public static readonly string DataSourceInformationName = "DataSourceInformation";
        public static readonly string DataTypesName = "DataTypes";
        public static readonly string MetaDataCollectionsName = "MetaDataCollections";
        public static readonly string ReservedWordsName = "ReservedWords";
        public static readonly string RestrictionsName = "Restrictions";
        public static readonly string ConnectionPropertiesName = "ConnectionProperties";
        public static readonly string TablesName = "Tables";
        public static readonly string ColumnsName = "Columns";
        public static readonly string ViewsName = "Views";
        public static readonly string ViewColumnsName = "ViewColumns";
        public static readonly string ProceduresName = "Procedures";
        public static readonly string ProcedureParametersName = "ProcedureParameters";
        public static readonly string IndexesName = "Indexes";
        public static readonly string IndexColumnsName = "IndexColumns";
        public static readonly string ForeignKeysName = "ForeignKeys";
    }

    /// <summary>
    /// Data source information keys.
    /// </summary>
    internal sealed class DataSourceInformationKeys
    {
        /// <summary>
        /// Composite identifier separator pattern.
        /// </summary>
        internal static readonly string CompositeIdentifierSeparatorPattern = "CompositeIdentifierSeparatorPattern";

        /// <summary>
        /// Data Source Product Name.
        /// </summary>
        internal static readonly string DataSourceProductName = "DataSourceProductName";

        /// <summary>
        /// Data Source Product Version.
        /// </summary>
        internal static readonly string DataSourceProductVersion = "DataSourceProductVersion";

        /// <summary>
        /// Data Source Product Version Normalized.
        /// </summary>
        internal static readonly string DataSourceProductVersionNormalized = "DataSourceProductVersionNormalized";

        /// <summary>
        /// Is GroupBy Supported. 
        /// </summary>
        internal static readonly string GroupByBehavior = "GroupByBehavior";

        /// <summary>
        /// Identifier Part Pattern
        /// </summary>
        internal static readonly string IdentifierPattern = "IdentifierPattern";

        /// <summary>
        /// Identifier Case Sensitivity.
        /// </summary>
        internal static readonly string IdentifierCase = "IdentifierCase";

        /// <summary>
        /// Is OrderByColumns In Select SQL
        /// </summary>
        internal static readonly string OrderByColumnsInSelect = "OrderByColumnsInSelect";

        /// <summary>
        /// format if parameter markers
        /// </summary>
        internal static readonly string ParameterMarkerFormat = "ParameterMarkerFormat";

        /// <summary>
        /// Expression From client site to tell what is allowed as a parameter marker.
        /// </summary>
        internal static readonly string ParameterMarkerPattern = "ParameterMarkerPattern";

        /// <summary>
        /// Maximum Length of a parameter (marker) name in a SQL statement
        /// </summary>
        internal static readonly string ParameterNameMaxLength = "ParameterNameMaxLength";

        /// <summary>
        /// Expression  From client site to tell what is allowed as a parameter name.
        /// </summary>
        internal static readonly string ParameterNamePattern = "ParameterNamePattern";

        /// <summary>
        /// Expression From client site to tell what is allowed in a quoted identifier part.
        /// </summary>
        internal static readonly string QuotedIdentifierPattern = "QuotedIdentifierPattern";
        /// <summary>
        /// Is Quoted Identifier Case Sensitive.
        /// </summary>
        internal static readonly string QuotedIdentifierCase = "QuotedIdentifierCase";

        /// <summary>
        /// Expression From client site to tell what is allowed in a statement seperator
        /// </summary>
        internal static readonly string StatementSeparatorPattern = "StatementSeparatorPattern";

        /// <summary>
        ///  Expression From client site to tell what is allowed in a string literal
        /// </summary>
        internal static readonly string StringLiteralPattern = "StringLiteralPattern";

        /// <summary>
        /// Bitmap representing the supported SQL outer join operators
        /// </summary>
        internal static readonly string SupportedJoinOperators = "SupportedJoinOperators";

        /// <summary>
        /// Ending Quote to be appended to quote quoted identifier parts
        /// </summary>
        internal static readonly string IdentifierCloseQuote = "IdentifierCloseQuote";

        /// <summary>
        /// Starting Quote to be appended to quote quoted identifier parts.
        /// </summary>
        internal static readonly string IdentifierOpenQuote = "IdentifierOpenQuote";

        /// <summary>
        /// Does this data source is support qutoed identifier.
        /// </summary>
        internal static readonly string SupportsQuotedIdentifierParts = "SupportsQuotedIdentifierParts";

        /// <summary>
        /// Version of ANSI SQL supported as a string.
        /// </summary>
        internal static readonly string SupportsAnsi92Sql = "SupportsAnsi92Sql";

        /// <summary>
        /// Parameter prefix.
        /// </summary>
        internal static readonly string ParameterPrefix = "ParameterPrefix";

        /// <summary>
        /// Parameter prefix in name.
        /// </summary>
        internal static readonly string ParameterPrefixInName = "ParameterPrefixInName";

        /// <summary>
        /// Validate SQLs.
        /// </summary>
        internal static readonly string SupportsVerifySQL = "SupportsVerifySQL";

        /// <summary>
        /// Supporting restriction in Table SQL.
        /// </summary>
        internal static readonly string TableSupported = "TableSupported";

        /// <summary>
        /// View SQLs.
        /// </summary>
        internal static readonly string ViewSupported  = "ViewSupported";

        /// <summary>
        /// state of User a SQL.
        /// </summary>
        internal static readonly string UserSupported = "UserSupported";

        /// <summary>
        /// schema SQLs.
        /// </summary>
        internal static readonly string SchemaSupported = "SchemaSupported";

        /// <summary>
        /// supported catalog SQL.
        /// </summary>
        internal static readonly string CatalogSupported = "CatalogSupported";

        /// <summary>
        /// supported cases in Quoted Identifier SQL.
        /// </summary>
        internal static readonly string QuotedIdentifierPartsStorageCase = "QuotedIdentifierPartsStorageCase";

        /// <summary>
        /// supportive catalogs in SQL Dml.
        /// </summary>
        internal static readonly string CatalogSupportedInDml = "CatalogSupportedInDml";

        /// <summary>
        /// supportive Identifier in parts Case Sensitive.
        /// </summary>
        internal static readonly string IdentifierPartsCaseSensitive = "IdentifierPartsCaseSensitive";

        /// <summary>
        /// supportive quoted Identifiers in parts Case Sensitive.
        /// </summary>
        internal static readonly string QuotedIdentifierPartsCaseSensitive = "QuotedIdentifierPartsCaseSensitive";
        /// <summary>
        /// supportive Schema in SQL Dml.
        /// </summary>
        internal static readonly string SchemaSupportedInDml = "SchemaSupportedInDml";
    }

    /// <summary>
    /// Provider utilities.
    /// </summary>
    internal class ProviderUtilities
    {
        /// <summary>
        /// An empty instance type; it has no state and no members.
        /// </summary>
        public ProviderUtilities()
        {
        }
    }
}
