/*
 * Holds one queued log line with its level; LogSink adds these to its queue and LogWriter reads
 * them back.
 */
namespace SqlFunctions {
  internal struct LogEntry {
    private string text;
    private int level;
    public LogEntry(int entryLevel, string entryText) {
      level = entryLevel;
      text = entryText;
    }
    public int GetLevel() {
      int result = level;
      return result;
    }
    public string GetText() {
      string result = text;
      return result;
    }
  }
}
