/*
 * Info and warning logging, plus callbacks for an array index with text, a key start, a text block
 * and a token.
 */
using System;

using EvdeFen.Sql;

namespace SqlFunctions {
  internal interface ILogWriter {
    void LogInfo(String message);
    void LogWarning(String message);
    void OnArrayIndex(int index, String text);
    void OnKeyStart(String key);
    void OnTextBlock(String text);
    void ProcessToken(String token);
  }
}
