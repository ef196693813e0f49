using System;
using System.Data;
using System.Collections.Generic;
using MongoDbProvider;
using System.Data.Common;
using System.Security.Permissions;
using EvdeFen.Sql;

namespace System.Data.CData.MongoDB {
  /// <summary>
  /// Represents the results of the execution a <see cref="MongoDBCommand"/>  
  /// </summary>
  /// <remarks>
  /// The <see cref="MongoDBDataReader" /> class provides a means of reading a forward-only stream of rows from a MongoDB database. This class cannot be directly instantiated.
  /// </remarks>
  public class MongoDBDataReader : DataReaderBase2 {

    #region CSharpMethodDeclarations
    /// <summary>
    /// Created only by the provider from a result set; behavior holds the command behavior flags.
    /// </summary>
    internal MongoDBDataReader(global::EvdeFen.Sql.IResultSet results, string schemaTableName, Int32 behavior) : base(results, schemaTableName, behavior) { }
    #endregion

    /// <summary>
    /// Destructor
    /// </summary>
    ~MongoDBDataReader() {
      Close();
    }

    #region Events 

    /// <summary>
    /// Event that is fired when the <see cref="MongoDBDataReader"/> closes.
    /// </summary>
    public event EventHandler Closed {
      add { ReaderClosed += value; }
      remove { ReaderClosed -= value; }
    }

    #endregion Events 

    /// <summary>
    /// Gets the value of the column.
    /// </summary>
    /// <value>The value of the column.</value>
    public override System.Object this[System.Int32 ordinal] {
      get { return base.GetValue(ordinal); }
    }

    /// <summary>
    /// Gets the value of the column by name.
    /// </summary>
    /// <value>The value of the column.</value>  
    public override System.Object this[System.String name] {
      // Name lookups go through GetOrdinal, so an unknown name fails there before any value is
      // read.
      get { return this[base.GetOrdinal(name)]; }
    }

    /// <summary>
    /// The depth of nesting for the current row.
    /// </summary>
    public override int Depth {
      get { return GetDepth(); }
    }

    /// <summary>
    /// The number of columns in the current row.
    /// </summary>
    public override int FieldCount {
      get { return GetFieldCount(); }
    }

    /// <summary>
    /// ADO.NET defined property: defines if Reader has Rows.
    /// </summary>
    /// <value>Returns "True" if rows exist in the IDataReader.", otherwise false.</value>
    public override bool HasRows {
      get { return GetHasRows(); }
    }

    /// <summary>
    /// ADO.NET defined property: defines if Reader is closed.
    /// </summary>
    public override bool IsClosed {
      get { return GetIsClosed(); }
    }

    public override int RecordsAffected {
      get { return GetRecordsAffected(); }
    }

    public override int VisibleFieldCount {
      get { return base.VisibleFieldCount; }
    }

    /// <summary>
    /// ADO.NET defined method: advances the reader to the next record in a result set.
    /// </summary>
    public override Boolean Read() {
      return base.Read();
    }

    public override Boolean NextResult() {
      return base.NextResult();
    }

    public override DataTable GetSchemaTable() {
      return base.GetSchemaTable();
    }

    public override void Close() {
      base.Close();
    }

    public override String GetName(Int32 ordinal) {
      return base.GetName(ordinal);
    }

    public override Object GetValue(Int32 ordinal) {
      return base.GetValue(ordinal);
    }

    public new Object GetValue(String name) {
      return GetValue(GetOrdinal(name));
    }

    public override Int32 GetValues(Object[] values) {
      return base.GetValues(values);
    }

    public override Boolean IsDBNull(Int32 ordinal) {
      return base.IsDBNull(ordinal);
    }

    /// <summary>
    /// Gets a value indicating whether the column contains non-existent or missing values.
    /// </summary>
    /// <param name="name">The column name.</param>
    /// <returns>true if the value is DBNull; otherwise false.</returns>
    public new Boolean IsDBNull(String name) {
      return IsDBNull(GetOrdinal(name));
    }

    /// <summary>
    /// Gets the Type information corresponding to the type of Object that would be returned from GetValue.
    /// </summary>
    /// <param name="ordinal">The index of the field to find.</param>
    /// <returns>
    /// The Type information corresponding to the type of Object that would be returned from GetValue.
    /// </returns>
    public override Type GetFieldType(Int32 ordinal) {
      return base.GetFieldType(ordinal);
    }

    /// <summary>
    /// Gets the Type information corresponding to the type of Object that would be returned from GetValue.
    /// </summary>
    /// <param name="name">The column name.</param>
    /// <returns>The Type information corresponding to the type of Object that would be returned from GetValue.</returns>
    public new Type GetFieldType(String name) {
      return GetFieldType(GetOrdinal(name));
    }

    /// <summary>
    /// Gets the data type information for the specified field.
    /// </summary>
    /// <param name="ordinal">The index of the field to find.</param>
    /// <returns> The data type information for the specified field.</returns>
    public override String GetDataTypeName(Int32 ordinal) {
      return base.GetDataTypeName(ordinal);
    }

    /// <summary>
    /// Gets the data type information for the specified field.
    /// </summary>
    public new String GetDataTypeName(String name) {
      return GetDataTypeName(GetOrdinal(name));
    }
    #region Getter Methods

    /// <summary>
    /// Gets the column with the specified name.
    /// </summary>
    /// <param name="ordinal">The zero-based column ordinal.</param>
    /// <returns>The value of the specified column in its native format.</returns> 
    public override Boolean GetBoolean(Int32 ordinal) {
      return base.GetBoolean(ordinal);
    }

    /// <summary>
    /// Gets the column with the specified name.
    /// </summary>
    /// <param name="name">The column name.</param>
    /// <returns>The value of the specified column in its native format.</returns>
    public new Boolean GetBoolean(String name) {
      return GetBoolean(GetOrdinal(name));
    }

    /// <summary>
    /// Gets the column with the specified name.
    /// </summary>
    /// <param name="ordinal">The zero-based column ordinal.</param>
    /// <returns>The value of the specified column in its native format.</returns>
    public override Byte GetByte(Int32 ordinal) {
      return base.GetByte(ordinal);
    }

    /// <summary>
    /// Gets the column with the specified name.
    /// </summary>
    /// <param name="name">The column name.</param>
    /// <returns>The value of the specified column in its native format.</returns>
    public new Byte GetByte(String name) {
      return GetByte(GetOrdinal(name));
    }

    /// <summary>
    /// Gets the column with the specified name.
    /// </summary>
    /// <param name="ordinal">The zero-based column ordinal.</param>
    /// <returns>The value of the specified column in its native format.</returns>
    public SByte GetSByte(Int32 ordinal) {
      return (SByte)base.GetByte(ordinal);
    }

    /// <summary>
    /// Gets the column with the specified name.
    /// </summary>
    /// <param name="name">The column name.</param>
    /// <returns>The value of the specified column in its native format.</returns>
    public SByte GetSByte(String name) {
      return (SByte)GetByte(GetOrdinal(name));
    }

    /// <summary>
    /// Gets the column with the specified name.
    /// </summary>
    /// <param name="ordinal">The zero-based column ordinal.</param>
    /// <returns>The value of the specified column in its native format.</returns>
    public override Char GetChar(Int32 ordinal) {
      return base.GetChar(ordinal);
    }

    /// <summary>
    /// Gets the column with the specified name.
    /// </summary>
    /// <param name="name">The column name.</param>
    /// <returns>The value of the specified column in its native format.</returns>
    public new Char GetChar(String name) {
      return GetChar(GetOrdinal(name));
    }

    /// <summary>
    /// Gets the column with the specified name.
    /// </summary>
    /// <param name="ordinal">The zero-based column ordinal.</param>
    /// <returns>The value of the specified column in its native format.</returns>
    public override DateTime GetDateTime(Int32 ordinal) {
      return base.GetDateTime(ordinal);
    }

    /// <summary>
    /// Gets the column with the specified name.
    /// </summary>
    /// <param name="name">The column name.</param>
    /// <returns>The value of the specified column in its native format.</returns>
    public new DateTime GetDateTime(String name) {
      return GetDateTime(GetOrdinal(name));
    }

    /// <summary>
    /// Gets the column with the specified name.
    /// </summary>
    /// <param name="ordinal">The zero-based column ordinal.</param>
    /// <returns>The value of the specified column in its native format.</returns>
    public TimeSpan GetTimeSpan(Int32 ordinal) {
      return GetTimeSpanValue(ordinal);
    }

    /// <summary>
    /// Gets the column with the specified name.
    /// </summary>
    /// <param name="name">The column name.</param>
    /// <returns>The value of the specified column in its native format.</returns>
    public TimeSpan GetTimeSpan(String name) {
      return GetTimeSpanValue(GetOrdinal(name));
    }

    /// <summary>
    /// Gets the column with the specified name.
    /// </summary>
    /// <param name="ordinal">The zero-based column ordinal.</param>
    /// <returns>The value of the specified column in its native format.</returns>
    public override Decimal GetDecimal(Int32 ordinal) {
      return base.GetDecimal(ordinal);
    }

    /// <summary>
    /// Gets the column with the specified name.
    /// </summary>
    /// <param name="name">The column name.</param>
    /// <returns>The value of the specified column in its native format.</returns>
    public new Decimal GetDecimal(String name) {
      return GetDecimal(GetOrdinal(name));
    }

    /// <summary>
    /// Gets the column with the specified name.
    /// </summary>
    /// <param name="ordinal">The zero-based column ordinal.</param>
    /// <returns>The value of the specified column in its native format.</returns>
    public override Double GetDouble(Int32 ordinal) {
      return base.GetDouble(ordinal);
    }

    /// <summary>
    /// Gets the column with the specified name.
    /// </summary>
    /// <param name="name">The column name.</param>
    /// <returns>The value of the specified column in its native format.</returns>
    public new Double GetDouble(String name) {
      return GetDouble(GetOrdinal(name));
    }

    /// <summary>
    /// Gets the column with the specified name.
    /// </summary>
    /// <param name="ordinal">The zero-based column ordinal.</param>
    /// <returns>The value of the specified column in its native format.</returns>
    public override Single GetFloat(Int32 ordinal) {
      return base.GetFloat(ordinal);
    }

    /// <summary>
    /// Gets the column with the specified name.
    /// </summary>
    /// <param name="name">The column name.</param>
    /// <returns>The value of the specified column in its native format.</returns>
    public new Single GetFloat(String name) {
      return GetFloat(GetOrdinal(name));
    }

    /// <summary>
    /// Gets the column with the specified name.
    /// </summary>
    /// <param name="ordinal">The zero-based column ordinal.</param>
    /// <returns>The value of the specified column in its native format.</returns>
    public override System.Guid GetGuid(Int32 ordinal) {
      return base.GetGuid(ordinal);
    }

    /// <summary>
    /// Gets the column with the specified name.
    /// </summary>
    /// <param name="name">The column name.</param>
    /// <returns>The value of the specified column in its native format.</returns>
    public new Guid GetGuid(String name) {
      return GetGuid(GetOrdinal(name));
    }

    /// <summary>
    /// Gets the column with the specified name.
    /// </summary>
    /// <param name="ordinal">The zero-based column ordinal.</param>
    /// <returns>The value of the specified column in its native format.</returns>
    public override Int16 GetInt16(Int32 ordinal) {
      return base.GetInt16(ordinal);
    }

    /// <summary>
    /// Gets the column with the specified name.
    /// </summary>
    /// <param name="name">The column name.</param>
    /// <returns>The value of the specified column in its native format.</returns>
    public new Int16 GetInt16(String name) {
      return GetInt16(GetOrdinal(name));
    }

    /// <summary>
    /// Gets the column with the specified name.
    /// </summary>
    /// <param name="ordinal">The zero-based column ordinal.</param>
    /// <returns>The value of the specified column in its native format.</returns>
    public override Int32 GetInt32(Int32 ordinal) {
      return base.GetInt32(ordinal);
    }

    /// <summary>
    /// Gets the column with the specified name.
    /// </summary>
    /// <param name="name">The column name.</param>
    /// <returns>The value of the specified column in its native format.</returns>
    public new Int32 GetInt32(String name) {
      return GetInt32(GetOrdinal(name));
    }

    /// <summary>
    /// Gets the column with the specified name.
    /// </summary>
    /// <param name="ordinal">The zero-based column ordinal.</param>
    /// <returns>The value of the specified column in its native format.</returns>
    public override Int64 GetInt64(Int32 ordinal) {
      return base.GetInt64(ordinal);
    }

    /// <summary>
    /// Gets the column with the specified name.
    /// </summary>
    /// <param name="name">The column name.</param>
    /// <returns>The value of the specified column in its native format.</returns>
    public new Int64 GetInt64(String name) {
      return GetInt64(GetOrdinal(name));
    }

    /// <summary>
    /// Gets the column with the specified name.
    /// </summary>
    /// <param name="ordinal">The zero-based column ordinal.</param>
    /// <returns>The value of the specified column in its native format.</returns>
    public UInt16 GetUInt16(Int32 ordinal) {
      return (UInt16)base.GetInt16(ordinal);
    }

    /// <summary>
    /// Gets the column with the specified name.
    /// </summary>
    /// <param name="name">The column name.</param>
    /// <returns>The value of the specified column in its native format.</returns>
    public UInt16 GetUInt16(String name) {
      return (UInt16)GetInt16(GetOrdinal(name));
    }

    /// <summary>
    /// Gets the column with the specified name.
    /// </summary>
    /// <param name="ordinal">The zero-based column ordinal.</param>
    /// <returns>The value of the specified column in its native format.</returns>
    public UInt32 GetUInt32(Int32 ordinal) {
      return (UInt32)base.GetInt32(ordinal);
    }

    /// <summary>
    /// Gets the column with the specified name.
    /// </summary>
    /// <param name="name">The column name.</param>
    /// <returns>The value of the specified column in its native format.</returns>
    public UInt32 GetUInt32(String name) {
      return (UInt32)GetInt32(GetOrdinal(name));
    }

    /// <summary>
    /// Gets the column with the specified name.
    /// </summary>
    /// <param name="ordinal">The zero-based column ordinal.</param>
    /// <returns>The value of the specified column in its native format.</returns>
    public UInt64 GetUInt64(Int32 ordinal) {
      return (UInt64)base.GetInt64(ordinal);
    }

    /// <summary>
    /// Gets the column with the specified name.
    /// </summary>
    /// <param name="name">The column name.</param>
    /// <returns>The value of the specified column in its native format.</returns>
    public UInt64 GetUInt64(String name) {
      return (UInt64)GetInt64(GetOrdinal(name));
    }

    /// <summary>
    /// Gets the column with the specified name.
    /// </summary>
    /// <param name="ordinal">The zero-based column ordinal.</param>
    /// <returns>The value of the specified column in its native format.</returns>
    public override String GetString(Int32 ordinal) {
      return base.GetString(ordinal);
    }

    /// <summary>
    /// Gets the column with the specified name.
    /// </summary>
    /// <param name="name">The column name.</param>
    /// <returns>The value of the specified column in its native format.</returns>
    public new String GetString(String name) {
      return GetString(GetOrdinal(name));
    }

    /// <summary>
    /// Gets the column ordinal given the name of the column.
    /// </summary>
    /// <param name="name">The column name.</param>
    /// <returns>The zero-based column ordinal.</returns>
    public override Int32 GetOrdinal(String name) {
      return base.GetOrdinal(name);
    }

    public override Int64 GetBytes(Int32 ordinal, Int64 dataOffset, Byte[] buffer, Int32 bufferOffset, Int32 length) {
      return base.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
    }

    /// <summary>
    /// Gets the column byte value with the specified name.
    /// </summary>
    /// <param name="name">The column name.</param>
    /// <returns>The value of the specified column in its native format.</returns>
    public Int64 GetBytes(String name, Int64 dataOffset, Byte[] buffer, Int32 bufferOffset, Int32 length) {
      return GetBytes(GetOrdinal(name), dataOffset, buffer, bufferOffset, length);
    }

    public override Int64 GetChars(Int32 ordinal, Int64 dataOffset, Char[] buffer, Int32 bufferOffset, Int32 length) {
      return base.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);
    }

    public Int64 GetChars(String name, Int64 dataOffset, Char[] buffer, Int32 bufferOffset, Int32 length) {
      return GetChars(GetOrdinal(name), dataOffset, buffer, bufferOffset, length);
    }
    #endregion

    /// <summary>
    /// Gets the column with the specified name.
    /// </summary>
    /// <param name="ordinal">The zero-based column ordinal.</param>
    /// <returns>The value of the specified column in its native format.</returns>
    public CDataBigDecimal GetBigDecimal(Int32 ordinal) {
      return new CDataBigDecimal(GetScientificNumber(ordinal));
    }

    /// <summary>
    /// Gets the column with the specified name.
    /// </summary>
    /// <param name="name">The column name.</param>
    /// <returns>The value of the specified column in its native format.</returns>
    public CDataBigDecimal GetBigDecimal(String name) {
      return GetBigDecimal(GetOrdinal(name));
    }
    
    /// <summary>
    /// Gets the warnings raised while reading.
    /// </summary>
    public override List<global::EvdeFen.Sql.SQLWarning> GetWarnings() {
      return base.GetWarnings();
    }

    /// <summary>
    /// Clears the warnings.
    /// </summary>
    public override void ClearWarnings() {
      base.ClearWarnings();
    }
  }

  /// <summary>
  /// Read-only view of a large decimal value read from a column.
  /// </summary>
  public class CDataBigDecimal {
    private ScientificNumber _bigDecimal;
    internal CDataBigDecimal(ScientificNumber bigDecimal) {
      _bigDecimal = bigDecimal;
    }

    /// <summary>
    /// The scale is the stored exponent of the number.
    /// </summary>
    public int GetScale() {
      return _bigDecimal.GetExponent();
    }
    
    /// <summary>
    /// Precision here counts the digits before and after the decimal point.
    /// </summary>
    public int GetPrecision() {
      return _bigDecimal.GetIntegerDigitCount();
    }

    public bool IsPositive() {
      return _bigDecimal.IsPositive();
    }

    /// <summary>
    /// Gives the full text of the number, with no rounding to Decimal.
    /// </summary>
    public override string ToString() {
      return _bigDecimal.FormatNumber();
    }
  }
}
