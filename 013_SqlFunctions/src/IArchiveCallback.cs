/*
 * Callbacks for byte blocks with size and type, string lists with flags, table records and flag
 * sets, plus a Reserve call that takes a count.
 */
using System;

#pragma warning disable 0169

namespace SqlFunctions {
  internal interface IArchiveCallback {
    void OnBlockEvent(byte[] decodedData, String mime, long size, int type);

    void OnListEvent(String[] values, bool[] flags);
    
    void OnRecordEvent(String tableName, int newNodes, int size, String cursor, bool[] jQNulls);
    
    void OnBitsEvent(int user, bool[] flags);
    
    void Reserve(int value);
  }
}
