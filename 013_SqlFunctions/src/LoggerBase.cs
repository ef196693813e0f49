/*
 * Filters messages by a severity ceiling and sends them to a named Logger, which is either
 * acquired with file output or looked up as already registered. Text, byte dumps and exceptions
 * all end in the virtual four-argument Log, which checks the level, prefixes the category and
 * swallows any failure. Byte ranges are written as hex and logged in chunks.
 */
using System;

using EvdeFen.Sql;

namespace SqlFunctions {
  internal class LoggerBase : ILogger {
    /// <summary>
    /// Highest severity still written; any numerically greater severity is dropped.
    /// </summary>
    private int level;
    private string logName = null;
    private string header = null;
    internal bool UseFile = false;

    public LoggerBase(string logName, int level) {
      this.logName = logName;
      this.level = level;
    }

    private static char[] HexDigits = {
      '0','1','2','3','4','5','6','7','8','9','A','B','C','D','E','F'
    };

    public void Log(int severity, string category, string message) {
      Log(severity, category, message, null);
    }

    public void Log(int severity, string category, byte[] data) {
      Log(severity, category, data, 0, data.Length);
    }

    /// <summary>
    /// Writes data[offset..end) as hex pairs with end exclusive, e.g. byte 0x3C becomes "3C ", with
    /// a line break after every 16 bytes.
    /// </summary>
    public void Log(int severity, string category, byte[] data, int offset, int end) {
      if(severity > level) {
        return;
      }

      TextBuilder builder = new TextBuilder();
      builder.uS("\r\n");

      bool first = true;
      string label = category;
      for(int index = offset; index < end; ) {
        int count = 1;
        // count starts at 1 and the loop stops once it passes 0x1000, so a chunk holds at most
        // 4096 bytes: 10000 bytes log as 4096, 4096 and 1808.
        while(index < end && count <= 0x1000) {
          byte value = data[index];
          builder.uS(HexDigits[(value >> 4) & 0xF]);
          builder.uS(HexDigits[value & 0xF]);
          builder.uS(" ");
          if(count % 16 == 0) {
            builder.uS("\r\n");
          }
          ++index;
          ++count;
        }
        // Each chunk after the first is labeled with the category plus " (Continued)".
        Log(severity, label, builder.ToString());
        builder.U(0);

        builder.uS("\r\n");
        if(first) {
          label = category + " (Continued)";
        }
        first = false;
      }
    }

    /// <summary>
    /// The category is joined to the message with no separator, and any exception from lookup or
    /// writing is caught, so logging never throws to the caller.
    /// </summary>
    public virtual void Log(int severity, string category, string message, string[] args) {
      if (severity <= level) {
        try
        {
          if (logName != null) {
            Logger target;
            if(UseFile) {
              target = Logger.Acquire(logName, level, header);
            }
            else {
              target = Logger.Find(logName);
            }
            string text = category == null ? message : category + message;
            target.LogFormat(severity, text, args);
          }
        }
        catch(Exception) {
          // log nothing 
        }
      }
    }

    public void LogException(int severity, string category, Exception exception) {
      if(severity > level) {
        return;
      }
      if(exception == null) {
        return;
      }
      string typeName = exception.GetType().FullName;
      this.Log(severity, category, ExceptionFormatter.L(exception) + "\r\n" + typeName + "\r\n" + this.GetStackTraces(exception));
    }

    public void Subscribe(ILineWriter writer) {
      Logger target = Logger.Find(logName);
      if(target != null) {
        target.SetListener(writer);
      }
    }

    public void Close() {
      Logger.Release(logName);
    }

    /// <summary>
    /// Stack trace of the exception, then of each inner exception, outermost first.
    /// </summary>
    private string GetStackTraces(Exception exception) {
      TextBuilder builder = new TextBuilder();
      while(exception != null) {
        builder.TH(0, exception.StackTrace);
        exception = exception.InnerException;
      }
      string result = builder.ToString();
      return result;
    }
  }
}
