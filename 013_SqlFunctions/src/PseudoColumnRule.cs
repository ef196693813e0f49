/*
 * Holds one parsed pseudo-column rule: table, column and match kind.
 */
namespace SqlFunctions
{
internal class PseudoColumnRule
{
public string ColumnName;
public string TableName;
public PseudoColumnMatchKind MatchKind;
public PseudoColumnRule () {}
}
}
