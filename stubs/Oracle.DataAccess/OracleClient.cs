// Stand-in for the Oracle.DataAccess.Client types that 004's ServerEvents and the engine's "oracle" data sources call
// (Oracle.DataAccess is not served for net48). It hands every call on to MariaDB/MySQL through MySqlConnector:
// "DATA SOURCE=host[:port]/database;USER ID=..;PASSWORD=.." opens that server's database (with ANSI_QUOTES, so that
// identifiers are quoted as Oracle quotes them), ":name" placeholders become "@name", stored procedures and FROM DUAL
// run as they are, and a PL/SQL associative array (string[]) is bound as its values joined by ",". As Oracle's own
// client, the types are ADO.NET's (DbConnection, DbCommand, DbParameter, DbDataReader); only the called members work.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace Oracle.DataAccess.Client
{
    public enum OracleDbType { Char, Date, Decimal, Int64, NVarchar2, Object, Varchar2 }

    public enum OracleCollectionType { None, PLSQLAssociativeArray }

    public class OracleConnection : DbConnection
    {
        internal readonly MySqlConnection Connection;
        private string connectionString;

        public OracleConnection(string connectionString)
        {
            this.connectionString = connectionString;
            var oracle = new DbConnectionStringBuilder { ConnectionString = connectionString };
            var builder = new MySqlConnectionStringBuilder();
            Match source = Regex.Match(Convert.ToString(oracle["DATA SOURCE"]), @"^(?<host>[^:/]+)(:(?<port>\d+))?(/(?<db>.+))?$");
            builder.Server = source.Groups["host"].Value;
            if (source.Groups["port"].Success) builder.Port = uint.Parse(source.Groups["port"].Value);
            if (source.Groups["db"].Success) builder.Database = source.Groups["db"].Value;
            builder.UserID = Convert.ToString(oracle["USER ID"]);
            builder.Password = oracle.ContainsKey("PASSWORD") ? Convert.ToString(oracle["PASSWORD"]) : "";
            Connection = new MySqlConnection(builder.ConnectionString);
        }

        public override void Open()
        {
            Connection.Open();
            using (var command = new MySqlCommand("SET SESSION sql_mode = CONCAT(@@sql_mode, ',ANSI_QUOTES')", Connection))
                command.ExecuteNonQuery();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Connection.Dispose();
            base.Dispose(disposing);
        }

        public override string ConnectionString { get { return connectionString; } set { connectionString = value; } }
        public override string Database { get { return Connection.Database; } }
        public override string DataSource { get { return Connection.DataSource; } }
        public override string ServerVersion { get { return Connection.ServerVersion; } }
        public override ConnectionState State { get { return Connection.State; } }
        public override void ChangeDatabase(string databaseName) { Connection.ChangeDatabase(databaseName); }
        public override void Close() { Connection.Close(); }
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) { return Connection.BeginTransaction(isolationLevel); }
        protected override DbCommand CreateDbCommand() { return new OracleCommand { Connection = this }; }
    }

    public class OracleParameter : DbParameter
    {
        private OracleDbType oracleDbType = OracleDbType.Varchar2;
        private bool typed;

        public override string ParameterName { get; set; }
        public OracleDbType OracleDbType { get { return oracleDbType; } set { oracleDbType = value; typed = true; } }
        public override object Value { get; set; }
        public override int Size { get; set; }
        public OracleCollectionType CollectionType { get; set; }
        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
        public override DbType DbType { get; set; }
        public override bool IsNullable { get; set; }
        public override string SourceColumn { get; set; }
        public override bool SourceColumnNullMapping { get; set; }
        public override void ResetDbType() { }

        internal MySqlParameter Handed;

        internal MySqlParameter HandOn()
        {
            object value = Value is string[] ? string.Join(",", (string[])Value) : Value;
            Handed = new MySqlParameter("@" + ParameterName.TrimStart(':', '@'), value ?? DBNull.Value) { Size = Size, Direction = Direction };
            // a parameter of no Oracle type (one the engine makes) takes its value's type
            if (typed)
                Handed.MySqlDbType = OracleDbType == OracleDbType.Date ? MySqlDbType.Date : OracleDbType == OracleDbType.Decimal ? MySqlDbType.Decimal
                    : OracleDbType == OracleDbType.Int64 ? MySqlDbType.Int64 : MySqlDbType.VarChar;
            return Handed;
        }
    }

    public class OracleParameterCollection : DbParameterCollection
    {
        private readonly List<OracleParameter> list = new List<OracleParameter>();

        public OracleParameter Add(string name, OracleDbType type)
        {
            return Add(name, type, 0);
        }

        public OracleParameter Add(string name, OracleDbType type, int size)
        {
            var parameter = new OracleParameter { ParameterName = name, OracleDbType = type, Size = size };
            list.Add(parameter);
            return parameter;
        }

        public new OracleParameter this[int index] { get { return list[index]; } set { list[index] = value; } }
        public override int Count { get { return list.Count; } }
        public override object SyncRoot { get { return list; } }
        public override int Add(object value) { list.Add((OracleParameter)value); return list.Count - 1; }
        public override void AddRange(Array values) { foreach (OracleParameter parameter in values) list.Add(parameter); }
        public override void Clear() { list.Clear(); }
        public override bool Contains(object value) { return list.Contains(value as OracleParameter); }
        public override bool Contains(string value) { return IndexOf(value) >= 0; }
        public override void CopyTo(Array array, int index) { ((ICollection)list).CopyTo(array, index); }
        public override IEnumerator GetEnumerator() { return list.GetEnumerator(); }
        public override int IndexOf(object value) { return list.IndexOf(value as OracleParameter); }
        public override int IndexOf(string parameterName) { return list.FindIndex(p => p.ParameterName == parameterName); }
        public override void Insert(int index, object value) { list.Insert(index, (OracleParameter)value); }
        public override void Remove(object value) { list.Remove(value as OracleParameter); }
        public override void RemoveAt(int index) { list.RemoveAt(index); }
        public override void RemoveAt(string parameterName) { list.RemoveAt(IndexOf(parameterName)); }
        protected override DbParameter GetParameter(int index) { return list[index]; }
        protected override DbParameter GetParameter(string parameterName) { return list[IndexOf(parameterName)]; }
        protected override void SetParameter(int index, DbParameter value) { list[index] = (OracleParameter)value; }
        protected override void SetParameter(string parameterName, DbParameter value) { list[IndexOf(parameterName)] = (OracleParameter)value; }
    }

    public class OracleCommand : DbCommand
    {
        private MySqlCommand running;

        public new OracleConnection Connection { get; set; }
        public override string CommandText { get; set; }
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public new OracleParameterCollection Parameters { get; } = new OracleParameterCollection();
        public override int CommandTimeout { get; set; }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { get { return Connection; } set { Connection = (OracleConnection)value; } }
        protected override DbParameterCollection DbParameterCollection { get { return Parameters; } }
        protected override DbTransaction DbTransaction { get; set; }

        /// <summary>LONG columns have no MySQL counterpart: kept and not used.</summary>
        public int InitialLONGFetchSize { get; set; }

        private MySqlCommand HandOn()
        {
            string text = CommandType == CommandType.Text ? Regex.Replace(CommandText, @"(?<![:\w]):(\w+)", "@$1") : CommandText;
            var command = new MySqlCommand(text, Connection.Connection) { CommandType = CommandType };
            foreach (OracleParameter parameter in Parameters) command.Parameters.Add(parameter.HandOn());
            return running = command;
        }

        public override object ExecuteScalar()
        {
            using (MySqlCommand command = HandOn()) return command.ExecuteScalar();
        }

        public override int ExecuteNonQuery()
        {
            using (MySqlCommand command = HandOn())
            {
                int count = command.ExecuteNonQuery();
                foreach (OracleParameter parameter in Parameters)
                    if (parameter.Direction != ParameterDirection.Input) parameter.Value = parameter.Handed.Value;
                return count;
            }
        }

        public new OracleDataReader ExecuteReader()
        {
            return new OracleDataReader(HandOn().ExecuteReader());
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) { return ExecuteReader(); }
        public override void Cancel() { if (running != null) running.Cancel(); }
        public override void Prepare() { }
        protected override DbParameter CreateDbParameter() { return new OracleParameter(); }
    }

    public class OracleDataReader : DbDataReader
    {
        private readonly MySqlDataReader reader;

        internal OracleDataReader(MySqlDataReader reader) { this.reader = reader; }

        public override object this[string name] { get { return reader[name]; } }
        public override object this[int ordinal] { get { return reader[ordinal]; } }
        public override bool Read() { return reader.Read(); }
        public override void Close() { reader.Close(); }
        public override int Depth { get { return reader.Depth; } }
        public override int FieldCount { get { return reader.FieldCount; } }
        public override bool HasRows { get { return reader.HasRows; } }
        public override bool IsClosed { get { return reader.IsClosed; } }
        public override int RecordsAffected { get { return reader.RecordsAffected; } }
        public override bool NextResult() { return reader.NextResult(); }
        public override DataTable GetSchemaTable() { return reader.GetSchemaTable(); }
        public override bool GetBoolean(int ordinal) { return reader.GetBoolean(ordinal); }
        public override byte GetByte(int ordinal) { return reader.GetByte(ordinal); }
        public override long GetBytes(int ordinal, long offset, byte[] buffer, int bufferOffset, int length)
        {
            return reader.GetBytes(ordinal, offset, buffer, bufferOffset, length);
        }
        public override char GetChar(int ordinal) { return reader.GetChar(ordinal); }
        public override long GetChars(int ordinal, long offset, char[] buffer, int bufferOffset, int length)
        {
            return reader.GetChars(ordinal, offset, buffer, bufferOffset, length);
        }
        public override string GetDataTypeName(int ordinal) { return reader.GetDataTypeName(ordinal); }
        public override DateTime GetDateTime(int ordinal) { return reader.GetDateTime(ordinal); }
        public override decimal GetDecimal(int ordinal) { return reader.GetDecimal(ordinal); }
        public override double GetDouble(int ordinal) { return reader.GetDouble(ordinal); }
        public override IEnumerator GetEnumerator() { return reader.GetEnumerator(); }
        public override Type GetFieldType(int ordinal) { return reader.GetFieldType(ordinal); }
        public override float GetFloat(int ordinal) { return reader.GetFloat(ordinal); }
        public override Guid GetGuid(int ordinal) { return reader.GetGuid(ordinal); }
        public override short GetInt16(int ordinal) { return reader.GetInt16(ordinal); }
        public override int GetInt32(int ordinal) { return reader.GetInt32(ordinal); }
        public override long GetInt64(int ordinal) { return reader.GetInt64(ordinal); }
        public override string GetName(int ordinal) { return reader.GetName(ordinal); }
        public override int GetOrdinal(string name) { return reader.GetOrdinal(name); }
        public override string GetString(int ordinal) { return reader.GetString(ordinal); }
        public override object GetValue(int ordinal) { return reader.GetValue(ordinal); }
        public override int GetValues(object[] values) { return reader.GetValues(values); }
        public override bool IsDBNull(int ordinal) { return reader.IsDBNull(ordinal); }
    }
}
