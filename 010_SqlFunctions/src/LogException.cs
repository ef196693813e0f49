/*
 * Exception that carries the name of the failing source and a combined message. The first two
 * constructors build the full message as source, " -- ", message, with a null source giving an
 * empty prefix: source "Parser" and message "bad token" give "Parser -- bad token". The third
 * constructor takes the full text directly.
 */
using System;

namespace SqlFunctions {
  internal class LogException : Exception {
    private string source;
    private string fullMessage;
    public LogException(string errorSource, string message) : base(message) {
      source = errorSource;
      fullMessage = (errorSource == null ? "" : errorSource) + " -- " + message;
    }
    public LogException(string errorSource, string message, Exception inner) : base(message, inner) {
      source = errorSource;
      fullMessage = (errorSource == null ? "" : errorSource) + " -- " + message;
    }
    public LogException(string errorSource, string message, string full) : base(message) {
      source = errorSource;
      fullMessage = full;
    }
    public string GetBaseMessage() {
      string result = Message;
      return result;
    }
    public string GetFullMessage() {
      string result = fullMessage;
      return result;
    }
    public void SetFullMessage(string value) {
      fullMessage = value;
    }
    public string GetSource() {
      string result = source;
      return result;
    }
  }
}
