/*
 * Holds the state of one statement: the statement, its parameters, timeout value, target table,
 * translator and visited tables. It resolves parameter references by name. Static members hold
 * value converters and a log file path shared by all instances, set by Initialize from a session:
 * converters on the first call only, logging on every call. Logging is on only while a log file
 * path is stored, which requires the session's verbosity to reach minimumLogVerbosity.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using EvdeFen;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class StatementContext : ISqlStatementState
	{
		/// <summary>
		/// Both converters are shared by every instance and stay null until Initialize runs.
		/// </summary>
		private static DataValueConverter resultConverter;

		private static DataValueConverter parameterConverter;

		private IDataStatement statement;

		private QueryParameterCollection parameters;

		private QueryTranslator translator;

		private int timeout;

		private SqlTable targetTable;

		/// <summary>
		/// The constructor does not set this field, so it stays null until SetVisitedTables is
		/// called.
		/// </summary>
		private HashSet<SqlTable> visitedTables;

		private static int minimumLogVerbosity = 5;

		/// <summary>
		/// A non-null path means logging is on.
		/// </summary>
		private static string logFile;

		/// <summary>
		/// Returns the result converter when forResults is true and the parameter converter
		/// otherwise; either is null before Initialize.
		/// </summary>
		public static DataValueConverter GetParser(bool forResults)
		{
				DataValueConverter converter = forResults ? resultConverter : parameterConverter;
				return converter;
		}

		public static void Initialize(IDataSession session)
		{
			InitializeConverters(session);
			InitializeLogging(session);
		}

		/// <summary>
		/// Runs only while resultConverter is null, so the first session initialized fixes both
		/// converters for all later ones.
		/// </summary>
		private static void InitializeConverters(IDataSession session)
		{
			System.Globalization.CultureInfo resultCulture, parameterCulture;
			bool flag = resultConverter == null;
			if (!flag)
			{
			}
			else
			{
				// A DataConnection supplies its own type maps. Any other session gets clones of
				// the default converter, configured from connection properties.
				if (session is DataConnection)
				{
						resultConverter = session.GetResultTypeMap();
						parameterConverter = session.GetParameterTypeMap();
				}
				else
				{
						resultCulture = System.Globalization.CultureInfo.CurrentCulture;
						parameterCulture = resultCulture;
						// Both clones get ConvertToGmt off, the current culture, and the same two
						// flags read from the replaceinvaliddateswithnull and convertdatetimetogmt
						// properties.
						resultConverter = DataValueConverter.Instance.Clone();
						(resultConverter).SetConvertToGmt(false);
						parameterConverter = DataValueConverter.Instance.Clone();
						(parameterConverter).SetConvertToGmt(false);
						(resultConverter).SetCulture(resultCulture);
						(resultConverter).SetReplaceInvalidDates(GetBoolProperty(session, "replaceinvaliddateswithnull"));
						(resultConverter).SetConvertFromGmt(GetBoolProperty(session, "convertdatetimetogmt"));
						(parameterConverter).SetCulture(parameterCulture);
						(parameterConverter).SetReplaceInvalidDates(GetBoolProperty(session, "replaceinvaliddateswithnull"));
						(parameterConverter).SetConvertFromGmt(GetBoolProperty(session, "convertdatetimetogmt"));
				}
			}
		}

		/// <summary>
		/// Runs on every Initialize, so the last session replaces the log file. Example: verbosity
		/// 4 with a logfile set leaves logging off, and verbosity 5 with an empty logfile does too.
		/// </summary>
		private static void InitializeLogging(IDataSession session)
		{
			int verbosity = session is DataConnection ? ((DataConnection) session).GetVerbosity() : GetIntProperty(session, "Verbosity");
			string file = session.GetConnectionProperty("logfile");
			file = string.IsNullOrEmpty(file) ? null : file;
			logFile = verbosity >= minimumLogVerbosity ? file : null;
		}

		public static bool IsLoggingEnabled()
		{
			bool enabled = !(logFile == null);
			return enabled;
		}

		/// <summary>
		/// Does nothing while logging is off; otherwise it sends level and message to the sink for
		/// the stored file with fixed source labels.
		/// </summary>
		public static void WriteLog(string message, int level)
		{
			bool enabled = IsLoggingEnabled();
			if (!enabled)
			{
			}
			else
			{
				LogSink.Peek(logFile).LogWithSource(level, message, "SQL ", "Messag");
			}
		}

		public static void LogMessage(string message)
		{
			WriteLog(message, 6);
		}

		/// <summary>
		/// Level 17 sets tag 2 and level 5 sets tag 1; level 6 and every other level leave value
		/// untouched.
		/// </summary>
		public static void ApplyLogLevel(FlexibleDateTime value, int level)
		{
			bool flag = !(level == 6);
			if (!flag)
			{
			}
			else
			{
				flag = !(level == 17);
				if (!flag)
				{
					value.SetTag(2);
				}
				else
				{
					flag = !(level == 5);
					if (!flag)
					{
						value.SetTag(1);
					}
				}
			}
		}

		/// <summary>
		/// Any exception yields false, which is also the default given to the conversion.
		/// </summary>
		private static bool GetBoolProperty(IDataSession session, string name)
		{
			try
			{
				return StringUtil.ToBoolean(session.GetConnectionProperty(name), false);
			}
			catch (System.Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Any exception yields 0, which is also the default given to the conversion.
		/// </summary>
		private static int GetIntProperty(IDataSession session, string name)
		{
			try
			{
				return StringUtil.ToInt32(session.GetConnectionProperty(name), 0);
			}
			catch (System.Exception)
			{
				return 0;
			}
		}

		public StatementContext(IDataStatement statement, QueryParameterCollection parameters, int timeout, SqlTable targetTable, QueryTranslator translator)
		{
			this.statement = statement;
			this.translator = translator;
			(this).parameters = parameters;
			(this).timeout = timeout;
			this.targetTable = targetTable;
		}

		public QueryTranslator GetContext()
		{
			QueryTranslator result = translator;
			return result;
		}

		public QueryParameterCollection GetParameters()
		{
			QueryParameterCollection result = (this).parameters;
			return result;
		}

		public int GetTimeout()
		{
			int result = (this).timeout;
			return result;
		}

		public SqlTable GetTargetTable()
		{
			SqlTable result = targetTable;
			return result;
		}

		public ColumnResolver GetOptions()
		{
			ColumnResolver result = translator.GetTranslator();
			return result;
		}

		public ExecutionSettings GetSchema()
		{
			ExecutionSettings result = translator.GetMetadata();
			return result;
		}

		public HashSet<SqlTable> GetVisitedTables()
		{
			HashSet<SqlTable> result = visitedTables;
			return result;
		}

		public void SetVisitedTables(HashSet<SqlTable> tables)
		{
			visitedTables = tables;
		}

		public IDataStatement GetStatement()
		{
			IDataStatement result = statement;
			return result;
		}

		public QueryParameter FindParameter(string name)
		{
			QueryParameterCollection collection = this.GetParameters();
			QueryParameter parameter;
			string parameterName;
			QueryParameter result;
			bool flag = collection != null && collection.Count != 0;
			if (!flag)
			{
				// With no parameters at all, the timeout value is tested with
				// ConnectionModeFlags.HasFlagTwo. If it passes, a TEXT parameter holding "0" under
				// the requested name is returned; otherwise an exception is thrown.
				flag = ConnectionModeFlags.HasFlagTwo((this).timeout);
				if (!flag)
				{
					throw new System.Exception("Parameters not assigned");
				}

				result = new QueryParameter(name, SqlValueType.TEXT, (object) "0");
			}
			else
			{
				flag = name[0] != '@' && (name[0] != '?' || !(name.Length > 1));
				if (!flag)
				{
					name = StringUtil2.Substring(name, 1);
				}

				SqlCollectionEnum<QueryParameter> enumerator = collection.GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						parameter = enumerator.Current;
						parameterName = parameter.GetName();
						// Stored names are stripped the same way before comparison, and the first
						// match is returned.
						flag = parameterName[0] != '@' && (parameterName[0] != '?' || !(parameterName.Length > 1));
						if (!flag)
						{
							parameterName = StringUtil2.Substring(parameterName, 1);
						}

						flag = !TextUtil.EqualsIgnoreCase(name, parameterName);
						if (!flag)
						{
							return parameter;
						}
					}
				}
				finally
				{
					flag = enumerator == null;
					if (!flag)
					{
						((System.IDisposable) enumerator).Dispose();
					}
				}

				// The message shows the name after its prefix was stripped.
				throw new System.Exception("Parameter '" + name + "' not found");
			}

			return result;
		}
	}
}
