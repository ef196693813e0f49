/*
 * Exposes a result set as an ADO.NET DbDataReader. The constructor hands the result set, schema
 * table name and behavior flags to ResultSetDataReader, and almost every member forwards to that
 * base. Each name-based accessor resolves the column with GetOrdinal and then calls the ordinal
 * overload, so it reads the same value as the ordinal form. The reader adds getters for signed
 * bytes, unsigned integers and time spans. It also adds a big-decimal wrapper, CDataBigDecimal,
 * which reports the exponent, integer length, sign and scientific text of an underlying
 * NumericValue.
 */
using System;
using System.Data;
using EvdeFen.Sql;
using SqlFunctions;

namespace System.Data.CData.Snowflake
{
    public class SnowflakeDataReader : ResultSetDataReader
    {
        /// <summary>
        /// The constructor is internal, so readers are created only inside this assembly, and the
        /// behavior flags arrive as a plain int.
        /// </summary>
        internal SnowflakeDataReader(IResultSet results, string schemaTableName, int behavior) : base(results, schemaTableName, behavior)
        {
        }
        
        /// <summary>
        /// The finalizer calls Close so the base close logic still runs when a caller drops the
        /// reader without closing or disposing it; this happens on the finalizer thread.
        /// </summary>
        ~SnowflakeDataReader()
        {
            Close();
        }

        public override object this[int ordinal]
        {
            get
            {
                return this.GetValue(ordinal);
            }
        }

        /// <summary>
        /// The name is resolved on every access, so in a loop over many rows, calling GetOrdinal
        /// once and using the int indexer avoids the repeated lookup.
        /// </summary>
        public override object this[string name]
        {
            get
            {
                return this[GetOrdinal(name)];
            }
        }

        public override int Depth
        {
            get
            {
                return GetDepth();
            }
        }

        public override int FieldCount
        {
            get
            {
                return GetColumnCount();
            }
        }

        public override bool HasRows
        {
            get
            {
                return HasCurrentRow();
            }
        }

        public override bool IsClosed
        {
            get
            {
                return IsClosed2();
            }
        }

        public override int RecordsAffected
        {
            get
            {
                return GetRowsAffectedTotal();
            }
        }

        public override int VisibleFieldCount
        {
            get
            {
                return base.VisibleFieldCount;
            }
        }

        /// <summary>
        /// Subscriptions are kept in the base CloseHandler delegate, and nothing in this class
        /// raises it.
        /// </summary>
        public event EventHandler Closed
        {
            add
            {
                CloseHandler += value;
            }

            remove
            {
                CloseHandler -= value;
            }
        }

        public override bool Read()
        {
            return base.Read();
        }

        public override bool NextResult()
        {
            return base.NextResult();
        }

        public override DataTable GetSchemaTable()
        {
            return base.GetSchemaTable();
        }

        public override void Close()
        {
            base.Close();
        }

        public override string GetName(int ordinal)
        {
            return base.GetName(ordinal);
        }

        public override object GetValue(int ordinal)
        {
            return base.GetValue(ordinal);
        }

        /// <summary>
        /// Name overloads like this one are additions beyond DbDataReader, and each resolves the
        /// ordinal first and then delegates to the ordinal form.
        /// </summary>
        public object GetValue(string name)
        {
            return GetValue(GetOrdinal(name));
        }

        public override int GetValues(object[] values)
        {
            return base.GetValues(values);
        }

        public override bool IsDBNull(int ordinal)
        {
            return base.IsDBNull(ordinal);
        }

        public bool IsDBNull(string name)
        {
            return IsDBNull(GetOrdinal(name));
        }

        public override Type GetFieldType(int ordinal)
        {
            return base.GetFieldType(ordinal);
        }

        public Type GetFieldType(string name)
        {
            return GetFieldType(GetOrdinal(name));
        }

        public override string GetDataTypeName(int ordinal)
        {
            return base.GetDataTypeName(ordinal);
        }

        public string GetDataTypeName(string name)
        {
            return GetDataTypeName(GetOrdinal(name));
        }

        public override bool GetBoolean(int ordinal)
        {
            return base.GetBoolean(ordinal);
        }

        public bool GetBoolean(string name)
        {
            return GetBoolean(GetOrdinal(name));
        }

        public override byte GetByte(int ordinal)
        {
            return base.GetByte(ordinal);
        }

        public byte GetByte(string name)
        {
            return GetByte(GetOrdinal(name));
        }

        /// <summary>
        /// Reinterprets the base byte as signed: in the default unchecked context, 200 becomes -56,
        /// while values up to 127 are unchanged.
        /// </summary>
        public sbyte GetSByte(int ordinal)
        {
            return (sbyte) base.GetByte(ordinal);
        }

        public sbyte GetSByte(string name)
        {
            return (sbyte)GetByte(GetOrdinal(name));
        }

        public override char GetChar(int ordinal)
        {
            return base.GetChar(ordinal);
        }

        public char GetChar(string name)
        {
            return GetChar(GetOrdinal(name));
        }

        public override DateTime GetDateTime(int ordinal)
        {
            return base.GetDateTime(ordinal);
        }

        public DateTime GetDateTime(string name)
        {
            return GetDateTime(GetOrdinal(name));
        }

        /// <summary>
        /// DbDataReader has no GetTimeSpan to override, so this calls the base GetTimeSpan2 helper
        /// instead.
        /// </summary>
        public TimeSpan GetTimeSpan(int ordinal)
        {
            return GetTimeSpan2(ordinal);
        }

        public TimeSpan GetTimeSpan(string name)
        {
            return GetTimeSpan2(GetOrdinal(name));
        }

        public override decimal GetDecimal(int ordinal)
        {
            return base.GetDecimal(ordinal);
        }

        public decimal GetDecimal(string name)
        {
            return GetDecimal(GetOrdinal(name));
        }

        public override double GetDouble(int ordinal)
        {
            return base.GetDouble(ordinal);
        }

        public double GetDouble(string name)
        {
            return GetDouble(GetOrdinal(name));
        }

        public override float GetFloat(int ordinal)
        {
            return base.GetFloat(ordinal);
        }

        public float GetFloat(string name)
        {
            return GetFloat(GetOrdinal(name));
        }

        public override Guid GetGuid(int ordinal)
        {
            return base.GetGuid(ordinal);
        }

        public Guid GetGuid(string name)
        {
            return GetGuid(GetOrdinal(name));
        }

        public override Int16 GetInt16(int ordinal)
        {
            return base.GetInt16(ordinal);
        }

        public Int16 GetInt16(string name)
        {
            return GetInt16(GetOrdinal(name));
        }

        public override Int32 GetInt32(int ordinal)
        {
            return base.GetInt32(ordinal);
        }

        public Int32 GetInt32(string name)
        {
            return GetInt32(GetOrdinal(name));
        }

        public override Int64 GetInt64(int ordinal)
        {
            return base.GetInt64(ordinal);
        }

        public Int64 GetInt64(string name)
        {
            return GetInt64(GetOrdinal(name));
        }

        /// <summary>
        /// Reinterprets the signed base value bit for bit in the default unchecked context, so a
        /// stored -1 returns 65535, while values from 0 to 32767 come back unchanged.
        /// </summary>
        public ushort GetUInt16(int ordinal)
        {
            return (ushort)base.GetInt16(ordinal);
        }

        public ushort GetUInt16(string name)
        {
            return (ushort)GetInt16(GetOrdinal(name));
        }

        /// <summary>
        /// The same reinterpretation applies to 32-bit values, so -1 becomes 4294967295.
        /// </summary>
        public uint GetUInt32(int ordinal)
        {
            return (uint)base.GetInt32(ordinal);
        }

        public uint GetUInt32(string name)
        {
            return (uint)GetInt32(GetOrdinal(name));
        }

        /// <summary>
        /// For 64-bit values, -1 becomes 18446744073709551615, so negative database values come
        /// back as very large numbers.
        /// </summary>
        public ulong GetUInt64(int ordinal)
        {
            return (ulong)base.GetInt64(ordinal);
        }

        public ulong GetUInt64(string name)
        {
            return (ulong)GetInt64(GetOrdinal(name));
        }

        public override string GetString(int ordinal)
        {
            return base.GetString(ordinal);
        }

        public string GetString(string name)
        {
            return GetString(GetOrdinal(name));
        }

        public override int GetOrdinal(string name)
        {
            return base.GetOrdinal(name);
        }

        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
        {
            return base.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
        }

        public long GetBytes(string name, long dataOffset, byte[] buffer, int bufferOffset, int length)
        {
            return GetBytes(GetOrdinal(name), dataOffset, buffer, bufferOffset, length);
        }

        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
        {
            return base.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);
        }

        public long GetChars(string name, long dataOffset, char[] buffer, int bufferOffset, int length)
        {
            return GetChars(GetOrdinal(name), dataOffset, buffer, bufferOffset, length);
        }

        /// <summary>
        /// Each call wraps whatever GetCustomValue returns for the column in a new CDataBigDecimal.
        /// The wrapper's constructor is internal, so callers outside this assembly cannot build one
        /// themselves.
        /// </summary>
        public CDataBigDecimal GetBigDecimal(int ordinal)
        {
            return new CDataBigDecimal(GetCustomValue(ordinal));
        }

        public CDataBigDecimal GetBigDecimal(string name)
        {
            return GetBigDecimal(GetOrdinal(name));
        }
    }

    /// <summary>
    /// Read-only view over a NumericValue. Every method forwards to the wrapped value, so a null
    /// value makes each call throw NullReferenceException.
    /// </summary>
    public class CDataBigDecimal
    {
        private NumericValue _bigDecimal = null;
        internal CDataBigDecimal(NumericValue bigDecimal)
        {
            _bigDecimal = bigDecimal;
        }

        /// <summary>
        /// Returns the exponent reported by the wrapped value as the scale.
        /// </summary>
        public int GetScale()
        {
            return _bigDecimal.GetExponent();
        }

        /// <summary>
        /// Returns the length of the integer part, as reported by the wrapped value, as the
        /// precision.
        /// </summary>
        public int GetPrecision()
        {
            return _bigDecimal.GetIntegerLength();
        }

        public bool IsPositive()
        {
            return _bigDecimal.IsPositive();
        }

        /// <summary>
        /// The text comes from ToScientificString, so it is in the wrapped value's scientific form
        /// rather than a plain decimal rendering.
        /// </summary>
        public override string ToString()
        {
            return _bigDecimal.ToScientificString();
        }
    }
}
