/*
 * Shares one log sink per location among callers through a static registry guarded by lock(sinks),
 * counting references so that the last Release stops the sink's writer thread and removes the
 * sink. Each write applies the source and level filters and builds the line with an optional
 * prefix and a timestamp-and-level decoration. It passes the line to an observer if one is
 * attached and then, except for event sinks, appends it to a queue. Enqueue lazily creates a
 * console or file LogWriter and runs it on a thread, starting a new thread after an idle one
 * exits. The queue is capped at 25000 entries; overflow is counted and reported later as one
 * notice.
 */
using System;
using System.Threading;

namespace SqlFunctions {
  internal class LogSink {
    /// <summary>
    /// Entries shared with the writer thread, which clones and clears them under this object's
    /// lock; the same object is the monitor that Enqueue pulses.
    /// </summary>
    private ValueList queue;
    private string key;
    private string path;
    private string sourceFilter;
    /// <summary>
    /// Highest level accepted. Lines with a larger level are dropped unless their level is -1, and
    /// Acquire raises this to the largest level any caller asked for.
    /// </summary>
    private int verbosity;
    /// <summary>
    /// Number of Acquire calls not yet matched by Release; when it reaches zero the sink is stopped
    /// and unregistered.
    /// </summary>
    private int refCount;
    private long maxFileSize;
    private int maxFileCount;
    private LogWriter writer;
    private Thread worker;
    /// <summary>
    /// When set, receives every line that passes the filters and turns off the timestamp
    /// decoration.
    /// </summary>
    private IIntSink observer;
    private string prefix;
    /// <summary>
    /// Set by GetSinkType: 3 for event locations, whose lines are never queued, 2 for the console,
    /// and 1 for files.
    /// </summary>
    private int sinkType;
    private string name;
    /// <summary>
    /// Lines refused while the queue was full; they are reported as a single notice once a line
    /// fits again.
    /// </summary>
    private long droppedCount = 0;
    private LogSink(string sinkKey, string sinkPath, int type) {
      queue = new ValueList();
      key = sinkKey;
      path = sinkPath;
      sourceFilter = "";
      verbosity = 0;
      maxFileSize = 0;
      refCount = 0;
      writer = null;
      worker = null;
      sinkType = type;
    }
    public void SetName(string value) {
      name = value;
    }
    public void SetObserver(IIntSink value) {
      observer = value;
    }
    public string GetSinkKey() {
      string result = key;
      return result;
    }
    public void SetPrefix(string value) {
      prefix = value;
    }
    public void SetFilter(string value) {
      sourceFilter = value;
    }
    /// <summary>
    /// Returns the registered sink for the location, or creates and registers a new one; for type 1
    /// the key comes from LockFile.a(). Keys are upper-cased, so "C:\Logs\A.log" and
    /// "c:\logs\a.log" share one sink. On reuse only verbosity can change, and only upward; maxSize
    /// and maxFiles are ignored. Returns null without registering when the resolved location is
    /// null or empty.
    /// </summary>
    public static LogSink Acquire(string location, int level, string maxSize, int maxFiles) {
      LogSink found;
      lock (sinks) {
        LogSink sink = null;
        string target = location;
        int type = GetSinkType(target);
        if (target != null && type == 1) {
          target = new LockFile(location).a();
        }
        if (target != null && target.Length > 0) {
          string upper = target.ToUpper();
          if (sinks.ContainsKey(upper)) {
            sink = (LogSink) sinks.W(upper);
            sink.refCount ++;
            if (level > sink.verbosity) {
              sink.verbosity = level;
            }
          }
          else {
            sink = new LogSink(upper, target, type);
            sink.verbosity = level;
            sink.maxFileSize = StringUtil.J(maxSize);
            sink.maxFileCount = maxFiles;
            sink.refCount = 1;
            sinks.o(upper, sink);
          }
        }
        found = sink;
      }
      return found;
    }
    /// <summary>
    /// Resolves a sink the same way as Acquire but leaves refCount untouched. For an unknown
    /// location it returns a new sink that is not registered, with verbosity 0 and no size limit.
    /// </summary>
    public static LogSink Peek(string location) {
      LogSink found;
      lock (sinks) {
        LogSink sink = null;
        string target = location;
        int type = GetSinkType(target);
        if (target != null && type == 1) {
          target = new LockFile(location).a();
        }
        if (target != null && target.Length > 0) {
          string upper = target.ToUpper();
          if (sinks.ContainsKey(upper)) {
            sink = (LogSink) sinks.W(upper);
          }
          else {
            sink = new LogSink(upper, target, type);
          }
        }
        found = sink;
      }
      return found;
    }
    /// <summary>
    /// Expects the upper-cased key from GetSinkKey, not the raw location. At zero references the
    /// writer is asked to stop, and the caller blocks until the worker thread has ended before the
    /// sink leaves the registry.
    /// </summary>
    public static void Release(string sinkKey) {
      lock (sinks) {
        if (!StringUtil.Xh(sinkKey) && sinks.ContainsKey(sinkKey)) {
          LogSink sink = (LogSink) sinks.W(sinkKey);
          sink.refCount --;
          if (sink != null && sink.refCount == 0) {
            sink.StopWriter();
            sink.JoinWorker();
            if (sinks.ContainsKey(sinkKey)) {
              sinks.Remove(sinkKey);
            }
          }
        }
      }
    }
    /// <summary>
    /// Spins until the worker thread is no longer alive, and returns at once if no thread was ever
    /// started.
    /// </summary>
    public void JoinWorker() {
      if (worker != null) {
        while (worker.IsAlive) {
        }
      }
    }
    /// <summary>
    /// The With* overloads go through WriteFull and so honour the source filter, while LogMessage
    /// and LogWithTags use WriteSimple, which ignores it. All four ask for decoration.
    /// </summary>
    public void LogWithSource(int level, string message, string source, string detail) {
      WriteFull(level, message, (string[]) null, source, detail, true);
    }
    public void LogMessage(int level, string message) {
      WriteSimple(level, message, null, true);
    }
    public void LogWithFields(int level, string message, string[] args, string source, string detail) {
      WriteFull(level, message, args, source, detail, true);
    }
    public void LogWithTags(int level, string message, string[] args) {
      WriteSimple(level, message, args, true);
    }
    public void WriteFull(int level, string message, string[] args, string source, string detail, bool decorate) {
      // Unless Xh holds for sourceFilter, the source must be accepted by sb against the
      // ';'-delimited list from KI; otherwise the line is dropped before any other check.
      if (!StringUtil.Xh(sourceFilter)) {
        string[] sources = StringUtil.KI(sourceFilter, ';');
        if (!StringUtil.sb(sources, source)) {
          return;
        }
      }
      if (StringUtil.Xh(path) || message == null) {
        return;
      }
      // Level -1 bypasses verbosity. For example, with verbosity 2, level 3 is dropped while
      // levels 2 and -1 pass.
      if (level != -1 && level > verbosity) {
        return;
      }
      string text = message;
      // KM merges the args into the message only when at least one arg is given.
      if (args != null && args.Length > 0) {
        text = StringUtil.KM(message, args);
      }
      SqlTextBuilder line = new SqlTextBuilder();
      if (!StringUtil.Xh(prefix)) {
        line.Ym(prefix);
      }
      // Decoration is skipped when an observer is attached, so the observer and the queue both get
      // the prefix plus the raw text. Leading CR, LF and tab characters go before the timestamp.
      // For text "\nfailed" at level 1, the loop copies '\n' and stops at index 1, giving "\n" +
      // stamp + "\t1\t" + d(text, 1).
      if (decorate && observer == null && sinkType != 4) {
        string stamp = DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:ss.fffzzzz");
        int index = 0;
        for (index = 0; index < text.Length; index ++) {
          char ch = text[index];
          if (ch == '\r' || ch == '\n' || ch == '\t') {
            line.Ym(ch);
          }
          else {
            break;
          }
        }
        line.Ym(stamp).Ym("\t").Ym(level).Ym("\t").Ym(StringUtil2.d(text, index));
      }
      else {
        line.Ym(text);
      }
      if (observer != null) {
        observer.L(line.ToString(), level);
      }
      // Event sinks (type 3) stop after the observer. At 25000 or more entries by T(), the line is
      // only counted. The next line that fits first logs a "Dropped N messages" notice through
      // LogMessage at its own level, so the notice is queued ahead of it.
      if (sinkType != 3) {
        if (queue.T() >= 25000) {
          droppedCount ++;
        }
        else {
          if (droppedCount > 0) {
            string notice = "Dropped " + droppedCount + " messages due to exceeding the maximum log messages size.";
            droppedCount = 0;
            LogMessage(level, notice);
          }
          Enqueue(level, line.ToString());
        }
      }
    }
    /// <summary>
    /// Runs the same pipeline as WriteFull without the source filter; keep the two in step when
    /// changing formatting or the queue limit.
    /// </summary>
    public void WriteSimple(int level, string message, string[] args, bool decorate) {
      if (StringUtil.Xh(path) || message == null) {
        return;
      }
      if (level != -1 && level > verbosity) {
        return;
      }
      string text = message;
      if (args != null && args.Length > 0) {
        text = StringUtil.KM(message, args);
      }
      SqlTextBuilder line = new SqlTextBuilder();
      if (!StringUtil.Xh(prefix)) {
        line.Ym(prefix);
      }
      if (decorate && observer == null && sinkType != 4) {
        string stamp = DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:ss.fffzzzz");
        int index = 0;
        for (index = 0; index < text.Length; index ++) {
          char ch = text[index];
          if (ch == '\r' || ch == '\n' || ch == '\t') {
            line.Ym(ch);
          }
          else {
            break;
          }
        }
        line.Ym(stamp).Ym("\t").Ym(level).Ym("\t").Ym(StringUtil2.d(text, index));
      }
      else {
        line.Ym(text);
      }
      if (observer != null) {
        observer.L(line.ToString(), level);
      }
      if (sinkType != 3) {
        if (queue.T() >= 25000) {
          droppedCount ++;
        }
        else {
          if (droppedCount > 0) {
            string notice = "Dropped " + droppedCount + " messages due to exceeding the maximum log messages size.";
            droppedCount = 0;
            LogMessage(level, notice);
          }
          Enqueue(level, line.ToString());
        }
      }
    }
    /// <summary>
    /// Does nothing until a first line has been queued, since the writer is created only by
    /// EnsureWriter.
    /// </summary>
    private void StopWriter() {
      if (writer != null) {
        lock (queue) {
          writer.RequestStop();
        }
      }
    }
    /// <summary>
    /// Adding the entry, ensuring a live writer and pulsing all happen under one lock. The writer
    /// cannot decide to exit between the add and the thread check, and a waiting writer wakes at
    /// once rather than after its 100 ms wait.
    /// </summary>
    private void Enqueue(int level, string text) {
      lock (queue) {
        queue.Add(new LogEntry(level, text));
        EnsureWriter();
        Signal(queue);
      }
    }
    /// <summary>
    /// A stdout sink gets a console writer; any other queued type writes to a file. A new thread is
    /// started whenever the previous one has exited or is exiting after its idle timeout; an
    /// exiting thread is joined first, as the new one shares its writer and output.
    /// </summary>
    private void EnsureWriter() {
      if (writer == null) {
        if (sinkType == 2) {
          writer = new ConsoleLogWriter(name, path, queue);
        }
        else {
          writer = new FileLogWriter(name, path, maxFileSize, maxFileCount, queue);
        }
      }
      // Joining while the queue lock is held cannot block on that lock, because after its idle
      // exit Run only takes SyncRoot, in its finally block.
      if (worker == null || !worker.IsAlive || writer.Exiting) {
        if (worker != null) {
          worker.Join();
        }
        writer.Exiting = false;
        worker = new Thread(writer.Run);
        worker.Start();
      }
    }
    /// <summary>
    /// The Q prefix tests run in this order; any location that matches neither prefix is treated as
    /// a file path (type 1).
    /// </summary>
    public static int GetSinkType(string location) {
      if (StringUtil.Q(location, "SINKEVENT://", true)) {
        return 3;
      }
      else if (StringUtil.Q(location, "STDOUT://", true)) {
        return 2;
      }
      else {
        return 1;
      }
    }
    private static void Signal(object target) {
      Monitor.PulseAll(target);
    }
    /// <summary>
    /// Registry keyed by upper-cased location; Acquire, Peek and Release all access it inside
    /// lock(sinks).
    /// </summary>
    private static ColumnCollection sinks = new ColumnCollection();
  }
}
