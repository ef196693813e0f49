/*
 * Maps message texts to the text shown for them and turns exceptions into multi-line reports. The
 * constructor fills a table keyed by the message text callers pass. Localize returns the table's
 * entry for messages of the MessageFormatter2 resource and otherwise falls back to the message
 * itself. DescribeException walks an exception and its chain of inner exceptions into a
 * TextBuffer. A single shared instance is exposed as Default.
 */
using System;

namespace MongoDbProvider
{
	internal class LocalizedMessages2 : IPathResolver
	{
		private TypedHashtable<string, string> messages = null;

		protected LocalizedMessages2()
		{
			// Most entries map a text to itself, so Localize returns it unchanged; others reword
			// it, and the access-denied entry holds Japanese text. Entries need not keep the key's
			// placeholders: the text for the port message uses only {0}.
			messages = new TypedHashtable<string, string>();
			messages.Replace("Cannot read bytes from the stream.", "Cannot read bytes from the stream.");
			messages.Replace("Cannot write bytes to the stream.", "Cannot write bytes to the stream.");
			messages.Replace("The request operation timed out.", "The request operation is timeout.");
			messages.Replace("This operation is not supported.", "The operation is not supported.");
			messages.Replace("The {0} protocol is not supported in this version of {1}.", "The {0} protocol is not supported in this version of {1}.");
			messages.Replace("The remoting server can't write to the log file at '{0}'. Error: {1}.", "The remoting server can't write to the log file at '{0}'. Error: {1}.");
			messages.Replace("The connection string cannot be empty.", "The connection string cannot be empty.");
			messages.Replace("The database [{0}] connection string is {1}.", "The database [{0}] connection string is {1}.");
			messages.Replace("Connection test successful.", "Test connection successful.");
			messages.Replace("{0} running on port {1}.", "{0} remoting server starts.");
			messages.Replace("{0} remoting server is starting.", "{0} remoting server is starting.");
			messages.Replace("Local port: {0}.", "Local port: {0}.");
			messages.Replace("Error: {0}", "Error: {0}");
			messages.Replace("The remoting daemon cannot be started.", "The remoting daemon could not be started.");
			messages.Replace("Display this help and exit.", "Display this help and exit.");
			messages.Replace("The database that clients will use to connect. If multiple databases are specified in the config file, connections are allowed to only the database specified on the command line.", "The database that clients will use to connect. If multiple databases are specified in the config file, connections are allowed to only the database specified on the command line.");
			messages.Replace("The user allowed to connect. Use a configuration file to configure multiple users. If a user is specified on the command line, then only that user is given access.", "The user allowed to connect. Use a configuration file to configure multiple users. If a user is specified on the command line, then only that user is given access.");
			messages.Replace("The password for the user specified with the user option. If both user and password are set on the command line, the users section in the config file is ignored.", "The password for the user specified with the user option. If both user and password are set on the command line, the users section in the config file is ignored.");
			messages.Replace("The connection string used to connect to the data source being surfaced.  If no connection string is specified on the command line, the connection string is read from the config file.", "The connection string used to connect to the data source being surfaced.  If no connection string is specified on the command line, the connection string is read from the config file.");
			messages.Replace("The port number to use to listen for TCP/IP connections. The default is 3306.", "The port number to use to listen for TCP/IP connections. The default is 3306.");
			messages.Replace("The maximum number of allowed TCP/IP connections. The default value is 25 connections.", "The maximum number of allowed TCP/IP connections. The default value is 25 connections.");
			messages.Replace("The session timeout time in seconds. The default is 20.", "The session timeout time in seconds. The default is 20.");
			messages.Replace("The path of the configuration file for the daemon.", "The path of configuration file for the daemon.");
			messages.Replace("The protocol used for remoting. The options are MYSQL or TDS. The default value is MYSQL.", "The protocol used for remoting. The options are: MYSQL or TDS. The default value is MYSQL.");
			messages.Replace("The path of the logfile.", "The path of the logfile.");
			messages.Replace("The verbosity of the log. The options are 1 (errors only) or 2 (informational). The default is 1.", "The verbosity of the log. The options are 1 (errors only), 2 (informational). The default is 1.");
			messages.Replace("The database to test the connection with. If this property is not specified, the default database is used.", "The database to test the connection with. If this property is not specified, the default database is used.");
			messages.Replace("Displays the NodeId of this machine.", "Displays the NodeId of this machine.");
			messages.Replace("Displays the version of the driver.", "Displays the version of the driver.");
			messages.Replace("Installs the license on this machine. This option will prompt you for the type of license and other details.", "Installs the license on this machine. This option will prompt you for the type of license and other details.");
			messages.Replace("Install remoting service.", "Install remoting service.");
			messages.Replace("Uninstall remoting service.", "Uninstall remoting service.");
			messages.Replace("Incoming connection request from {0}:{1}.", "Incoming connection request from: {0}:{1}.");
			messages.Replace("User {0} connected from {1}:{2}.", "User {0} connected from {1}:{2}.");
			messages.Replace("The query failed: '{0}'.", "The query fails, the reason is '{0}'.");
			messages.Replace("The {0} was successful: {1} affected results ({2} ms).", "The {0} was successful: {1} affected results ({2} ms).");
			messages.Replace("The {0} failed: {1}. Error: {2}.", "The {0} failed: {1}. Error: {2}.");
			messages.Replace("The DSN '{0}' does not exist.", "The DSN '{0}' does not exist.");
			messages.Replace("The database '{0}' doesn't exist.", "The database '{0}' doesn't exist.");
			messages.Replace("Invalid operation.", "Invalid operation.");
			messages.Replace("Selected database '{0}'.", "Selected database '{0}'.");
			messages.Replace("Access denied for user '{0}'@'{1}'. {2}", "ユーザー'{0}'@'{1}'.{2}に対して、アクセスが却下されました。");
			messages.Replace("The user {0} does not have the permission for {1}", "The user {0} does not have the permission for {1}");
			messages.Replace("The '{0}' value for parameter {1} in function '{2}' is invalid.", "The '{0}' value for parameter {1} in function '{2}' is invalid.");
		}

		/// <summary>
		/// Returns message unchanged unless resource equals MessageFormatter2.ResourceName and the
		/// table gives a value that StringUtil.IsEmpty does not flag. resource must not be null,
		/// since Equals is called on it.
		/// </summary>
		public string Localize(string resource, string message)
		{
			string result = message;

			if (resource.Equals(MessageFormatter2.ResourceName))
			{
				string translated = messages.Get(message);

				if (!StringUtil.IsEmpty(translated))
				{
					result = translated;
				}
			}

			string localized = result;

			return localized;
		}

		/// <summary>
		/// Builds one report for exception and every inner exception, outermost first; exception
		/// must not be null, since its Message is read directly.
		/// </summary>
		public static string DescribeException(System.Exception exception)
		{
			TextBuffer text = new TextBuffer();
			AppendException(text, exception);

			string description = text.ToString();

			return description;
		}

		private static void AppendException(TextBuffer text, System.Exception exception)
		{
			// Passes the message, StringUtil.d, the stack trace and StringUtil.d again to lz, in
			// that order, before handing any inner exception to AppendCause.
			text.lz(exception.Message).lz(StringUtil.d);
			text.lz(exception.StackTrace).lz(StringUtil.d);

			System.Exception inner = exception.InnerException;

			if (inner != null)
			{
				AppendCause(text, inner, "Caused by: ");
			}
		}

		/// <summary>
		/// Like AppendException but with prefix placed before the message; it recurses once per
		/// inner exception, so the report has one block per exception in the chain, each after the
		/// first starting with 'Caused by: '.
		/// </summary>
		private static void AppendCause(TextBuffer text, System.Exception exception, string prefix)
		{
			text.lz(prefix).lz(exception.Message).lz(StringUtil.d);
			text.lz(exception.StackTrace).lz(StringUtil.d);

			System.Exception inner = exception.InnerException;

			if (inner != null)
			{
				AppendCause(text, inner, "Caused by: ");
			}
		}

		/// <summary>
		/// Created when the type is first used; because the constructor is protected, only this
		/// class or a subclass can make other instances.
		/// </summary>
		public static LocalizedMessages2 Default = new LocalizedMessages2();
	}
}
