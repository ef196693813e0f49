/*
 * Base session holding process-wide security and FIPS switches, per-session charset settings,
 * error slots shared across threads, and the lock object that every synchronized method uses.
 * Worker code records errors with RecordException, and ThrowPendingExceptions rethrows them later
 * on the waiting thread; both run under SyncRoot. GetProperty reads or changes settings by name
 * through the virtual GetConfigValue, so subclasses see names first. Dispose and the finalizer
 * both end in the virtual ReleaseResources, which is empty here.
 */
namespace SqlFunctions
{
    using System;
    using System.Threading;

    internal class SessionBase : IDisposable
    {
        /// <summary>
        /// Set to true only by the static constructor, when the Mono.Runtime type can be found.
        /// </summary>
        protected static bool NotMonoRuntime = false;

        public static bool IsNotMonoRuntime()
        {
            bool uZ = NotMonoRuntime;
            return uZ;
        }
        
        public static byte[] EmptyBytes = new byte[0];
        public static char[] EmptyChars = new char[0];

        public static byte[] CarriageReturnBytes = new byte[]{0x0d};
        public static byte[] LineFeedBytes       = new byte[]{0x0a};
        public static byte[] CrLfBytes           = new byte[]{0x0d, 0x0a};
        public static byte[] DoubleCrLfBytes     = new byte[]{0x0d, 0x0a, 0x0d, 0x0a};
        public static string NewLineText = "\r\n";
        public static byte[] NewLineBytes = Utf8Encoder.xM(NewLineText);

        public static string BackslashText = @"\";
        /// <summary>
        /// Static, so a change made through any session applies to every session.
        /// </summary>
        public static bool PlatformSecurityEnabled = true;
        public static bool FipsCompliant = false;

        public static bool IsWindowsPlatform()
        {
            PlatformID platform = Environment.OSVersion.Platform;
            bool uZ = platform == PlatformID.Win32NT
                || platform == PlatformID.Win32S
                || platform == PlatformID.Win32Windows
                || platform == PlatformID.WinCE;
            return uZ;
        }

		/// <summary>
		/// Enabling throws error 702 when IsNotMonoRuntime is true and the OS isn't Windows;
		/// disabling is always accepted.
		/// </summary>
		public static void SetPlatformSecurityApi(bool use)
		{
			if(use == true)
			{
				string s1 = "The 'UsePlatformSecurityAPI' functionality is unavailable "+
					"in current platform.";
				if(IsNotMonoRuntime() && !IsWindowsPlatform())
				{
					throw new ExceptionFormatter(702, s1);
				}
			}
			PlatformSecurityEnabled = use;
		}
		
		/// <summary>
		/// A configuration read failure is swallowed so the type initializer can't throw. When
		/// Mono.Runtime is present, platform security starts enabled only on Windows.
		/// </summary>
		static SessionBase()
		{
			try
			{
				System.Configuration.ConfigurationSettings.GetConfig("");
			}
			catch(System.Exception)
			{}

			bool isRunningOnMono = Type.GetType("Mono.Runtime") != null;
			if(isRunningOnMono)
			{
				NotMonoRuntime = true;
				PlatformSecurityEnabled = IsWindowsPlatform();
			}
		}

        public void SetForceManaged(bool forceManaged)
        {
            ForceManaged = forceManaged;
        }

        /// <summary>
        /// True when this session forces managed code or when platform security is off
        /// process-wide.
        /// </summary>
        public bool UsesManagedSecurity()
        {
            bool uZ = ForceManaged || !PlatformSecurityEnabled;
            return uZ;
        }

        public bool IsClosed = false;
        protected internal PropertyBag Properties = new PropertyBag(false);
        /// <summary>
        /// First recorded error not yet rethrown; set by RecordException and cleared as
        /// ThrowPendingExceptions throws it.
        /// </summary>
        protected internal ExceptionFormatter PendingException = null;
        protected internal ExceptionFormatter SecondaryException = null;
        protected internal bool IsDisposed = false;
        protected internal object SyncRoot = null;
        protected internal bool ForceManaged = false;
		
		/// <summary>
		/// Rejects a null lock object with error 202, then sets the charset mode from
		/// GetShiftJisFlag. That call binds to the virtual int method: ScriptedSession's bool
		/// GetShiftJisFlag hides it rather than overrides it, so it is not the one used here.
		/// </summary>
		protected internal SessionBase(object oSynchronizing)
		{
			SetSyncRoot(oSynchronizing);
			SetCharsetMode(GetShiftJisFlag());
		}
		
		/// <summary>
		/// Exceptions are swallowed because an exception escaping a finalizer ends the process.
		/// </summary>
		~SessionBase()
		{
            try
            {
                Dispose();
            }
            catch
            {
            }
        }
		
		/// <summary>
		/// A repeat call passes false to ReleaseResources. The finally block marks the session
		/// disposed and suppresses finalization even when ReleaseResources throws.
		/// </summary>
		public void Dispose()
		{
			try 
			{	
				ReleaseResources(! IsDisposed);
			}
			finally 
			{
				IsDisposed = true;
				GC.SuppressFinalize(this);
			}
		}
		
		public virtual void ReleaseResources(bool disposing)
		{
		}

        public void SetSyncRoot(object oSynchronizing)
        {
            if (oSynchronizing == null)
            {
                throw new ExceptionFormatter(202, "Synchronization object cannot be null.");
            }
            SyncRoot = oSynchronizing;
        }

		/// <summary>
		/// Returns 1 when the CodePage of the encoding from Utf8Encoder.e() is 932, otherwise 0;
		/// the constructor uses it as the initial charset mode.
		/// </summary>
		protected internal virtual int GetShiftJisFlag()
		{
            int uZ;
            if (Utf8Encoder.e().CodePage == 932)
            {
                uZ = 1;
            }
            else
            {
                uZ = 0;
            }
            return uZ;
        }
		
#region GUI_Available
		
		public virtual void SetGuiAvailable(bool available)
		{}
		
		public virtual bool IsGuiAvailable()
		{
            bool uZ = false;
            return uZ;
        }
		
        #endregion

#region Charset

        public virtual void SetCharsetMode(int mode)
        {
            Properties.x(mode);
        }

        public virtual int GetCharsetMode()
        {
            int uZ = Properties.K();
            return uZ;
        }

        public virtual void SetCharset(string charset)
        {
            Properties.Q(charset);
        }

        public virtual string GetCharset()
        {
            string uZ = Properties.x();
            return uZ;
        }
        #endregion

        public virtual void RecordException(Exception e)
        {
            bool opg = false;
            try
            {
                Monitor.Enter(SyncRoot, ref opg);

                //
                // NOTE: as soon as exception is set subsequent
                //       calls to setException() are effectively 
                //       ignored.
                //
                if (e == null)
                {
                    PendingException = null;
                }
                else
                {
                    if (PendingException == null)
                    {
                        // Other exception types are wrapped in a new ExceptionFormatter, so
                        // ThrowPendingExceptions always throws that type.
                        PendingException = e is ExceptionFormatter ? (ExceptionFormatter)e : new ExceptionFormatter(e);
                    }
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
		
		protected internal ExceptionFormatter GetPendingException()
		{
            ExceptionFormatter uZ = PendingException;
            return uZ;
        }
		
		/// <summary>
		/// Each slot is cleared in a finally block as it is thrown, so every error is reported
		/// once. Only one is thrown per call: with both set, the first call throws PendingException
		/// and the next throws SecondaryException.
		/// </summary>
		protected internal void ThrowPendingExceptions()
		{
            bool opg = false;
            try
            {
                Monitor.Enter(SyncRoot, ref opg);

                if (PendingException != null)
                {
                    try
                    {
                        throw PendingException;
                    }
                    finally
                    {
                        PendingException = null;
                    }
                }
                if (SecondaryException != null)
                {
                    try
                    {
                        throw SecondaryException;
                    }
                    finally
                    {
                        SecondaryException = null;
                    }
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
		
		/// <summary>
		/// When cv.e() is false the current value is returned as text; otherwise the value is
		/// stored and "" is returned. The Internal and Managed names are the inverse of
		/// UsePlatformSecurityAPI, and charset and encoding are aliases. Any other name throws
		/// error 202 quoting cv.B().
		/// </summary>
		protected internal virtual string GetConfigValue(ConnectionConfig cv)
		{
            if (cv.Q("UsePlatformSecurityAPI") == true)
            {
                if (cv.e() == false)
                {
                    return PlatformSecurityEnabled.ToString();
                }
                SetPlatformSecurityApi(cv.h());
            }
            else if (cv.Q("UseInternalSecurityAPI") == true
                || cv.Q("UseManagedSecurityAPI") == true)
            {
                if (cv.e() == false)
                {
                    return (! PlatformSecurityEnabled).ToString();
                }
                SetPlatformSecurityApi(! cv.h());
            }
            else if (cv.Q("UseFIPSCompliantAPI") == true)
            {
                if (cv.e() == false)
                {
                    return FipsCompliant.ToString();
                }
                FipsCompliant = cv.h();
                CryptoProviderConfig.O(FipsCompliant);
            }
            else if (cv.Q("CryptoProvider") == true)
            {
                if (cv.e() == false)
                {
                    return CryptoProviderConfig.U().uv();
                }
                CryptoProviderConfig.r(cv.D());
            }
            else if (cv.Q("charset") == true || cv.Q("encoding") == true)
            {
                if (cv.e() == false)
                {
                    return GetCharset();
                }
                SetCharset(cv.g());
            }
            else if (cv.Q("charsetmode") == true)
            {
                if (cv.e() == false)
                {
                    return GetCharsetMode().ToString();
                }
                SetCharsetMode(cv.U());
            }
            else
            {
                throw new ExceptionFormatter(202, "Unknown config property name \"" + cv.B() + "\".");
            }
            return "";
        }

        /// <summary>
        /// Dispatches through the virtual GetConfigValue, so a subclass's names are matched before
        /// these.
        /// </summary>
        public string GetProperty(string sPortableConfigProperty)
        {
            string uZ = GetConfigValue(new ConnectionConfig(sPortableConfigProperty));
            return uZ;
        }

        /// <summary>
        /// A null argument reports code 0 with "OK".
        /// </summary>
        public void ReportError(ExceptionFormatter e)
        {
            if (e == null)
            {
                OnError(0, "OK");
            }
            else
            {
                OnError(e.W(), e.Q());
            }
        }
        
        public virtual void OnError(int code, string message)
		{}
		
        public virtual int CompareOrdinal(string leftside, string rightside)
        {
            int uZ = String.Compare(leftside, rightside, StringComparison.Ordinal);
            return uZ;
        }
		
        /// <summary>
        /// Both sides are lowercased with the current culture before the ordinal comparison.
        /// </summary>
        public virtual int CompareIgnoreCase(string leftside, string rightside)
        {
            int uZ = CompareOrdinal(leftside.ToLower(), rightside.ToLower());
            return uZ;
        }

        /// <summary>
        /// Each length is clamped to its own string: "abc" and "abcdef" with length 5 use 3 and 5.
        /// Those counts go with each lowercased string to Utf8Encoder.r.
        /// </summary>
        public virtual int CompareIgnoreCaseLength(string leftside, string rightside, int length)
        {
            int n = Math.Min(leftside.Length, length);
            int o = Math.Min(rightside.Length, length);

            int uZ = CompareOrdinal(
                Utf8Encoder.r(leftside.ToLower(), 0, n), 
                Utf8Encoder.r(rightside.ToLower(), 0, o));
            return uZ;
        }

        public virtual int CompareOrdinalLength(string leftside, string rightside, int length)
        {
            int n = Math.Min(leftside.Length, length);
            int o = Math.Min(rightside.Length, length);

            int uZ = CompareOrdinal(
                Utf8Encoder.r(leftside, 0, n), 
                Utf8Encoder.r(rightside, 0, o));
            return uZ;
        }
    }
}
