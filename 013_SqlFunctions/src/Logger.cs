/*
 * Shared, reference-counted loggers keyed by their upper-cased target. Acquire registers a Logger
 * or reuses one, and WriteLog filters and formats each message and queues it in LogList. AddLog
 * then starts a LogWriter thread that drains the list to the console or a file, while sink-event
 * targets only reach a listener and are never queued. Release decrements the count and, at zero,
 * stops the writer, waits for its thread and drops the entry. LogList is the lock shared by the
 * queue, the writer's idle wait and Stop.
 */
using System;
using System.Threading;

namespace SqlFunctions {
	class Logger {
		private const int LOGTYPE_FILE = 1;
		private const int LOGTYPE_CONSOLE = 2;
		private const int LOGTYPE_SINKEVENT = 3;
		private const string CONSOLE_URI = "STDOUT://";
		private const string EVENTSINK_URI = "SINKEVENT://";

		/// <summary>
		/// The upper-cased key used in objMap; SchemaTable keeps the target in its original case
		/// and becomes the writer's path.
		/// </summary>
		private string LogSchema;
		private string SchemaTable;
		private int refCnt;
		private long lMaxFileSize;

		private ObjectList LogList;
		private Thread thLogging;
		private LogWriter LogOutputObj;
		private ILineWriter LineWriter;

		private int dLogLevel = 0;
		private string sLogMsgPre = null;

		private long lErrCntDrop = 0;
		private int LogType;

		private Logger(string csSchema, string csTable, int loggerType) {
			LogList = new ObjectList();
			LogSchema = csSchema;
			SchemaTable = csTable;
			dLogLevel = 0;
			lMaxFileSize = 0;
			refCnt = 0;
			LogOutputObj = null;
			thLogging = null;
			LogType = loggerType;
		}

		public void SetListener(ILineWriter lineWriter) {
			LineWriter = lineWriter;
		}

		public string GetKey() {
			return LogSchema;
		}

		public void SetHeader(string _sLogMsgPre) {
			sLogMsgPre = _sLogMsgPre;
		}

		/// <summary>
		/// File targets pass through FileHandle.GetDisplayPath before ToUpper, so targets that
		/// differ only in case share one logger. Reuse raises the level to the highest one
		/// requested, and a null or empty target returns null.
		/// </summary>
		public static Logger Acquire(string csSchema, int intLogLevel, string maxFileSize) {
			Logger loggerObj;
			string csSchemaLocal = csSchema;
			int loggerType;

			lock (objMap) {
				loggerObj = null;
				loggerType = GetLogType(csSchemaLocal);
				if (csSchemaLocal != null && loggerType == LOGTYPE_FILE) {
					csSchemaLocal = new FileHandle(csSchema).GetDisplayPath();
				}

				if (csSchemaLocal != null && csSchemaLocal.Length > 0) {
					string strKEY = csSchemaLocal.ToUpper();
					if (objMap.ContainsKey(strKEY)) {
						loggerObj = (Logger)objMap.GetValue(strKEY);
						loggerObj.refCnt++;
						if (intLogLevel > loggerObj.dLogLevel) {
							loggerObj.dLogLevel = intLogLevel;
						}
					} else {
						loggerObj = new Logger(strKEY, csSchemaLocal, loggerType);
						loggerObj.dLogLevel = intLogLevel;
						loggerObj.lMaxFileSize = Utilities.ParseSizeBytes(maxFileSize);
						loggerObj.refCnt = 1;

						objMap.ReplaceValue(strKEY, loggerObj);
					}
				}
				return loggerObj;
			}
		}


		/// <summary>
		/// Unlike Acquire, an unknown target gives a new Logger that isn't registered and has a
		/// count of zero.
		/// </summary>
		public static Logger Find(string csSchema) {
			Logger loggerObj;
			string csSchemaLocal = csSchema;
			int loggerType;

			lock (objMap) {
				loggerObj = null;
				loggerType = GetLogType(csSchemaLocal);
				if (csSchemaLocal != null && loggerType == LOGTYPE_FILE) {
					csSchemaLocal = new FileHandle(csSchema).GetDisplayPath();
				}

				if (csSchemaLocal != null && csSchemaLocal.Length > 0) {
					string strKEY = csSchemaLocal.ToUpper();
					if (objMap.ContainsKey(strKEY)) {
						loggerObj = (Logger)objMap.GetValue(strKEY);
					}
					else {
						loggerObj = new Logger(strKEY, csSchemaLocal, loggerType);
					}
				}
				return loggerObj;
			}
		}


		public static void Release(string csSchema) {
			Logger loggerObj;

			lock (objMap) {

				// The key is looked up as given, not upper-cased, so callers must pass the value
				// GetKey returns.
				if (!Utilities.IsNullOrEmpty(csSchema) && objMap.ContainsKey(csSchema)) {
					loggerObj = (Logger)objMap.GetValue(csSchema);
					loggerObj.refCnt--;
					if (loggerObj != null && loggerObj.refCnt == 0) {
						loggerObj.Close();
						// Spins until the writer thread ends, and objMap stays locked meanwhile.
						loggerObj.WaitForWorker();

						if (objMap.ContainsKey(csSchema)) {
							objMap.Remove(csSchema);
						}
					}
				}
			}
		}

		public void WaitForWorker() {
			if (thLogging != null) {
				while (thLogging.IsAlive) ;
			}

		}
	
		public void Log(int logLevel, string logString) {
			WriteLog(logLevel, logString, null, true);
		}

		public void LogFormat(int logLevel, string logString, string[] otherArguments) {
			WriteLog(logLevel, logString, otherArguments, true);
		}

		public void WriteLog(int logLevel, string logString, string[] otherArguments, bool addTimestamp) {

			string strMessage;
			TextBuilder sbLogTextLog;
			string strTime;
			int i = 0;
			char c;
			string s;


			// An empty target or null text logs nothing. Level -1 always passes; with level 2 set,
			// a message at 3 is dropped and one at 1 is kept.
			if (!Utilities.IsNullOrEmpty(SchemaTable) && logString != null) {

				//a listener receives every message, otherwise the level decides.
				if (LineWriter == null && (logLevel != -1) && (logLevel > dLogLevel)) {
					return;
				}
				
				strMessage = logString;

				if (otherArguments != null && otherArguments.Length > 0) {
					strMessage = Utilities.FormatWithArgs(logString, otherArguments);
				}

				sbLogTextLog = new TextBuilder();
				if (!Utilities.IsNullOrEmpty(sLogMsgPre)) {
					sbLogTextLog.Append(sLogMsgPre);
				}
				if (addTimestamp == true && LineWriter == null) {
					strTime = DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:ss.fffzzzz");

					//Leading line breaks and tabs are kept in front of the timestamp.
					while (i < strMessage.Length) {
						c = strMessage[i];
						if (c == '\r' || c == '\n' || c == '\t') {
							sbLogTextLog.Append(c);
						}
						else {
							break;
						}
						i++;
					}


					// For example, "\n\tdone" at level 3 becomes "\n\t", the time, a tab, "3", a
					// tab and "done".
					sbLogTextLog.Append(strTime).Append("\t").Append((object)logLevel).Append("\t").Append(StringSlicer.Substring(strMessage, i));
				}
				else {
					sbLogTextLog.Append(strMessage);
				}

				if (LineWriter != null) {
					LineWriter.WriteIndented(sbLogTextLog.ToString(), logLevel);
				}

				//we will log message to the Internal list only if the Maximum messages (currently 25000) is
				//not reached. Else just increment the error count. The message will be dropped.
				if (LogType != LOGTYPE_SINKEVENT) {
					if (LogList.GetCount() >= 25000) {
						lErrCntDrop++;
					}
					else {
						// The drop notice is logged through Log before this message; the count is
						// reset first, so that inner call does not report again.
						if (lErrCntDrop > 0) {
							s = "Dropped " + lErrCntDrop + " messages due to exceeding the maximum log messages size.";
							lErrCntDrop = 0;
							Log(logLevel, s);
						}
						AddLog(sbLogTextLog.ToString());
					}
				}
			}
		}

		private void Close() {
			if (LogOutputObj != null) {
				lock (LogList) {
					// Taken under LogList's lock, the same lock Run holds when it checks for the
					// stop.
					LogOutputObj.Stop();
				}
			}
		}
			
		private void AddLog(string strLog) {
			lock (LogList) {
				LogList.Add(strLog);
				Createthread();
				// Wakes a writer that is idling in Run's 100 ms wait, so the line is written at
				// once.
				Pulse(LogList);
			}
		}

		private void Createthread() {
			if (LogOutputObj == null) {
				if (LogType == LOGTYPE_CONSOLE) {
					LogOutputObj = new ConsoleLogWriter(SchemaTable, LogList);
				}
				else {
					// Any target that isn't a console target is written as a file here, since
					// sink-event loggers never reach AddLog.
					LogOutputObj = new FileLogWriter(SchemaTable, lMaxFileSize, LogList);
				}
			}

			// The writer thread ends after about 2 s of idleness and is started again here on the
			// next message; one still exiting is joined first, as the new one shares its writer.
			if (thLogging == null || !thLogging.IsAlive || LogOutputObj.Exiting) {
				if (thLogging != null) {
					thLogging.Join();
				}
				LogOutputObj.Exiting = false;
				thLogging = new Thread(new ThreadStart(LogOutputObj.Run));
				thLogging.Start();
			}
		}

		private static int GetLogType(string csLogUri) {
			int loggerType;
			if (Utilities.StartsWithOption(csLogUri, EVENTSINK_URI, true)) {
				loggerType = LOGTYPE_SINKEVENT;
			}
			else if (Utilities.StartsWithOption(csLogUri, CONSOLE_URI, true)) {
				loggerType = LOGTYPE_CONSOLE;
			}
			else {
				// Any target without the sink or console prefix counts as a file target.
				loggerType = LOGTYPE_FILE;
			}

			 return loggerType;
		}

		static private void Pulse(Object obj) {
			Monitor.PulseAll(obj);
		}
		/// <summary>
		/// Registry of live loggers; Acquire, Find and Release each lock on it.
		/// </summary>
		static private PropertyMap objMap = new PropertyMap();
	}
}
