// Stand-in for the Oracle.DataAccess.Client types that 004's ServerEvents calls (Oracle.DataAccess is
// not served for net48). It hands every call on to MariaDB/MySQL through MySqlConnector:
// "DATA SOURCE=host[:port]/database;USER ID=..;PASSWORD=.." opens that server's database, ":name"
// placeholders become "@name", stored procedures and FROM DUAL run as they are, and a PL/SQL
// associative array (string[]) is bound as its values joined by ",". Only the called members.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace Oracle.DataAccess.Client
{
    public enum OracleDbType { Char, Date, Decimal, Int64, NVarchar2, Object, Varchar2 }

    public enum OracleCollectionType { None, PLSQLAssociativeArray }

    public class OracleConnection : IDisposable
    {
        internal readonly MySqlConnection Connection;

        public OracleConnection(string connectionString)
        {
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

        public void Open() { Connection.Open(); }

        public void Dispose() { Connection.Dispose(); }
    }

    public class OracleParameter
    {
        public string ParameterName { get; set; }
        public OracleDbType OracleDbType { get; set; }
        public object Value { get; set; }
        public int Size { get; set; }
        public OracleCollectionType CollectionType { get; set; }
        public ParameterDirection Direction { get; set; } = ParameterDirection.Input;

        internal MySqlParameter Handed;

        internal MySqlParameter HandOn()
        {
            MySqlDbType type = OracleDbType == OracleDbType.Date ? MySqlDbType.Date : OracleDbType == OracleDbType.Decimal ? MySqlDbType.Decimal
                : OracleDbType == OracleDbType.Int64 ? MySqlDbType.Int64 : MySqlDbType.VarChar;
            object value = Value is string[] ? string.Join(",", (string[])Value) : Value;
            return Handed = new MySqlParameter("@" + ParameterName, type) { Value = value ?? DBNull.Value, Size = Size, Direction = Direction };
        }
    }

    public class OracleParameterCollection : List<OracleParameter>
    {
        public OracleParameter Add(string name, OracleDbType type)
        {
            return Add(name, type, 0);
        }

        public OracleParameter Add(string name, OracleDbType type, int size)
        {
            var parameter = new OracleParameter { ParameterName = name, OracleDbType = type, Size = size };
            Add(parameter);
            return parameter;
        }
    }

    public class OracleCommand
    {
        public OracleConnection Connection { get; set; }
        public string CommandText { get; set; }
        public CommandType CommandType { get; set; } = CommandType.Text;
        public OracleParameterCollection Parameters { get; } = new OracleParameterCollection();

        /// <summary>LONG columns have no MySQL counterpart: kept and not used.</summary>
        public int InitialLONGFetchSize { get; set; }

        private MySqlCommand HandOn()
        {
            string text = CommandType == CommandType.Text ? Regex.Replace(CommandText, @"(?<![:\w]):(\w+)", "@$1") : CommandText;
            var command = new MySqlCommand(text, Connection.Connection) { CommandType = CommandType };
            foreach (OracleParameter parameter in Parameters) command.Parameters.Add(parameter.HandOn());
            return command;
        }

        public object ExecuteScalar()
        {
            using (MySqlCommand command = HandOn()) return command.ExecuteScalar();
        }

        public int ExecuteNonQuery()
        {
            using (MySqlCommand command = HandOn())
            {
                int count = command.ExecuteNonQuery();
                foreach (OracleParameter parameter in Parameters)
                    if (parameter.Direction != ParameterDirection.Input) parameter.Value = parameter.Handed.Value;
                return count;
            }
        }

        public OracleDataReader ExecuteReader()
        {
            return new OracleDataReader(HandOn().ExecuteReader());
        }
    }

    public class OracleDataReader
    {
        private readonly MySqlDataReader reader;

        internal OracleDataReader(MySqlDataReader reader) { this.reader = reader; }

        public object this[string name] { get { return reader[name]; } }

        public bool Read() { return reader.Read(); }

        public void Close() { reader.Close(); }
    }
}
