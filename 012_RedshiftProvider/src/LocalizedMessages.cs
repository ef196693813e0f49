/*
 * Holds pairs of message texts passed to messages.R in the constructor, and a single shared
 * instance is built in the static Instance field. Translate returns its second argument unchanged
 * unless the first equals RuntimeInitializer.i. In that case it returns messages.R(c) whenever
 * StringHelper.Ro gives false for that result. GetMessage does no lookup and returns an
 * exception's Message.
 */
using System;

namespace RedshiftProvider
{
    internal class LocalizedMessages : IStringJoiner
    {
        /// <summary>
        /// b selects whether a lookup happens, and c is both the lookup text and the fallback
        /// result. b must not be null, because Equals is called on it.
        /// </summary>
        public string Translate(string b, string c)
        {
            string d = c;

            if (b.Equals(RuntimeInitializer.i))
            {
                string f = messages.R(c);
                if (!StringHelper.Ro(f))
                {
                    d = f;
                }
            }

            string g = d;

            return g;
        }

        /// <summary>
        /// Returns the Message as is, so b must not be null.
        /// </summary>
        public static string GetMessage(Exception b)
        {
            string c = b.Message;
            return c;
        }

        /// <summary>
        /// Protected, so other code reaches the class through the static Instance or through a
        /// subclass.
        /// </summary>
        protected LocalizedMessages()
        {
            // Each call passes a text followed by a counterpart. Most pairs are identical; some
            // differ in wording only, such as 'Connection test successful.' next to 'Test
            // connection successful.'.
            messages = new AliasDictionary<string, string>();

            // common
            messages.R("Cannot read bytes from the stream.", "Cannot read bytes from the stream.");
            messages.R("Cannot write bytes to the stream.", "Cannot write bytes to the stream.");
            messages.R("The request operation timed out.", "The request operation is timeout.");
            messages.R("This operation is not supported.", "The operation is not supported.");

            // main
            messages.R("The {0} protocol is not supported in this version of {1}.", "The {0} protocol is not supported in this version of {1}.");
            messages.R("The remoting server can't write to the log file at '{0}'. Error: {1}.", "The remoting server can't write to the log file at '{0}'. Error: {1}.");
            messages.R("The connection string cannot be empty.", "The connection string cannot be empty.");
            messages.R("The database [{0}] connection string is {1}.", "The database [{0}] connection string is {1}.");
            messages.R("Connection test successful.", "Test connection successful.");
            messages.R("{0} running on port {1}.", "{0} remoting server starts.");
            messages.R("{0} remoting server is starting.", "{0} remoting server is starting.");
            messages.R("Local port: {0}.", "Local port: {0}.");
            messages.R("Error: {0}", "Error: {0}");
            messages.R("The remoting daemon cannot be started.", "The remoting daemon could not be started.");

            // daemon
            messages.R("Display this help and exit.", "Display this help and exit.");
            messages.R("The database that clients will use to connect. If multiple databases are specified in the config file, connections are allowed to only the database specified on the command line.", "The database that clients will use to connect. If multiple databases are specified in the config file, connections are allowed to only the database specified on the command line.");
            messages.R("The user allowed to connect. Use a configuration file to configure multiple users. If a user is specified on the command line, then only that user is given access.", "The user allowed to connect. Use a configuration file to configure multiple users. If a user is specified on the command line, then only that user is given access.");
            messages.R("The password for the user specified with the user option. If both user and password are set on the command line, the users section in the config file is ignored.", "The password for the user specified with the user option. If both user and password are set on the command line, the users section in the config file is ignored.");
            messages.R("The connection string used to connect to the data source being surfaced.  If no connection string is specified on the command line, the connection string is read from the config file.", "The connection string used to connect to the data source being surfaced.  If no connection string is specified on the command line, the connection string is read from the config file.");
            // The defaults quoted in these help texts (3306, 25 connections, 20 seconds) are text
            // only; nothing in this class applies them.
            messages.R("The port number to use to listen for TCP/IP connections. The default is 3306.", "The port number to use to listen for TCP/IP connections. The default is 3306.");
            messages.R("The maximum number of allowed TCP/IP connections. The default value is 25 connections.", "The maximum number of allowed TCP/IP connections. The default value is 25 connections.");
            messages.R("The session timeout time in seconds. The default is 20.", "The session timeout time in seconds. The default is 20.");
            messages.R("The path of the configuration file for the daemon.", "The path of configuration file for the daemon.");
            messages.R("The protocol used for remoting. The options are MYSQL or TDS. The default value is MYSQL.", "The protocol used for remoting. The options are: MYSQL or TDS. The default value is MYSQL.");
            messages.R("The path of the logfile.", "The path of the logfile.");
            messages.R("The verbosity of the log. The options are 1 (errors only) or 2 (informational). The default is 1.", "The verbosity of the log. The options are 1 (errors only), 2 (informational). The default is 1.");
            messages.R("The database to test the connection with. If this property is not specified, the default database is used.", "The database to test the connection with. If this property is not specified, the default database is used.");
            messages.R("Displays the NodeId of this machine.", "Displays the NodeId of this machine.");
            messages.R("Displays the version of the driver.", "Displays the version of the driver.");
            messages.R("Installs the license on this machine. This option will prompt you for the type of license and other details.", "Installs the license on this machine. This option will prompt you for the type of license and other details.");
            messages.R("Install remoting service.", "Install remoting service.");
            messages.R("Uninstall remoting service.", "Uninstall remoting service.");

            // message
            messages.R("Incoming connection request from {0}:{1}.", "Incoming connection request from: {0}:{1}.");
            messages.R("User {0} connected from {1}:{2}.", "User {0} connected from {1}:{2}.");
            messages.R("The query failed: '{0}'.", "The query fails, the reason is '{0}'.");
            messages.R("The {0} was successful: {1} affected results ({2} ms).", "The {0} was successful: {1} affected results ({2} ms).");
            messages.R("The {0} failed: {1}. Error: {2}.", "The {0} failed: {1}. Error: {2}.");
            messages.R("The DSN '{0}' does not exist.", "The DSN '{0}' does not exist.");
            messages.R("The database '{0}' doesn't exist.", "The database '{0}' doesn't exist.");
            messages.R("Invalid operation.", "Invalid operation.");
            messages.R("Selected database '{0}'.", "Selected database '{0}'.");
            // Unlike the other pairs, the second text is Japanese; it still carries the
            // placeholders {0}, {1} and {2}.
            messages.R("Access denied for user '{0}'@'{1}'. {2}", "ユーザー'{0}'@'{1}'.{2}に対して、アクセスが却下されました。");
            messages.R("The user {0} does not have the permission for {1}", "The user {0} does not have the permission for {1}");
        }

        /// <summary>
        /// Written only by the constructor and read by Translate.
        /// </summary>
        private AliasDictionary<string, string> messages = null;

        /// <summary>
        /// Built during type initialization, so the constructor's R calls run once, before Instance
        /// is first read.
        /// </summary>
        public static LocalizedMessages Instance = new LocalizedMessages();
    }
}
