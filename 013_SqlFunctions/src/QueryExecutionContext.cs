/*
 * Holds the per-statement context handed to translators (parameters, options, target table and
 * pushdown analyzer) alongside process-wide static state: two value converters and the log file.
 * Initialize sets that static state from a connection. Converters are set only on the first call
 * and are then shared by every later caller, while logging settings are re-read on each call.
 * GetConverter(true) yields the primary converter and false the secondary.
 */
using System;
using System.Globalization;
using System.Linq.Expressions;

using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class QueryExecutionContext : IQueryContext
	{
		#region Static members
		public static ValueConverter GetConverter( bool primary )
		{
			ValueConverter converter = primary ? primaryConverter : secondaryConverter;
			
			return converter;
		}
		
		public static void Initialize( IDataConnection connection )
		{
			InitializeConverters( connection );
			InitializeLogging( connection );
		}
		
		private static void InitializeConverters( IDataConnection connection )
		{
			CultureInfo primaryCulture, secondaryCulture;
			
			// Converters are set once; later connections reuse the first ones, even when their
			// properties differ.
			bool initialized = primaryConverter != null;
			
			if ( initialized )
			{
				return;
			}
			
			// A ConnectionBase supplies its own converters, with GetCache2 as primary and GetCache
			// as secondary.
			bool isConnectionBase = connection is ConnectionBase;
			
			if ( !isConnectionBase )
			{
				// Otherwise both converters clone the defaults, use the current culture and stop
				// reporting GMT time. They take invalid-date replacement and UTC conversion from
				// connection properties, which read as false when parsing throws.
				primaryCulture = CultureInfo.CurrentCulture;
				secondaryCulture = primaryCulture;
				
				primaryConverter = ValueConverter.Default.Clone();
				primaryConverter.SetReportsGmtTime( false );
				secondaryConverter = ValueConverter.Default.Clone();
				secondaryConverter.SetReportsGmtTime( false );
				primaryConverter.SetCulture( primaryCulture );
				primaryConverter.SetReplaceInvalidDates( GetBoolProperty( connection, "replaceinvaliddateswithnull" ) );
				primaryConverter.SetConvertToUtc( GetBoolProperty( connection, "convertdatetimetogmt" ) );
				secondaryConverter.SetCulture( secondaryCulture );
				secondaryConverter.SetReplaceInvalidDates( GetBoolProperty( connection, "replaceinvaliddateswithnull" ) );
				secondaryConverter.SetConvertToUtc( GetBoolProperty( connection, "convertdatetimetogmt" ) );
			}
			else
			{
				primaryConverter = ( (ConnectionBase) connection ).GetCache2();
				secondaryConverter = ( (ConnectionBase) connection ).GetCache();
			}
		}
		
		private static void InitializeLogging( IDataConnection connection )
		{
			// Verbosity comes from the connection object when it is a ConnectionBase, else from
			// the Verbosity property, read as 0 when parsing throws.
			int verbosity = ( connection is ConnectionBase ) ? ( (ConnectionBase) connection ).GetVerbosity() : GetIntProperty( connection, "Verbosity" );
			
			string file = connection.GetConnectionProperty( "logfile" );
			
			file = string.IsNullOrEmpty( file ) ? null : file;
			
			// Logging is on only when verbosity is at least 5 and logfile is non-empty; otherwise
			// logFile is null, and WriteLog does nothing.
			logFile = verbosity >= LogVerbosityThreshold ? file : null;
		}
		
		public static bool IsLoggingEnabled()
		{
			bool enabled = logFile != null;
			
			return enabled;
		}
		
		public static void WriteLog( string message, int level )
		{
			bool enabled = IsLoggingEnabled();
			
			if ( enabled )
			{
				Logger.Find( logFile ).Log( level, message );
			}
		}
		
		public static void LogMessage( string message )
		{
			WriteLog( message, 6 );
		}

		/// <summary>
		/// Tags a date-time by column type code: 17 sets tag 2, 5 sets tag 1, and 6 or any other
		/// code leaves it untouched.
		/// </summary>
		public static void ApplyTimeMode( FlexibleDateTime value, int dataType )
		{
			bool apply = dataType != 6;
			
			if ( !apply )
			{
				return;
			}
			
			apply = dataType != 17;
			
			if ( !apply )
			{
				value.SetTag( 2 );
				return;
			}
			
			apply = dataType != 5;
			
			if ( !apply )
			{
				value.SetTag( 1 );
			}
		}
		
		private static bool GetBoolProperty( IDataConnection connection, string name )
		{
			// Any exception from lookup or parsing yields false, so a bad value does not throw out
			// of InitializeConverters.
			try
			{
				return Utilities.ParseBoolStrict( connection.GetConnectionProperty( name ), false );
			}
			catch ( Exception )
			{
				return false;
			}
		}
		
		private static int GetIntProperty( IDataConnection connection, string name )
		{
			try
			{
				return Utilities.ParseIntOrDefault( connection.GetConnectionProperty( name ), 0 );
			}
			catch ( Exception )
			{
				return 0;
			}
		}
		#endregion
		
		#region Fields
		private static ValueConverter primaryConverter;
		private static ValueConverter secondaryConverter;
		
		private static string logFile;
		
		/// <summary>
		/// Minimum verbosity at which a configured log file is used.
		/// </summary>
		private static int LogVerbosityThreshold = 5;
		#endregion
		
		#region QueryParameterCollection field
		private QueryParameterCollection parameters;
		#endregion
		
		#region PushdownAnalyzer field
		private PushdownAnalyzer analyzer;
		#endregion
		
		#region Options field
		/// <summary>
		/// Bit flags; GetResultIndex returns them unchanged, and FindParameter tests bit two.
		/// </summary>
		private int options;
		#endregion
		
		#region Target Table field
		private SqlTable targetTable;
		#endregion
		
		#region QueryExecutionContext constructor
		public QueryExecutionContext( QueryParameterCollection parameters, int options, SqlTable targetTable, PushdownAnalyzer analyzer )
		{
			this.analyzer = analyzer;
			this.parameters = parameters;
			this.options = options;
			this.targetTable = targetTable;
		}
		#endregion
		
		#region Statement Context method
		public PushdownAnalyzer GetStatementContext()
		{
			PushdownAnalyzer result = analyzer;
			
			return result;
		}
		#endregion
		#region Parameters method
		public QueryParameterCollection GetParameters()
		{
			QueryParameterCollection result = parameters;
			
			return result;
		}
		#endregion
		#region Options method
		public int GetResultIndex()
		{
			int result = options;
			
			return result;
		}
		#endregion
		#region Target Table method
		public SqlTable GetTargetTable()
		{
			SqlTable result = targetTable;
			
			return result;
		}
		#endregion
		
		#region Parameter By Name method
		public QueryParameter FindParameter( string name )
		{
			QueryParameterCollection collection = GetParameters();
			string parameterName;
			
			// With no parameters the lookup throws unless bit two of options is set; in that case
			// it returns a parameter with that name, type code 16 and value "0".
			bool hasParameters = collection != null && collection.Count != 0;
			
			if ( !hasParameters )
			{
				bool allowMissing = CacheModeFlags.HasBitTwo( options );
				
				if ( !allowMissing )
				{
					throw new Exception( "Parameters not assigned" );
				}
				
				return new QueryParameter( name, 16, (object) "0" );
			}
			
			bool keepName = name[0] != '@' && ( name[0] != '?' || !( name.Length > 1 ) );
			
			if ( !keepName )
			{
				name = StringSlicer.Substring( name, 1 );
			}
			
			// The first match in collection order wins; if none matches, the error message shows
			// the stripped name.
			foreach ( QueryParameter parameter in collection )
			{
				parameterName = parameter.GetName();
				
				keepName = parameterName[0] != '@' && ( parameterName[0] != '?' || !( parameterName.Length > 1 ) );
				
				if ( !keepName )
				{
					parameterName = StringSlicer.Substring( parameterName, 1 );
				}
				
				if ( StringHelper.EqualsIgnoreCase( name, parameterName ) )
				{
					return parameter;
				}
			}
			
			throw new Exception( "Parameter '" + name + "' not found" );
		}
		#endregion
	}
}
