/*
 * Supplies a Random subclass fed by a RandomNumberGenerator, a Factor type that scales a Quantity,
 * and a lockable component base extended into an interactive session with timeouts, thread
 * tracking and recording. SynchronizedComponent owns the SyncRoot lock, a single pending-error
 * slot and string-keyed configuration. InteractiveSession layers deadlines, master-thread
 * bookkeeping, GUI detection and Expect-style transcript recording on top. Errors stored by
 * SetError or OnInterrupt are rethrown from GetOaepParams, which WaitIdle calls before and after
 * each short wait. Configuration text goes through GetConfig into ApplyConfig, where the derived
 * override tries its own names before the base one.
 */
using System;
namespace SqlFunctions {

internal sealed class CryptoRandom : Random
{
  private System.Security.Cryptography.RandomNumberGenerator Generator = CryptoUtil.TryCreateRandomNumberGenerator("RNG");
  /// <summary>
  /// Scratch space for Next and NextDouble; each call overwrites all four bytes before reading
  /// them.
  /// </summary>
  private byte[] Buffer = new byte[4];
  /// <summary>
  /// Interprets 4 random bytes as an unsigned int reduced to [0, Int32.MaxValue), so no value is negative.
  /// </summary>
  public override int Next() { NextBytes(Buffer); int result = (int)(BitConverter.ToUInt32(Buffer, 0) % (uint)int.MaxValue); return result; }
  /// <summary>
  /// A negative bound throws; otherwise the result comes from Next(0, maxValue), so it lies in [0,
  /// maxValue) when maxValue &gt; 0 and is 0 when maxValue is 0.
  /// </summary>
  public override int Next(int maxValue) { int result; if (!(maxValue >= 0))  { throw new ArgumentOutOfRangeException("maxValue");  } result = Next(0, maxValue); return result; }
  /// <summary>
  /// Scales NextDouble into the range, shifts it down by 0.5, rounds away from zero and clamps to
  /// [min, max]. For 0..10, a double of 0.97 gives 9.7 - 0.5 = 9.2, so 9. A double of 0 gives -0.5,
  /// rounded to -1 and clamped to 0. When min equals max, min is returned.
  /// </summary>
  public override int Next(int minValue, int maxValue) { if (!(minValue <= maxValue))  { throw new ArgumentOutOfRangeException("minValue is greater than maxValue.");  } int result = (int) Math.Min(Math.Max(Math.Round((minValue + NextDouble() * (maxValue - minValue)) - 0.5, 0, MidpointRounding.AwayFromZero), minValue), maxValue); return result; }
  /// <summary>
  /// A null buffer raises ArgumentOutOfRangeException rather than ArgumentNullException.
  /// </summary>
  public override void NextBytes(byte[] buffer) { if (!(buffer != null))  { throw new ArgumentOutOfRangeException("buffer");  } CryptoUtil.FillRandomBytesFrom(Generator, buffer, 0, buffer.Length); }
  /// <summary>
  /// Divides a 32-bit unsigned value by 2^32, so the result is at least 0 and always below 1.
  /// </summary>
  public override double NextDouble() { NextBytes(Buffer); uint value = BitConverter.ToUInt32(Buffer, 0); double result = (double) value / 4294967296.0; return result; }
} /* End Class CryptoRandom : Random */


/// <summary>
/// A Quantity paired with an integer Multiplier, which starts at 1.
/// </summary>
internal sealed class Factor : Quantity
{
  internal int Multiplier = 1;
  internal Factor() : base() {}
  internal Factor(int value) : base(value) {}
  /// <summary>
  /// When both multipliers are equal, U is applied; otherwise this Multiplier is multiplied by
  /// t(other).
  /// </summary>
  internal void MultiplyByFactor(Factor other) { if (!(Multiplier != other.Multiplier))  { U(other);  } else { Multiplier *= t(other);  } }
  /// <summary>
  /// Uses U only while this Multiplier is still 1; once it differs, the multiplier is scaled by
  /// t(other).
  /// </summary>
  internal void MultiplyByQuantity(Quantity other) { if (Multiplier == 1)  { U(other);  } else { Multiplier *= t(other);  } }
  /// <summary>
  /// Reverses the branch test of MultiplyByFactor: equal multipliers are scaled by t(other), and
  /// unequal ones go through U.
  /// </summary>
  internal void Combine(Factor other) { if (!(Multiplier != other.Multiplier))  { Multiplier *= t(other);  } else { U(other);  } }
  public override string ToString() { FactorFormatter formatter = new FactorFormatter(this, Multiplier); string result = formatter.ToString(); return result; }
} /* End Class Factor : Quantity */


/// <summary>
/// Base for lock-guarded components. It holds the sync object, a pending error, and pending flags,
/// plus process-wide platform and newline settings set up by the static constructor.
/// </summary>
internal class SynchronizedComponent : IDisposable
{
  /// <summary>
  /// Set by the static constructor when the Mono.Runtime type can be resolved.
  /// </summary>
  protected static bool IsMono = false;
  public static bool GetKeySize() { bool result = IsMono; return result; }
  /// <summary>
  /// Only bit 0 of PendingFlags is set or cleared; other bits are left as they are.
  /// </summary>
  public void SetPendingFlag(bool pending) { if (pending)  { PendingFlags |= 1;  } else { PendingFlags &= ~1;  } }
  public static bool IsNonWindowsMono() { bool result = IsMono && !IsWindowsPlatform(); return result; }
  /// <summary>
  /// Counts Win32NT, Win32Windows, WinCE and platform value 0 as Windows.
  /// </summary>
  public static bool IsWindowsPlatform() { bool result = Environment.OSVersion.Platform == PlatformID.Win32NT || (int) Environment.OSVersion.Platform == 0 || Environment.OSVersion.Platform == PlatformID.Win32Windows || Environment.OSVersion.Platform == PlatformID.WinCE; return result; }
  public static byte[] EmptyBytes = new byte[0];
  public static char[] EmptyChars = new char[0];
  public static byte[] CrByte = new byte[1];
  public static byte[] LfByte = new byte[1];
  public static byte[] CrLf = new byte[2];
  public static byte[] DoubleCrLf = new byte[4];
  public static string NewLine = "\r\n";
  public static byte[] NewLineBytes = StringUtil.fB(NewLine);
  public static string Backslash = "\\";
  public static bool PlatformSecurity = true;
  /// <summary>
  /// Turning the setting on throws TlsException 702 only on Mono outside Windows. Turning it off is
  /// always accepted.
  /// </summary>
  public static void SetPlatformSecurity(bool enabled) { string message; if (enabled)  { message = "The 'UsePlatformSecurityAPI' functionality is unavailable in current platform."; if (GetKeySize() && !IsWindowsPlatform())  { throw new TlsException(702, message); } } PlatformSecurity = enabled; }
  public bool IsClosed = false;
  protected internal StateStore State = new StateStore(false);
  protected internal TlsException PendingError = null;
  protected internal TlsException PendingFailure = null;
  protected internal bool Disposed = false;
  protected internal object SyncRoot = null;
  protected internal int PendingFlags = 0;
  /// <summary>
  /// The sync object must be set first. A null one throws here, before the charset mode is taken
  /// from GetIncludeIv.
  /// </summary>
  protected internal SynchronizedComponent(object syncRoot) { this.SetSyncRoot(syncRoot); SetCharsetMode(GetIncludeIv()); }
  ~SynchronizedComponent() { try { Dispose(); } catch {;} }
  /// <summary>
  /// DisposeManaged receives true only on the first call, because Disposed is set in the finally
  /// block. Later calls, including the finalizer's, pass false.
  /// </summary>
  public void Dispose() { try { DisposeManaged(!this.Disposed);  } finally { this.Disposed = true; GC.SuppressFinalize(this);  } }
  public virtual void DisposeManaged(bool disposing) {}
  public void SetSyncRoot(object syncRoot) { if (!(syncRoot != null))  { throw new TlsException(202, "Synchronization object cannot be null.");  } this.SyncRoot = syncRoot; }
  /// <summary>
  /// Reports true when any pending flag bit is set, or when platform security is turned off.
  /// </summary>
  public bool HasPendingWork() { bool result = PendingFlags != 0 || !PlatformSecurity; return result; }
  /// <summary>
  /// Charset mode 1 is selected when the default encoding from StringUtil.D() uses code page 932;
  /// all other code pages give 0.
  /// </summary>
  protected internal virtual int GetIncludeIv() { int result; if (StringUtil.D().CodePage == 932)  { result = 1;  } else { result = 0;  } return result; }
  public virtual void SetGuiAvailable(bool available) {}
  public virtual bool IsGuiAvailable() { bool result = false; return result; }
  public virtual void SetCharsetMode(int mode) { State.W(mode); }
  public virtual int GetCharsetMode() { int result = State.J(); return result; }
  public virtual void SetCharset(string charset) { State.V(charset); }
  public virtual string GetCharset() { string result = State.m(); return result; }
  /// <summary>
  /// Keeps the first error only, since later ones are dropped while one is pending. A null argument
  /// clears the slot. Non-TlsException errors are wrapped before storing.
  /// </summary>
  public virtual void SetError(Exception error) { bool lockTaken = false; object lockObject = null; try { lockObject = this.SyncRoot; System.Threading.Monitor.Enter(lockObject, ref lockTaken); if (error == null)  { PendingError = null;  } else { if (PendingError == null)  { PendingError = error is TlsException ? (TlsException) error : new TlsException(error);  }  }  } finally { if (lockTaken)  { System.Threading.Monitor.Exit(lockObject);  }  } }
  protected internal TlsException GetError() { TlsException result = PendingError; return result; }
  /// <summary>
  /// Under the lock, rethrows PendingError, or PendingFailure if there is no error, and clears the
  /// slot in a finally block. A second call therefore does not throw the same error again. At most
  /// one exception is thrown per call.
  /// </summary>
  protected internal void GetOaepParams() { bool lockTaken = false; object lockObject = null; try { lockObject = this.SyncRoot; System.Threading.Monitor.Enter(lockObject, ref lockTaken); if (PendingError != null)  { try { throw PendingError; } finally { PendingError = null; }  } if (PendingFailure != null)  { try { throw PendingFailure; } finally { PendingFailure = null; }  }  } finally { if (lockTaken)  { System.Threading.Monitor.Exit(lockObject);  }  } }
  /// <summary>
  /// Each branch matches one property name with c(name). When Q() is true, the current value is
  /// returned as text, and booleans come out as "True" or "False". Otherwise the value from the
  /// reader is applied. The Internal/Managed names store the inverse of PlatformSecurity. An
  /// unmatched name throws TlsException 202.
  /// </summary>
  protected internal virtual string ApplyConfig(ConfigReader config) { string result = ""; if (config.c("UsePlatformSecurityAPI"))  { if (config.Q())  { result = "" + PlatformSecurity; }  else { SetPlatformSecurity(config.c());  } }  else { if (config.c("UseInternalSecurityAPI") || config.c("UseManagedSecurityAPI"))  { if (config.Q())  { result = "" + !PlatformSecurity; }  else { SetPlatformSecurity(!config.c());  } }  else { if (config.c("UseFIPSCompliantAPI"))  { if (config.Q())  { result = "" + FipsCompliant; }  else { FipsCompliant = config.c(); CryptoConfig.Q(FipsCompliant); }  }  else { if (config.c("CryptoProvider"))  { if (config.Q())  { result = CryptoConfig.W().ob(); }  else { CryptoConfig.D(config.O()); }  }  else { if (config.c("charset") || config.c("encoding"))  { if (config.Q())  { result = GetCharset(); }  else { this.SetCharset(config.L()); }  }  else { if (config.c("charsetmode"))  { if (config.Q())  { result = "" + GetCharsetMode(); }  else { SetCharsetMode(config.e()); }  }  else { throw new TlsException(202, "Unknown config property name \"" + config.g() + "\".");  }  }  }  }  }  }  return result; }
  public static bool FipsCompliant = false;
  public string GetConfig(string config) { string result = ApplyConfig(new ConfigReader(config)); return result; }
  /// <summary>
  /// A null error is reported as code 0 with the text "OK".
  /// </summary>
  public void ReportError(TlsException error) { if (!(error == null))  { this.Report(error.A(), error.f());  }  else { this.Report(0, "OK");  } }
  public virtual void Report(int code, string message) {}
  public int GetLength(string value) { int result = value.Length; return result; }
  public virtual int CompareStrings(string first, string second) { int result = string.Compare(first, second, StringComparison.Ordinal); return result; }
  public virtual int CompareIgnoreCase(string first, string second) { int result = this.CompareStrings(first.ToLower(), second.ToLower()); return result; }
  /// <summary>
  /// Compares at most count characters of each lower-cased string ordinally. For example, "Hello"
  /// and "help" with count 3 both become "hel", giving 0.
  /// </summary>
  public virtual int CompareNCharsIgnoreCase(string first, string second, int count) { int firstLength = Math.Min(first.Length, count); int secondLength = Math.Min(second.Length, count); int result = this.CompareStrings(StringUtil.iL(first.ToLower(), 0, firstLength), StringUtil.iL(second.ToLower(), 0, secondLength)); return result; }
  public virtual int CompareNChars(string first, string second, int count) { int firstLength = Math.Min(first.Length, count); int secondLength = Math.Min(second.Length, count); int result = this.CompareStrings(StringUtil.iL(first, 0, firstLength), StringUtil.iL(second, 0, secondLength)); return result; }
  /// <summary>
  /// Static field initializers run before this body, so the newline byte arrays are filled here
  /// after allocation (CR 13, LF 10). Configuration loading errors are ignored. On Mono, platform
  /// security defaults to on only for Windows.
  /// </summary>
  static SynchronizedComponent() { CrByte[0] = 13; LfByte[0] = 10; CrLf[0] = 13; CrLf[1] = 10; DoubleCrLf[0] = 13; DoubleCrLf[1] = 10; DoubleCrLf[2] = 13; DoubleCrLf[3] = 10; try { System.Configuration.ConfigurationSettings.GetConfig(""); } catch(Exception) {  } if (!(Type.GetType("Mono.Runtime") == null))  { IsMono = true; PlatformSecurity = IsWindowsPlatform();  } }
} /* End Class SynchronizedComponent */


/// <summary>
/// Adds deadline-based waiting, a master-thread stack, GUI detection and transcript recording to
/// the lockable base.
/// </summary>
internal class InteractiveSession : SynchronizedComponent
{
  protected internal OutputSink Output = null;
  protected internal int Iterations = 0;
  protected internal long DeadlineTicks = 0L;
  protected internal bool AbsoluteTimeout = false;
  protected internal int TimeoutMilliseconds = 1000;
  protected internal int TimeoutSlots = 0;
  protected internal long LastActivityTicks = 0L;
  private static bool DefaultGuiAvailable = true;
  protected internal System.Threading.Thread MasterThread = null;
  /// <summary>
  /// Holds the previous master threads saved by PushThread, so PopThread can restore them in
  /// reverse order.
  /// </summary>
  private AttributeList ThreadStack = new AttributeList();
  protected internal bool SynchronizeEvents = false;
  /// <summary>
  /// GUI availability starts as whether a SynchronizationContext exists. If that probe fails,
  /// DefaultGuiAvailable is used, and a TlsException from either path is swallowed.
  /// </summary>
  internal InteractiveSession(object syncRoot) : base(syncRoot) { try { try { SetGuiAvailable(System.Threading.SynchronizationContext.Current != null);  } catch(Exception) { SetGuiAvailable(DefaultGuiAvailable);  }  } catch(TlsException) {  } }
  private bool UseMasterThread = true;
  protected internal void SetUseMasterThread(bool enabled) { UseMasterThread = enabled; }
  protected internal bool GetCharset() { bool result = UseMasterThread; return result; }
  /// <summary>
  /// When UseMasterThread is on, the thread given by LockSignal.c() becomes the master thread.
  /// </summary>
  internal void GetError() { if (UseMasterThread)  { PushThread(LockSignal.c());  }  }
  protected internal void SetSynchronizeEvents(bool enabled) { SynchronizeEvents = enabled; }
  protected internal bool GetSynchronizeEvents() { bool result = SynchronizeEvents; return result; }
  /// <summary>
  /// A thread that is already the master is not pushed again, so repeated calls add no duplicate
  /// stack entries.
  /// </summary>
  internal void PushThread(System.Threading.Thread thread) { if (!(this.MasterThread == thread))  { ThreadStack.Q(this.MasterThread); this.MasterThread = thread;  }  }
  /// <summary>
  /// Takes the entry at index p() - 1 as the master thread, then calls O on that index. With an
  /// empty stack, the master thread becomes null.
  /// </summary>
  internal void PopThread() { if (ThreadStack.p() > 0)  { this.MasterThread = (System.Threading.Thread) ThreadStack.W(ThreadStack.p() - 1); ThreadStack.O(ThreadStack.p() - 1);  }  else { this.MasterThread = null;  } }
  private bool GuiAvailable = false;
  private bool CustomEventQueue = true;
  private string RecordFile = "";
  private FileRecorder Recorder = null;
  public string GetThreadCulture() { string result = ThreadCulture; return result; }
  public void SetThreadCulture(string culture) { ThreadCulture = culture; }
  public string GetThreadUICulture() { string result = ThreadUICulture; return result; }
  public void SetCharset(string culture) { ThreadUICulture = culture; }
  protected internal ByteBuffer2 RecordBuffer = null;
  internal static string[] ModeNames = new string[]{"CLIENT","SERVER","INFO"};
  private string ThreadCulture = "";
  private string ThreadUICulture = "";
  /// <summary>
  /// Session-level names are tried first, and anything else goes to the base. TimeoutInMilliseconds
  /// stores 1 when true and 1000 when false, so Iterations is counted in milliseconds or in
  /// thousands of them. RecordToString creates a fresh buffer only for a value matching "on" under
  /// StringUtil.MF; any other value drops the buffer.
  /// </summary>
  protected internal override string ApplyConfig(ConfigReader config) { string result = ""; if (config.c("AbsoluteTimeout"))  { if (config.Q())  { result = "" + GetKeySize(); }  else { SetAbsoluteTimeout(config.c());  }  }  else { if (config.c("UseMasterThread"))  { if (config.Q())  { result = "" + GetCharset(); }  else { SetUseMasterThread(config.c());  }  }  else { if (config.c("SynchronizeEvents"))  { if (config.Q())  { result = "" + GetSynchronizeEvents(); }  else { SetSynchronizeEvents(config.c());  }  }  else { if (config.c("TimeoutInMilliseconds"))  { if (config.Q())  { result = "" + (TimeoutMilliseconds == 1); }  else { TimeoutMilliseconds = config.c() ? 1 : 1000; }  }  else { if (config.c("GuiAvailable"))  { if (config.Q())  { result = "" + IsGuiAvailable(); }  else { SetGuiAvailable(config.c()); }  }  else { if (config.c("RecordToFile"))  { if (config.Q())  { result = GetRecordFile(); }  else { SetRecordFile(config.L()); }  }  else { if (config.c("RecordToString"))  { if (config.Q())  { result = RecordBuffer == null ? "" : StringUtil.fn(RecordBuffer.c()); }  else { if (StringUtil.MF(config.O(), "on"))  { RecordBuffer = new ByteBuffer2(); }  else { RecordBuffer = null; }  }  }  else { if (config.c("UseCustomAWTEventQueue"))  { if (config.Q())  { result = "" + UsesCustomEventQueue(); }  else { SetCustomEventQueue(config.c()); }  }  else { if (config.c("ThreadCulture"))  { if (config.Q())  { result = GetThreadCulture(); }  else { SetThreadCulture(config.L()); }  }  else { if (config.c("ThreadUICulture"))  { if (config.Q())  { result = GetThreadUICulture(); }  else { this.SetCharset(config.L()); }  }  else { result = base.ApplyConfig(config); }  }  }  }  }  }  }  }  }  }  return result; }
  public virtual void SetAbsoluteTimeout(bool enabled) { AbsoluteTimeout = enabled; }
  public virtual bool GetKeySize() { bool result = AbsoluteTimeout; return result; }
  public void SetRecordFile(string path) { RecordFile = path; }
  public string GetRecordFile() { string result = RecordFile; return result; }
  /// <summary>
  /// The cap of 2147483 keeps Iterations * 1000 (2,147,483,000) below int.MaxValue, so the sum in
  /// WaitForTimeout stays in range.
  /// </summary>
  public virtual void SetMaxCount(int count) { bool lockTaken = false; object lockObject = null; try { lockObject = this.SyncRoot; System.Threading.Monitor.Enter(lockObject, ref lockTaken); if (count > 2147483)  { count = 2147483;  } Iterations = count; LockSignal.W(this.SyncRoot); } finally { if (lockTaken)  { System.Threading.Monitor.Exit(lockObject);  }  } }
  public int GetMaxCount() { int result = Iterations; return result; }
  public bool UsesCustomEventQueue() { bool result = CustomEventQueue; return result; }
  public void SetCustomEventQueue(bool enabled) { CustomEventQueue = enabled; }
  /// <summary>
  /// Starts a new wait period: it claims the master thread when events are synchronized, restarts
  /// the deadline and discards any pending error, all under the lock.
  /// </summary>
  internal void ResetTimeout() { bool lockTaken = false; object lockObject = null; try { lockObject = this.SyncRoot; System.Threading.Monitor.Enter(lockObject, ref lockTaken); if (!(!SynchronizeEvents))  { GetError();  } UpdateDeadline(); PendingError = null; } finally { if (lockTaken)  { System.Threading.Monitor.Exit(lockObject);  }  } }
  /// <summary>
  /// An Iterations value of 0 leaves DeadlineTicks at 0, which WaitForTimeout treats as having no
  /// deadline.
  /// </summary>
  internal virtual void UpdateDeadline() { UpdateLastActivity(); DeadlineTicks = Iterations == 0 ? 0L : ArrayHelper.N(); }
  internal virtual void UpdateLastActivity() { LastActivityTicks = TimeoutSlots == 0 ? 0L : ArrayHelper.N(); }
  public virtual void Interrupt() { OnInterrupt(); }
  /// <summary>
  /// The interrupt is stored only if no other error is pending, because SetError keeps the first
  /// one. It then surfaces from the next GetOaepParams call.
  /// </summary>
  internal virtual void OnInterrupt() { bool lockTaken = false; object lockObject = null; try { lockObject = this.SyncRoot; System.Threading.Monitor.Enter(lockObject, ref lockTaken); SetError(new TlsException(301, "Interrupted.")); LockSignal.W(this.SyncRoot);  } finally { if (lockTaken)  { System.Threading.Monitor.Exit(lockObject);  }  }  }
  /// <summary>
  /// Looks up System.Web.HttpContext for the running runtime's major.minor version and reads its
  /// static Current property. It returns null when the type or property is absent.
  /// </summary>
  private object GetHttpContext() { Version version = Environment.Version; string typeName = "System.Web.HttpContext, System.Web, Version=" + version.Major + "." + version.Minor + ".0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a"; Type type = Type.GetType(typeName); object result = null; if (type != null)  { System.Reflection.PropertyInfo property = type.GetProperty("Current"); if (property != null)  { result = property.GetValue(null, null); }  } return result; }
  private object TryGetHttpContext() { try { return this.GetHttpContext();  } catch { return null; }  }
  public override void DisposeManaged(bool disposing) { if (disposing && !this.Disposed)  { OnInterrupt();  }  }
  /// <summary>
  /// A true value is kept only when no HttpContext is current, so GUI pumping stays off inside a
  /// web request.
  /// </summary>
  public override void SetGuiAvailable(bool available) { bool lockTaken = false; object lockObject = null; try { lockObject = this.SyncRoot; System.Threading.Monitor.Enter(lockObject, ref lockTaken); GuiAvailable = available; if (available)  { GuiAvailable = this.TryGetHttpContext() == null;  }  } finally { if (lockTaken)  { System.Threading.Monitor.Exit(lockObject);  }  } }
  public override bool IsGuiAvailable() { bool result = GuiAvailable; return result; }
  /// <summary>
  /// Unless the timeout is absolute or no deadline is set, any activity restarts the deadline,
  /// making it an idle timeout.
  /// </summary>
  public virtual void UpdateTimeoutState(int state) { UpdateLastActivity(); if (!AbsoluteTimeout && DeadlineTicks != 0L)  { UpdateDeadline();  }  }
  /// <summary>
  /// With no deadline, it waits in 100-unit steps. Otherwise it waits until the deadline ends: for
  /// a deadline of 5000, Iterations 3 and a unit of 1000, a reading of 7500 leaves 500.
  /// </summary>
  internal void WaitForTimeout() { int remaining = DeadlineTicks == 0L ? 100 : (int) ((DeadlineTicks + (Iterations * TimeoutMilliseconds)) - ArrayHelper.N()); WaitIdle(remaining); }
  /// <summary>
  /// A negative remaining time throws TimeoutException 201, while exactly 0 neither throws nor
  /// waits. Pending errors are rethrown both before and after a wait of at most 20, and WinForms
  /// messages are pumped when a GUI message loop is running.
  /// </summary>
  internal virtual void WaitIdle(int remaining) { bool lockTaken = false; object lockObject = null; try { lockObject = this.SyncRoot; System.Threading.Monitor.Enter(lockObject, ref lockTaken); if (remaining < 0)  { throw new TlsException(201, "Timeout.");  } GetOaepParams();  if (GuiAvailable)  { if (System.Windows.Forms.Application.MessageLoop)  { System.Windows.Forms.Application.DoEvents();  }  }  if (remaining > 0)  { LockSignal.y(this.SyncRoot, remaining > 20 ? 20 : remaining);  }  GetOaepParams();  } finally { if (lockTaken)  { System.Threading.Monitor.Exit(lockObject);  }  }  }
  /// <summary>
  /// Any earlier recording is stopped first. A file is opened only when RecordFile is non-empty,
  /// and an IOException becomes TlsException 303.
  /// </summary>
  internal void StartRecording() { StopRecording(); if (RecordFile.Length > 0)  { try { Recorder = new FileRecorder(RecordFile, true, System.IO.FileShare.ReadWrite); } catch(System.IO.IOException) { throw new TlsException(303, "Error opening file to record.");  }  }  if (RecordBuffer != null)  { RecordBuffer.U(); }  }
  /// <summary>
  /// Close failures are ignored, and Recorder is cleared in every case.
  /// </summary>
  internal void StopRecording() { if (Recorder != null)  { try { try { Recorder.kk(); } catch(System.IO.IOException) {  }  } finally { Recorder = null;  }  }  }
  /// <summary>
  /// Writes to both sinks when both are active. A file write failure throws TlsException 304 before
  /// the buffer is updated.
  /// </summary>
  internal void RecordBytes(byte[] data) { if (Recorder != null)  { try { Recorder.kj(data); } catch(System.IO.IOException) { throw new TlsException(304, "Error writing recorded data to file.");  }  }  if (RecordBuffer != null)  { RecordBuffer.K(data); }  }
  internal void RecordTransfer(int direction, byte[] data, int offset, int count) { RecordScript(direction, data, offset, count, ""); }
  /// <summary>
  /// Writes nothing unless a sink exists and there is data or a suffix. Direction 0 becomes an
  /// Expect "expect -exact" line and direction 1 a "send -nonewline" line; other directions write
  /// nothing.
  /// </summary>
  internal void RecordScript(int direction, byte[] data, int offset, int count, string suffix) { if ((Recorder != null || RecordBuffer != null) && (count > 0 || suffix.Length > 0))  { switch (direction)  { case 0: RecordBytes(StringUtil.fB("\r\nexpect -exact \"")); RecordEscaped(StringUtil.L(data, offset, count)); RecordEscaped(StringUtil.fR(suffix)); RecordBytes(StringUtil.fB("\"\r\n")); break; case 1: RecordBytes(StringUtil.fB("\r\nsend -nonewline \"")); RecordEscaped(StringUtil.L(data, offset, count)); RecordEscaped(StringUtil.fR(suffix)); RecordBytes(StringUtil.fB("\"\r\n")); break;  }  }  }
  /// <summary>
  /// Only CR, LF and characters from space to 'z' pass through, with backslash, dollar, quote and
  /// square brackets prefixed by a backslash. Every other byte becomes a backslash and three octal
  /// digits: '{' (123) gives 1, 7, 3, that is \173, and ESC (27) gives \033.
  /// </summary>
  internal void RecordEscaped(byte[] data) { byte[] single = new byte[1]; for (int index = 0;index < data.Length;index++)  { char current = (char) data[index]; bool printable = current == '\n' || current == '\r' || (current >= ' ' && current <= 'z'); if (!printable)  { int value = data[index]; string escaped = "\\" + ((value >> 6) & 7) + ((value >> 3) & 7) + (value & 7); RecordBytes(StringUtil.fB(escaped));  } else { switch (current)  { case '\\': case '$': case '"': case '{': case '}': case '[': case ']': RecordBytes(StringUtil.fB("\\")); break;  } single[0] = data[index]; RecordBytes(single);  }  }  }
} /* End Class InteractiveSession : SynchronizedComponent */


} /* End of package SqlFunctions */
