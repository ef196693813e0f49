/*
 * Void notifications for renames, closing, warnings, coded reports, string arrays, cancel, commit
 * and rollback, and for status and schema as name-value pairs.
 */
using System;

namespace SqlFunctions {
  internal interface IConfigurable {
    void Rename(String name);
    void OnClosing(String name);
    void OnWarning(String text);
    void Report(int code, String text);
    void OnArrayEvent(String name, String[] values);
    void OnCancelled(String name);
    void OnCommitted(String name);
    void OnRolledBack(String name);
    void OnStatus(String name, String value); 
    /// <summary>
    /// OnNotice and OnRecord share one shape: a name, two strings and a flag.
    /// </summary>
    void OnNotice(String name, String first, String second, bool flag); 
    void OnRecord(String name, String first, String second, bool flag); 
    void OnSchema(String name, String value);
  }
}
