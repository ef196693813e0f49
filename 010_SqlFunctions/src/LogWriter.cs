/*
 * Drains a LogSink's shared queue on a dedicated thread and writes each entry to a file or the
 * console. Run opens the output, then repeatedly clones and clears the queue under its lock and
 * writes that batch outside the lock. After each batch it either waits up to 100 ms for a pulse or
 * pushes its 2-second idle deadline forward. The loop ends after two idle seconds, setting
 * Exiting, or on a stop request, and its finally block closes the output. The concrete writers do
 * all their output under the static SyncRoot, so writes from different sinks are serialized.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;

namespace SqlFunctions {
  internal abstract class LogWriter {
    /// <summary>
    /// File path or console location; Run returns at once, without opening anything, when Xh holds
    /// for it.
    /// </summary>
    protected internal string Target;
    private ValueList queue;
    private bool stopRequested;
    private string name;
    /// <summary>
    /// Set under the queue lock when the loop ends after its idle timeout, so an entry enqueued
    /// before the thread has ended starts a new one.
    /// </summary>
    protected internal bool Exiting;
    /// <summary>
    /// Static, so every writer instance, whether file or console, takes the same lock.
    /// </summary>
    protected internal static object SyncRoot = new object();
    protected internal abstract void OpenOutput();
    protected internal abstract void WriteEntry(int level, string text, bool isLast);
    protected internal abstract void CloseOutput();
    public LogWriter(string writerName, string target, ValueList entries) {
      this.name = writerName;
      Target = target;
      queue = entries;
      stopRequested = false;
    }
    public void Run() {
      // Reset because the same writer object is run again by each new thread that EnsureWriter
      // starts.
      stopRequested = false;
      if (StringUtil.Xh(Target)) {
        stopRequested = true;
        return;
      }
      try {
        OpenOutput();
        bool stopping = false;
        // Idle deadline in milliseconds. It moves forward 2000 ms after each non-empty batch, so
        // the thread ends only after two seconds with nothing written.
        long deadline = CurrentMillis() + 2000;
        while (true) {
          // A stop seen here grants one more full pass: the queue is drained and written before
          // the locked check below returns.
          if (stopRequested) {
            stopping = true;
          }
          ValueList batch;
          lock (queue) {
            // Copying and clearing under the lock, then writing outside it, keeps producers from
            // waiting on I/O. Exiting is decided inside the same lock as the empty check, so a
            // concurrent Enqueue either has its entry taken here or sees Exiting set.
            batch = (ValueList) queue.Clone();
            queue.Clear();
            Exiting = CurrentMillis() > deadline && batch.T() == 0;
          }
          int count = batch.T();
          if (Exiting) {
            break;
          }
          for (int index = 0; index < count; index ++) {
            LogEntry entry = (LogEntry) batch.S(index);
            // isLast marks the final entry of the batch, letting FileLogWriter flush once per
            // batch.
            WriteEntry(entry.GetLevel(), entry.GetText(), index == count - 1);
          }
          lock (queue) {
            // Both flags are needed: a stop set after the top-of-loop check leaves stopping false,
            // forcing another drain so entries queued meanwhile are still written.
            if (stopRequested && stopping) {
              return;
            }
            if (count == 0) {
              // Wakes on Enqueue's PulseAll or after 100 ms.
              WaitOn(queue, 100);
            }
            else {
              deadline = CurrentMillis() + 2000;
            }
          }
        }
      }
      catch (Exception) {
      }
      finally {
        // An exception thrown by the loop ends it without being reported; the output is still
        // closed here and stopRequested is set.
        try {
          CloseOutput();
          stopRequested = true;
        }
        catch (Exception) {
        }
      }
    }
    public void RequestStop() {
      stopRequested = true;
    }
    private static void WaitOn(object target, int timeout) {
      Monitor.Wait(target, timeout);
    }
    private static long CurrentMillis() {
      // Dividing by 10000 turns 100 ns ticks into milliseconds; only differences between readings
      // are used for the deadline.
      long millis = (DateTime.Now.Ticks - 621355968000000000) / 10000;
      return millis;
    }
  }
  /// <summary>
  /// Appends UTF-8 lines to Target and rolls the file once its size reaches maxSize.
  /// </summary>
  internal sealed class FileLogWriter : LogWriter {
    private long maxSize;
    private int maxFiles;
    /// <summary>
    /// Value of LockFile.W() at the last open, flush or close; pendingBytes adds the qX lengths
    /// written since, and RollIfNeeded compares their sum with maxSize.
    /// </summary>
    private long fileSize;
    private long pendingBytes;
    private TextWriter output = null;
    private string filePattern;
    public FileLogWriter(string writerName, string target, long maxFileSize, int maxFileCount, ValueList entries) : base(writerName, target, entries) {
      maxSize = maxFileSize;
      // A file count of 1 is treated as 2; a count of 0 or less skips DeleteOldFiles in
      // RollIfNeeded.
      if (maxFileCount == 1) {
        this.maxFiles = 2;
      }
      else {
        this.maxFiles = maxFileCount;
      }
      fileSize = 0;
      pendingBytes = 0;
    }
    protected internal override void OpenOutput() {
      lock (LogWriter.SyncRoot) {
        if (output == null) {
          // Opened in append mode, so existing content survives each restart of the writer thread.
          output = new StreamWriter(Target, true, Encoding.UTF8);
          fileSize = new LockFile(Target).W();
          pendingBytes = 0;
        }
      }
    }
    protected internal override void WriteEntry(int level, string text, bool isLast) {
      lock (LogWriter.SyncRoot) {
        if (output != null && text != null) {
          RollIfNeeded();
          output.WriteLine(text);
          pendingBytes += StringUtil.qX(text).Length;
          // Flushes at the end of each batch or after more than 512000 pending bytes, then
          // refreshes fileSize.
          if (isLast || pendingBytes > 512000) {
            output.Flush();
            pendingBytes = 0;
            fileSize = new LockFile(Target).W();
          }
        }
      }
    }
    protected internal override void CloseOutput() {
      lock (LogWriter.SyncRoot) {
        if (output != null) {
          output.Close();
        }
        fileSize = new LockFile(Target).W();
        pendingBytes = 0;
        output = null;
      }
    }
    /// <summary>
    /// A maxSize of 0 or less turns rolling off. The check runs before each line, so a file can
    /// pass maxSize by one line. Example: maxSize 1000, fileSize 900, pendingBytes 120 gives 1020,
    /// which is at least 1000, so old files are pruned, the output is closed, T is applied to
    /// Target and a new output is opened.
    /// </summary>
    protected internal void RollIfNeeded() {
      if (maxSize <= 0) {
        return;
      }
      if (pendingBytes + fileSize >= maxSize) {
        if (maxFiles > 0) {
          DeleteOldFiles();
        }
        CloseOutput();
        StringUtil.T(Target);
        OpenOutput();
      }
    }
    private void DeleteOldFiles() {
      // Folder is Target up to its last backslash; the files are listed by l with the pattern from
      // GetFilePattern.
      string folder = StringUtil2.U(Target, 0, Target.LastIndexOf("\\"));
      string[] files = null;
      DateTime[] times = null;
      int count = 0;
      files = StringUtil.l(folder, GetFilePattern());
      if (files != null) {
        count = files.Length;
        // Pruning starts only once at least maxFiles files match.
        if (count >= maxFiles) {
          times = new DateTime[count];
          // Sorted by last access time, oldest first, with an insertion sort that swaps the file
          // names along with the times.
          for (int h = 0; h < count; h ++) {
            times[h] = File.GetLastAccessTime(files[h]);
          }
          for (int h = 1; h < count; h ++) {
            for (int i = h; i > 0; i --) {
              if (times[i].CompareTo(times[i - 1]) < 0) {
                DateTime time = times[i];
                times[i] = times[i - 1];
                times[i - 1] = time;
                string file = files[i];
                files[i] = files[i - 1];
                files[i - 1] = file;
              }
              else {
                break;
              }
            }
          }
          int m = 0;
          // Hands files[0] through files[count - maxFiles] to z. For example, 5 matches with
          // maxFiles 3 hand the three oldest to z.
          for (m = 0; m <= count - maxFiles; m ++) {
            StringUtil.z(files[m]);
          }
        }
      }
    }
    /// <summary>
    /// Built once and cached: each '.' in the file name becomes "*.", so "app.log" gives
    /// "app*.log". A Target with no backslash uses the whole string as the file name.
    /// </summary>
    private string GetFilePattern() {
      if (filePattern == null) {
        string fileName = StringUtil2.d(Target, Target.LastIndexOf("\\") + 1);
        SqlTextBuilder pattern = new SqlTextBuilder();
        for (int f = 0; f < fileName.Length; f ++) {
          if ('.' == fileName[f]) {
            pattern.Ym("*.");
          }
          else {
            pattern.Ym(fileName[f]);
          }
        }
        filePattern = pattern.ToString();
      }
      string result = filePattern;
      return result;
    }
  }
  /// <summary>
  /// Writes each line to standard output and has nothing to open or close.
  /// </summary>
  internal sealed class ConsoleLogWriter : LogWriter {
    public ConsoleLogWriter(string writerName, string target, ValueList entries) : base(writerName, target, entries) {
    }
    protected internal override void WriteEntry(int level, string text, bool isLast) {
      lock (LogWriter.SyncRoot) {
        if (text != null) {
          Console.WriteLine(text);
        }
      }
    }
    protected internal override void CloseOutput() {
    }
    protected internal override void OpenOutput() {
    }
  }
}
