/*
 * Service callbacks: operation begin, progress and error, state changes, items, labels, owners,
 * detailed and summary events, chunks with name, type, path and flags, method names, notes,
 * blocks, and Seek by position. Most match IClientEvents members in parameter shape.
 */
using System;

namespace SqlFunctions {
  internal interface IServiceSink {
    void OnOperationBegin(String first, String second, String third, String fourth, String fifth);
    void OnProgress(int code, String text);
    void OnError(int code, String text);
    void OnStateChanged(int state);
    void OnItem(int index, String text);
    void OnLabel(String name, String value);
    void OnDetailedEvent(String name, String path, long size, String first, String second, String third, String fourth, String fifth);
    void OnSummaryEvent(int code, String first, String second, int count, String third, String fourth, String fifth);
    void SetOwner(String name, String value);
    void OnChunk(byte[] data, String name, String type, String path, bool[] flags);
    void OnMethod(String name);
    void Seek(int position);
    void OnNote(String name, int index, String text);  
    void OnBlock(int index, long position, int length, byte[] data);
  }
}
