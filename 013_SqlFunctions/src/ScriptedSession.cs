/*
 * Extends SessionBase with what an expect/send style scripted session needs: a retry-count
 * timeout, a stack of owner threads, GUI event pumping, traffic recording and thread culture
 * settings. GetConfigValue handles its own setting names and passes any others to the base class.
 * Timing works in two steps: ResetSession or UpdateDeadline stamps a start time, and
 * WaitRemainingTime later computes what is left and hands it to WaitForTimeout, which throws on
 * expiry or on a pending exception. Recording runs through StartRecording, the WriteScriptStep
 * methods and StopRecording, into a file, an in-memory buffer or both.
 */
namespace SqlFunctions
{
    using System;
    using System.IO;
    using System.Threading;
    using System.Windows.Forms;

    internal class ScriptedSession : SessionBase
    {
        protected internal ExpectMatcher Matcher = null;
        /// <summary>
        /// Timeout length in units of TimeoutMilliseconds; 0 means UpdateDeadline starts no window.
        /// </summary>
        protected internal int RetryCount = 0;
        /// <summary>
        /// Start time in milliseconds of the current timeout window, not its end, or 0 when no
        /// window runs; the end is computed in WaitRemainingTime.
        /// </summary>
        protected internal long DeadlineTicks = 0L;
        /// <summary>
        /// When true, activity passed to UpdateTimeoutState does not restart the timeout window.
        /// </summary>
        protected internal bool AbsoluteTimeoutEnabled = false;
        /// <summary>
        /// Multiplier for RetryCount: 1 when TimeoutInMilliseconds is on, otherwise 1000.
        /// </summary>
        protected internal int TimeoutMilliseconds = 1000;
        protected internal int ActivityCount = 0;
        /// <summary>
        /// Last activity time in milliseconds, or 0 while ActivityCount is 0.
        /// </summary>
        protected internal long ActivityTicks = 0L;
        protected internal Thread OwnerThread = null;
        /// <summary>
        /// Stack of earlier owner threads, pushed by PushOwnerThread and popped by
        /// UsesManagedSecurity; entries may be null.
        /// </summary>
        private ObjectList ownerThreads = new ObjectList();
        protected internal bool SynchronizeEventsEnabled = false;
        private bool useMasterThread = true;
        private bool guiAvailable = false;
        /// <summary>
        /// Read and written through this class's GetShiftJisFlag and SetPlatformSecurityApi, which
        /// hide the base members of the same names.
        /// </summary>
        private bool customEventQueue = true;
        private string recordFileName = "";
        private OutputStream recordStream = null;
        /// <summary>
        /// In-memory recording target; null while recording to a string is off.
        /// </summary>
        protected internal ByteBuffer RecordBuffer = null;
        private string threadCulture = "";
        private string threadUICulture = "";

        /// <summary>
        /// The base constructor rejects a null synchronization object with error 202 before GUI use
        /// is decided. GUI use is enabled when the thread has a SynchronizationContext. If that
        /// check throws, DefaultGuiAvailable is used instead.
        /// </summary>
        internal ScriptedSession(object oSynchronizing) :
            base(oSynchronizing)
        {
            try
            {
                try
                {
                    // On success the return skips the fallback below, so the fallback runs only
                    // when this check throws.
                    SetGuiAvailable(SynchronizationContext.Current != null);
                    return;
                }
                catch(System.Exception)
                {}
                SetGuiAvailable(DefaultGuiAvailable);
            }
            catch(ExceptionFormatter)
            {}
        }

        protected internal void SetUseMasterThread(bool available)
        {
            useMasterThread = available;
        }
        protected internal bool GetUseMasterThread()
        {
            bool uZ = useMasterThread;
            return uZ;
        }
        protected internal void SetSynchronizeEvents(bool required)
        {
            SynchronizeEventsEnabled = required;
        }
        protected internal bool GetSynchronizeEvents()
        {
            bool uZ = SynchronizeEventsEnabled;
            return uZ;
        }

        /// <summary>
        /// Records the thread from ThreadUtil.U only while useMasterThread is on; ResetSession
        /// calls this only when SynchronizeEventsEnabled is set.
        /// </summary>
        internal void CaptureOwnerThread()
        {
            if (useMasterThread)
            {
                PushOwnerThread(ThreadUtil.U());
            }
        }

        /// <summary>
        /// The previous owner is pushed, even when null, so UsesManagedSecurity can restore it;
        /// passing the thread already set pushes nothing.
        /// </summary>
        internal void PushOwnerThread(Thread thread)
        {
            if (OwnerThread != thread)
            {
                ownerThreads.AddItem(OwnerThread);
                OwnerThread = thread;
            }
        }

        /// <summary>
        /// Hides the base method of this name and restores the most recently pushed owner, or null
        /// once the stack is empty. Example: owner null, then A pushed, then B pushed leaves the
        /// stack [null, A]; two calls give A, then null.
        /// </summary>
        internal new void UsesManagedSecurity()
        {
            if (ownerThreads.GetCount() > 0)
            {
                OwnerThread = (Thread)ownerThreads.GetAt(ownerThreads.GetCount() - 1);
                ownerThreads.RemoveAtIndex(ownerThreads.GetCount() - 1);
            }
            else
            {
                OwnerThread = null;
            }
        }

        public string GetThreadCulture()
        {
            string uZ = threadCulture;
            return uZ;
        }
        public void SetThreadCulture(string culture)
        {
            threadCulture = culture;
        }
        public string GetThreadUICulture()
        {
            string uZ = threadUICulture;
            return uZ;
        }
        public void SetThreadUICulture(string culture)
        {
            threadUICulture = culture;
        }

        /// <summary>
        /// For each name, when cv.e() is false the current value is returned as text, with booleans
        /// as "True" or "False"; otherwise the new value is stored and "" is returned. Names not
        /// handled here go to the base class, which throws error 202 for unknown ones.
        /// </summary>
        protected internal override string GetConfigValue(ConnectionConfig cv)
        {
            if (cv.Q("AbsoluteTimeout") == true)
            {
                if (cv.e() == false)
                {
                    return IsAbsoluteTimeout().ToString();
                }
                SetAbsoluteTimeout(cv.h());
            }
            else if (cv.Q("UseMasterThread") == true)
            {
                if (cv.e() == false)
                {
                    return GetUseMasterThread().ToString();
                }
                SetUseMasterThread(cv.h());
            }
            else if (cv.Q("SynchronizeEvents") == true)
            {
                if (cv.e() == false)
                {
                    return GetSynchronizeEvents().ToString();
                }
                SetSynchronizeEvents(cv.h());
            }
            else if (cv.Q("TimeoutInMilliseconds") == true)
            {
                if (cv.e() == false)
                {
                    // Reports True only while the multiplier is 1; setting it picks 1 or 1000, so
                    // RetryCount 5 means a 5 ms or a 5000 ms window.
                    return (TimeoutMilliseconds == 1).ToString();
                }
                TimeoutMilliseconds = cv.h() ? 1 : 1000;
            }
            else if (cv.Q("GuiAvailable") == true)
            {
                if (cv.e() == false)
                {
                    return IsGuiAvailable().ToString();
                }
                SetGuiAvailable(cv.h());
            }
            else if (cv.Q("RecordToFile") == true)
            {
                if (cv.e() == false)
                {
                    return GetRecordFileName();
                }
                SetRecordFileName(cv.g());
            }
            else if (cv.Q("RecordToString") == true)
            {
                if (cv.e() == false)
                {
                    return (RecordBuffer == null) ? "" : Utf8Encoder.xr(RecordBuffer.x());
                }
                // A match replaces any existing buffer with a new one and discards the text
                // recorded so far; any other value drops the buffer.
                if (Utf8Encoder.FW(cv.D(), "on") == true)
                {
                    RecordBuffer = new ByteBuffer();
                }
                else
                {
                    RecordBuffer = null;
                }
            }
            else if (cv.Q("UseCustomAWTEventQueue") == true)
            {
                if (cv.e() == false)
                {
                    // These bind to this class's customEventQueue accessors, not the base static
                    // SetPlatformSecurityApi, because the derived members hide the base ones.
                    return GetShiftJisFlag().ToString();
                }
                SetPlatformSecurityApi(cv.h());
            }
            else if (cv.Q("ThreadCulture") == true)
            {
                if (cv.e() == false)
                {
                    return GetThreadCulture();
                }
                SetThreadCulture(cv.g());
            }
            else if (cv.Q("ThreadUICulture") == true)
            {
                if (cv.e() == false)
                {
                    return GetThreadUICulture();
                }
                SetThreadUICulture(cv.g());
            }
            else
            {
                return base.GetConfigValue(cv);
            }
            return "";
        }

        public virtual void SetAbsoluteTimeout(bool absoluteTimeout)
        {
            AbsoluteTimeoutEnabled = absoluteTimeout;
        }
        public virtual bool IsAbsoluteTimeout()
        {
            bool uZ = AbsoluteTimeoutEnabled;
            return uZ;
        }
        public void SetRecordFileName(string filename)
        {
            recordFileName = filename;
        }
        public string GetRecordFileName()
        {
            string uZ = recordFileName;
            return uZ;
        }
        /// <summary>
        /// A window that has already started keeps its start time, so its end moves with the new
        /// count at the next WaitRemainingTime. With no window running, nothing starts until
        /// UpdateDeadline.
        /// </summary>
        public virtual void SetRetryCount(int count)
        {
            bool opg = false;
            try
            {
                Monitor.Enter(SyncRoot, ref opg);

                RetryCount = count;
                ThreadUtil.f(SyncRoot);
            }
            finally
            {
                if (opg)
                {
                    Monitor.Exit(SyncRoot);
                }
            }
        }
        /// <summary>
        /// Hides the base GetPendingException and returns the retry count rather than an exception.
        /// </summary>
        public new int GetPendingException()
        {
            int uZ = RetryCount;
            return uZ;
        }
        public new bool GetShiftJisFlag()
        {
            bool uZ = customEventQueue;
            return uZ;
        }
        public new void SetPlatformSecurityApi(bool use)
        {
            customEventQueue = use;
        }

        /// <summary>
        /// Under the lock, this optionally captures the owner thread, restarts the timeout window
        /// and clears PendingException. SecondaryException is left as it is.
        /// </summary>
        internal void ResetSession()
        {
            bool opg = false;
            try
            {
                Monitor.Enter(SyncRoot, ref opg);
                if (SynchronizeEventsEnabled == true)
                {
                    CaptureOwnerThread();
                }
                UpdateDeadline();
                PendingException = null;
            }
            finally
            {
                if (opg)
                {
                    Monitor.Exit(SyncRoot);
                }
            }
        }
        /// <summary>
        /// Stamps the start of a new window; with RetryCount 0 the stamp is 0, which
        /// WaitRemainingTime treats as no deadline.
        /// </summary>
        internal virtual void UpdateDeadline()
        {
            UpdateActivityTime();
            DeadlineTicks = (RetryCount == 0) ? 0L : SystemUtil.GetUnixTimeMilliseconds();
        }
        internal virtual void UpdateActivityTime()
        {
            ActivityTicks = (ActivityCount == 0) ? 0L : SystemUtil.GetUnixTimeMilliseconds();
        }
        public virtual void Interrupt()
        {
            this.SignalInterrupt();
        }
        /// <summary>
        /// Records error 301 unless another exception is already pending, so the next
        /// WaitForTimeout check throws it.
        /// </summary>
        internal virtual void SignalInterrupt()
        {
            bool opg = false;
            try
            {
                Monitor.Enter(SyncRoot, ref opg);
                RecordException(new ExceptionFormatter(301, "Interrupted."));
                ThreadUtil.f(SyncRoot);
            }
            finally
            {
                if (opg)
                {
                    Monitor.Exit(SyncRoot);
                }
            }
        }

        private System.Object GetHttpContext()
        {
            System.Version ver = System.Environment.Version;
            System.Reflection.PropertyInfo pi;
            string name = "System.Web.HttpContext, System.Web, Version=" +
                ver.Major + "." + ver.Minor + ".0.0, Culture=neutral, " +
                "PublicKeyToken=b03f5f7f11d50a3a";
            System.Type tmpType = System.Type.GetType(name);
            if (tmpType != null)
            {
                pi = tmpType.GetProperty("Current");
                if (pi != null)
                {
                    return pi.GetValue(null, null);
                }
            }
            return null;
        }
        /// <summary>
        /// Any failure during the lookup counts as having no HTTP context.
        /// </summary>
        private System.Object TryGetHttpContext()
        {
            try
            {
                return GetHttpContext();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Does nothing when disposing is false, which Dispose passes on a repeat call, or once
        /// disposed. Otherwise it signals an interrupt, so code waiting in WaitForTimeout throws
        /// error 301.
        /// </summary>
        public override void ReleaseResources(bool disposing)
        {
            if (disposing == false || base.IsDisposed == true)
            {
                return;
            }
            SignalInterrupt();
        }

        /// <summary>
        /// Under the lock, a request to enable GUI use holds only when no current HTTP context is
        /// found, so GUI use stays off inside a web request. Disabling always takes effect.
        /// </summary>
        public override void SetGuiAvailable(bool available)
        {
            bool opg = false;
            try
            {
                Monitor.Enter(SyncRoot, ref opg);

                guiAvailable = available;

                if (available == true)
                {
                    guiAvailable = TryGetHttpContext() == null;
                }
            }
            finally
            {
                if (opg)
                {
                    Monitor.Exit(SyncRoot);
                }
            }
        }

        public override bool IsGuiAvailable()
        {
            bool uZ = guiAvailable;
            return uZ;
        }

        /// <summary>
        /// Refreshes the activity time. Unless the timeout is absolute, a running window restarts
        /// from now, so each activity pushes the deadline back. A window that hasn't started
        /// (DeadlineTicks 0) stays unstarted.
        /// </summary>
        public virtual void UpdateTimeoutState(int state)
        {
            UpdateActivityTime();
            if (AbsoluteTimeoutEnabled == false && DeadlineTicks != 0L)
            {
                UpdateDeadline();
            }
        }

        /// <summary>
        /// Remaining time is start + RetryCount × TimeoutMilliseconds − now. Example: start 10000,
        /// RetryCount 5, multiplier 1000 and now 14990 give 10. With no window running, 100 is
        /// used.
        /// </summary>
        internal void WaitRemainingTime()
        {
            int nTillbounce = DeadlineTicks == 0L ? 100 :
                (int)(DeadlineTicks + RetryCount * TimeoutMilliseconds - SystemUtil.GetUnixTimeMilliseconds());
            WaitForTimeout(nTillbounce);
        }

        /// <summary>
        /// Expiry is checked first, so a negative value throws error 201 even when another
        /// exception is pending. Pending exceptions are thrown before and after the pause, so one
        /// recorded during the pause, such as an interrupt, surfaces in this same call.
        /// ThreadUtil.D gets at most 20 (100 becomes 20, 7 stays 7); zero skips the call.
        /// </summary>
        internal virtual void WaitForTimeout(int nTillbounce)
        {
            bool opg = false;
            try
            {
                Monitor.Enter(SyncRoot, ref opg);
                if (nTillbounce < 0)
                {
                    throw new ExceptionFormatter(201, "Timeout.");
                }
                ThrowPendingExceptions();
                if (guiAvailable == true)
                {
                    // Messages are pumped only while GUI use is enabled and this thread runs a
                    // Windows Forms message loop.
                    if (Application.MessageLoop == true)
                    {
                        Application.DoEvents();
                    }
                }
                if (nTillbounce > 0)
                {
                    ThreadUtil.D(SyncRoot, nTillbounce > 20 ? 20 : nTillbounce);
                }
                ThrowPendingExceptions();
            }
            finally
            {
                if (opg)
                {
                    Monitor.Exit(SyncRoot);
                }
            }
        }

        /// <summary>
        /// Any earlier file is closed first. A non-empty name opens a new stream shared for reading
        /// and writing, and an open failure becomes error 303. An empty name leaves only the
        /// buffer, if one exists.
        /// </summary>
        internal void StartRecording()
        {
            StopRecording();
            if (recordFileName.Length > 0)
            {
                try
                {
                    recordStream = new OutputStream(recordFileName, true, FileShare.ReadWrite);
                }
                catch(IOException)
                {
                    throw new ExceptionFormatter(303, "Error opening file to record.");
                }
            }
            if (RecordBuffer != null)
            {
                RecordBuffer.K();
            }
        }

        /// <summary>
        /// An IOException from recordStream.dP is ignored, and the finally block clears the field
        /// in any case, so later writes skip the file.
        /// </summary>
        internal void StopRecording()
        {
            if (recordStream != null)
            {
                try
                {
                    try
                    {
                        recordStream.dP();
                    }
                    catch(IOException)
                    {}
                }
                finally
                {
                    recordStream = null;
                }
            }
        }

        /// <summary>
        /// Writes to both targets when both are active. A file write failure becomes error 304, and
        /// the buffer is then not written.
        /// </summary>
        internal void WriteRecordedData(byte[] data)
        {
            if (recordStream != null)
            {
                try
                {
                    recordStream.dY(data);
                }
                catch(IOException)
                {
                    throw new ExceptionFormatter(304, "Error writing recorded data to file.");
                }
            }
            if (RecordBuffer != null)
            {
                RecordBuffer.D(data);
            }
        }

        internal void WriteScriptStep(int bRead, byte[] b, int nOfs, int nLen)
        {
            WriteScriptStep(bRead, b, nOfs, nLen, "");
        }

        /// <summary>
        /// Returns early when there is no recording target or nothing to record (nLen ≤ 0 and s
        /// empty). bRead 0 writes an expect -exact line and 1 a send -nonewline line, each quoting
        /// the bytes of b from nOfs followed by s. Any other bRead writes nothing.
        /// </summary>
        internal void WriteScriptStep(int bRead, byte[] b, int nOfs, int nLen, string s)
        {
            if ((recordStream == null && RecordBuffer == null) || (nLen <= 0 && s.Length <= 0))
            {
                return;
            }

            switch(bRead)
            {
            case 0:// 0 - read ('expect' in tcl); 
                WriteRecordedData(Utf8Encoder.xM("\r\nexpect -exact \""));
                WriteEscapedBytes(Utf8Encoder.D(b, nOfs, nLen));
                WriteEscapedBytes(Utf8Encoder.xQ(s));
                WriteRecordedData(Utf8Encoder.xM("\"\r\n"));
                break;
            case 1: // 1 - write ('send' in tcl)
                WriteRecordedData(Utf8Encoder.xM("\r\nsend -nonewline \""));
                WriteEscapedBytes(Utf8Encoder.D(b, nOfs, nLen));
                WriteEscapedBytes(Utf8Encoder.xQ(s));
                WriteRecordedData(Utf8Encoder.xM("\"\r\n"));
                break;
            }
            return;
        }
        /// <summary>
        /// Escapes bytes for a double-quoted Tcl string. CR, LF and bytes 0x20 to 0x7a pass
        /// through, with a backslash put before \ $ " [ and ]; every other byte becomes a backslash
        /// and three octal digits.
        /// </summary>
        internal void WriteEscapedBytes(byte [] bytes)
        {
            byte[] bb = new byte[1];
            for (int i=0; i<bytes.Length; i++)
            {
                char c = (char)bytes[i];
                bool printable = c == '\n' || c == '\r' || (c >= 0x20 && c <= 0x7a);
                if (!printable)
                {
                    int n = (int)bytes[i];
                    // Octal digits come from bits 6-8, 3-5 and 0-2: 0x1b (27) gives \033 and 0x7c
                    // (124) gives \174.
                    String s = "\\"+((n>>6)&7) + ((n>>3)&7) + ((n)&7);
                    WriteRecordedData(Utf8Encoder.xM(s));
                }
                else
                {
                    switch(c)
                    {
                    case '\\': case '$': case '"': case '{': case '}': case '[': case ']':                
                        WriteRecordedData(Utf8Encoder.xM("\\"));
                        break;
                    }
                    bb[0] = bytes[i];
                    WriteRecordedData(bb); 
                }
            }
        }

        /// <summary>
        /// Fallback for the constructor when the SynchronizationContext check throws.
        /// </summary>
        private static bool DefaultGuiAvailable = true;
        internal static string[] SessionLabels = new string[] {"CLIENT", "SERVER", "INFO"};
    }
}
