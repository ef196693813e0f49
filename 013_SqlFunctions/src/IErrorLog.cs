/*
 * Logs an Exception or a message, and logs a message built from two strings.
 */
using System;

using EvdeFen.Sql;

namespace SqlFunctions {
  internal interface IErrorLog {
    void LogError(Exception e);
    void LogError(String message);
    void LogMessage(string filepath, string schemaName);
  }
}
