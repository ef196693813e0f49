/*
 * Matches IArchiveCallback member for member in shape, with Skip taking the place of Reserve.
 */
using System;

namespace SqlFunctions {
  internal interface IProcessorEvents {
    void OnBitsEvent(int index, bool[] flags);
    void Skip(int count);
    void OnRecordEvent(String name, int first, int second, String text, bool[] flags);
    void OnListEvent(String[] values, bool[] flags);
    void OnBlockEvent(byte[] data, String name, long size, int type); 
  }
}
