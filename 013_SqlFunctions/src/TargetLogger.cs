/*
 * Writes log lines to an IPathWriter instead of a named Logger, formatting the args itself.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
  internal sealed class TargetLogger : LoggerBase {
    private IPathWriter writer;
    private int maxLevel;

    internal TargetLogger(IPathWriter writer, int level) : base("", level) {
      this.writer = writer;
      maxLevel = level;
    }

    public override void Log(int severity, string category, string message, string[] args) {
      // Severity -1 always passes; otherwise only severities up to the level given to the
      // constructor are written.
      if (severity != -1 && (severity > maxLevel))
        return;

      // The category is prefixed with no separator. Without args the text is written unformatted,
      // and a null writer drops it.
      string text = category == null ? message : category + message;
      string output = text;
      if (args != null && args.Length > 0) {
        output = Utilities.FormatWithArgs(text, args);
      }

      if (writer != null) {
        writer.WritePath(output);
      }
    }
  }
}
