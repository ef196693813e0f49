/*
 * Void record callbacks keyed by code, name or index: status text, named integers and triples,
 * indexed text and values, and headers. Others take flag arrays, column metadata with a flag, file
 * metadata with bytes and flags, or bare text, code and index, and WriteBytes takes a byte range.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace SqlFunctions {
  internal interface IRecordWriter {
  void OnStatusText(int code, String text);
  void OnNamedInt(String name, int value, String text);
  void OnIndexedText(int index, String text);
  void OnIndexedValue(int index, String value);
  void OnHeader(String name, String value);
  void OnTripleText(int index, String first, String second);
  void OnFlagArray(String name, bool[] flags);
  void OnColumnMetadata(String catalog, String schema, String table, String column, String type, bool flag);
  void OnFileMetadata(byte[] data, String catalog, String schema, String table, bool[] flags);
  void OnText(string text);
  void OnCode(int code);
  void OnIndex(int index);
  void OnNamedTriple(String name, int index, String text);
  void WriteBytes(int i, byte[] x, int off, int len);
  }
}
