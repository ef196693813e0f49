/*
 * Has the same members as IDataSink except the last ExecuteCommand overload. Here it takes index,
 * data, count and rows instead of index, id, depth and data. The two interfaces are unrelated
 * types, so implementing one does not satisfy the other. Overloads of AppendRow and ExecuteCommand
 * are told apart only by their parameter types.
 */
using System.Data.CData.Elasticsearch;
using EvdeFen.Sql;
namespace SqlFunctions
{
	internal interface IRowBuffer
	{
		void AppendRow(int index, string value);
		void UpdateField(string catalog, int type, string role);
		void InsertField(int type, string schema);
		void SetParameter(int type, string tableType);
		void BindName(string table, string name);
		void ApplyFilter(int index, string value, string op);
		void SetFlags(string tableName, bool[] columns);
		void ExecuteCommand(string tableName, string columnName, string commandText, string type, string orderWord, bool foreignKeys);
		void ExecuteCommand(byte[] data, string commandText, string type, string returnType, bool[] parameters);
		void LogMessage(string query);
		void AppendRow(int index);
		void RemoveRow(int index);
		void ReportError(string connection, int type, string role);
		void ExecuteCommand(int index, byte[] data, int count, int rows);
	}
}
