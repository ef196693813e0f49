/*
 * Two LogMessage overloads, one for text and one for an Exception, each with an integer level.
 */
using System;

namespace SqlFunctions {
  internal interface IErrorReporter {
    void LogMessage(String message, int level);
    void LogMessage(Exception error, int level);
  }
}
