/*
 * Declares SQL-facing contracts: template substitution, a formula catalog, mapping a result set
 * row into a ResultAccumulator, a writer for SELECT text, column definitions and CROSS APPLY, and
 * column source and reader interfaces over IResultSet.
 */
using EvdeFen.Sql;
using nsoftware.Sys.Internal.Public;
using SqlFunctions;

namespace SqlFunctions
{
    internal interface ITemplateResolver
    {
        /// <summary>
        /// names and values are separate arrays, so implementers pair them by index; the signature
        /// does not enforce equal lengths.
        /// </summary>
        string Substitute(string[] names, string[] values);

        string GetTemplate();
    }

    internal interface FormulaCatalog
    {
        IFormula GetFormula(string name);

        SqlValue GetValue(string name);
    }

    internal interface QueryOptions
    {
        ResultAccumulator MapRow(IResultSet resultSet, SqlTable table, ParseOptions options);
    }

    internal interface ISqlWriter
    {
        void SetDistinct(bool distinct);

        bool HasWhere();

        bool HasOrder();

        string WriteSelect(string sql);

        SqlColumnDefinition WriteColumnDefinition(SqlColumn column);

        bool WriteCrossApply(SqlCrossApply crossApply);
    }

    /// <summary>
    /// Each getter has a matching setter, so an ISqlColumnSource can be filled one piece at a time.
    /// </summary>
    internal interface ISqlColumnSource
    {
        string GetColumnName();

        DataHelper.XL GetColumnType();

        ColumnInfo GetColumnDefinition();

        ItemList<string> GetColumnValues();

        void SetColumnName(string name);

        void SetColumnType(DataHelper.XL type);

        void SetColumnDefinition(ColumnInfo column);

        void SetColumnValues(ItemList<string> values);
    }

    internal interface ISqlReader
    {
        bool HasRow();

        /// <summary>
        /// ReadValue returns object, so callers must cast the result to the column's type.
        /// </summary>
        object ReadValue(IResultSet resultSet, int index);

        string ReadText(IResultSet resultSet);

        ColumnInfo GetColumnInfo();
    }
}
