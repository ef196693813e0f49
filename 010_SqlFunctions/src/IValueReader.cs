/*
 * Converts a row's column value into a StreamWrapper for a connection.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal interface IValueReader
	{
		StreamWrapper ConvertValue(DataConnection connection, ColumnInfo column, IValueNode row);
	}
}
