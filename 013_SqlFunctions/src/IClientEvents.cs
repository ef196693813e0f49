/*
 * Extends IFileUploader with client callbacks: progress and error reports with a code and text,
 * labels and owners as name-value pairs, and received blocks with index, position and length. It
 * adds recorded items, notes, changes of state and code, and summary, detailed and operation-begin
 * events that carry up to eight values.
 */
using System;

namespace SqlFunctions {
  internal interface IClientEvents : IFileUploader { 
    void OnProgressUpdate(int code, String text);
    void OnErrorReported(int code, String text);
    void OnLabelAssigned(String name, String value);
    void OnBlockReceived(int index, long position, int length, byte[] data);  
    void OnItemRecorded(int index, String text);
    void SetCode(int code);
    void OnStateChanged(int state);
    void OnNoteAdded(String name, int index, String text);
    void SetOwner(String name, String value);
    void OnSummaryEvent(int code, String first, String second, int count, String third, String fourth, String fifth);
    void OnDetailedEvent(String name, String path, long size, String first, String second, String third, String fourth, String fifth);
    void OnOperationBegin(String first, String second, String third, String fourth, String fifth);
  }
}
