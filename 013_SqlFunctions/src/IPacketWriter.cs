/*
 * Callbacks for the start of an extraction and the start and end of a file, failure reports with
 * column index and type, and chunk writes that carry a storage handle and a long.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
  internal interface IPacketWriter {
    void OnExtractionStarted(string[] values, bool[] flags);
    void OnFileStarted(int i, bool[] jQNulls);
    void ReportFailure(String value, int colIndex, int type, String R, bool[] jQNulls);
    void WriteChunk(byte[] value, String storageHandle, long l, int type);
    void OnFileFinished(int parameterIndex);	
  }
}
