/*
 * Entry notifications that carry one name, two names, a code with text, or a name with a string
 * array, along with Open and Close methods that each take a name.
 */
using System;

#pragma warning disable 0169

namespace SqlFunctions {
  internal interface IArchiveEvents {
    void Open(String name);
    void OnEntryRemoved(String name);
    /// <summary>
    /// Same parameters as OnEntryReplaced: a name, two strings and a flag.
    /// </summary>
    void OnEntryRenamed(String name, String first, String second, bool flag);
    void OnEntryAccessed(String name);
    void OnEntryStatus(int code, String text);
    void OnEntryList(String name, String[] values);
    void OnEntryOpened(String name);
    void OnEntryFlushed(String name);
    void OnEntryDeleted(String name);
    void OnEntryCopied(String name, String value);
    void OnEntryReplaced(String name, String first, String second, bool flag);
    void Touch(String name, String value);
    void Close(String name);
  }
}
