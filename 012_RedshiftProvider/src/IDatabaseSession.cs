/*
 * Declares a session contract for running commands and queries, binding parameters, reading and
 * inserting blobs, listing columns, opening cursors and managing a native handle.
 * SetBinaryParameter and SetTextParameter return nKa values, the same type that ExecuteInsert and
 * ExecuteQuery accept. ReleaseHandle takes an IntPtr, the type GetHandle returns.
 */
using System;
#pragma warning disable 1418

using EvdeFen.Sql;
using RedshiftProvider;

using System.Data.CData.Redshift;

namespace RedshiftProvider
{
  internal interface IDatabaseSession
  {
    /// <summary>
    /// ExecuteQuery has the same ten parameters in the same order, so a change to either signature
    /// means changing both implementers and callers.
    /// </summary>
    void ExecuteInsert(string command, int offset, int count, int flags, nJK column, nKa parameter, ObjectList values, string table, int timeout, string options);

    void SetCredentials(nHu credentials);

    void SelectDatabase(string database);

    nKa SetBinaryParameter(string name, byte[] value);

    nKa SetTextParameter(string name, string value);

    byte[] ReadBlob(string name);

    nJK[] GetColumns(string table);

    IntPtr GetHandle();

    int GetRowCount();

    string ResolveName(string schema, string name);

    bool IsOpen(string name);

    string GetErrorText(string code);

    nHt OpenCursor(string name, string query);

    string EncodeValue(string name, byte[] value);

    nHw CreateTransform(string name, byte[] data);

    void UpdateRecord(string table, string key, string value, int index);

    void InsertBlob(byte[] data, string table, string column, int index);

    void ExecuteQuery(string command, int offset, int count, int flags, nJK column, nKa parameter, ObjectList values, string table, int timeout, string options);

    void BindParameter(int index, byte[] value, string type);

    void CloseSession();

    void ReleaseHandle(IntPtr handle);

    string FormatRange(byte[] data, long offset, int start, int length, string format);
  }
}
