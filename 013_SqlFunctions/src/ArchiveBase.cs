/*
 * Void notifications that carry an entry name, a pair of names, a status code with text, or a name
 * with a string array, so an implementer hears of entry events and returns nothing.
 */
using System;

#pragma warning disable 0169
namespace SqlFunctions {
  internal interface ArchiveBase {
    void Open(String name);
    void OnEntryRemoved(String name);
    void OnEntryAccessed(String name);
    void OnEntryOpened(String name);
    void Expire(String name);
    void OnEntryFlushed(String label);
    void OnEntryDeleted(String key);
    void Touch(String alias, String name); 
    void OnEntryCopied(String alias, String name); 
    void OnEntryStatus(int code, String text);
    void OnEntryList(String name, String[] values);
    /// <summary>
    /// OnEntryRenamed and OnEntryReplaced share one shape: a name, two strings and a flag.
    /// </summary>
    void OnEntryRenamed(String name, String first, String second, bool flag); 
    void OnEntryReplaced(String name, String first, String second, bool flag); 
  }
}
