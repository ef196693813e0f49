/*
 * Turns numeric error codes into provider exceptions and maps English message texts to replacement
 * texts. The static factory methods look up a fixed text for a code. They then walk an
 * inner-exception chain to take a kind from the first SqlExceptionBase found, and wrap the result
 * in a MongoDBException. One shared instance, held in a static field, is passed to
 * MessageFormatter2.K when formatting. Its Localize replaces a text only when asked for one
 * resource name.
 */
using System;
using System.Data.Common;
using System.Data.Sql;
using System.Security;
using System.Net.Configuration;
using System.Data.CData.MongoDB;
namespace MongoDbProvider {
internal class ErrorFactory : IPathResolver
{
    /// <summary>
    /// Keyed by the English message text; filled once by the constructor and afterwards only read,
    /// by Localize.
    /// </summary>
    TypedHashtable<string, string> localizedMessages = null;
    public ErrorFactory()
    {
        localizedMessages = new TypedHashtable<string, string>();
        // string.Concat over a one-element array yields that element's text unchanged, so this
        // adds the key just like the calls below.
        localizedMessages.Replace(string.Concat(new object[]
        {
            "More restrictions were provided than the requested schema (\'{0}\') supports.",
        }), "TBD");
        localizedMessages.Replace("The command could not be executed within the specified timeout.", "TBD");
        localizedMessages.Replace("The connection is already open.", "TBD");
        localizedMessages.Replace("Cannot execute a command on a closed connection.", "TBD");
        localizedMessages.Replace("You must specify a connection object before executing the command.", "TBD");
        localizedMessages.Replace("Cannot read a closed data reader.", "TBD");
        localizedMessages.Replace("Cannot access values on result set without calling Read() at least once.", "TBD");
        localizedMessages.Replace("Cannot read past the last record in the result set.", "TBD");
        localizedMessages.Replace("This method or property cannot be called on Null values.", "TBD");
        localizedMessages.Replace("The specified command cannot be executed when offline.", "TBD");
        localizedMessages.Replace("", "TBD");
        localizedMessages.Replace("A connection must be opened before it can be tested.", "TBD");
        localizedMessages.Replace("Invalid attempt to call NextResult when reader is closed.", "TBD");
        localizedMessages.Replace("The requested collection ({0}) is not defined.", "TBD");
        localizedMessages.Replace("The provider does not support bytes type now.", "TBD");
        localizedMessages.Replace("Invalid parameters.", "TBD");
    }
    /// <summary>
    /// Fixed English text for known codes; for example, 201 yields "Cannot execute a command on a
    /// closed connection.", while 500 and any unlisted code yield an empty string.
    /// </summary>
    private static string GetErrorMessage(int code)
        {
           string message;
           switch (code)
           {
                case 101:
                    message = "The command could not be executed within the specified timeout.";
                break;
                case 200:
                    message = "The connection is already open.";
                break;
                case 201:
                    message = "Cannot execute a command on a closed connection.";
                break;
                case 240:
                    message = "You must specify a connection object before executing the command.";
                break;
                case 300:
                    message = "Cannot read a closed data reader.";
                break;
                case 301:
                    message = "Cannot access values on result set without calling Read() at least once.";
                break;
                case 302:
                    message = "Cannot read past the last record in the result set.";
                break;
                case 401:
                    message = "This method or property cannot be called on Null values.";
                break;
                case 450:
                    message = "The specified command cannot be executed when offline.";
                break;
                case 500:
                    message = "";
                break;
                default:
                    message = "";
                break;
           }
            return message;
     }
        /// <summary>
        /// The code is always 500. The kind search starts at the given exception itself, so a
        /// SqlExceptionBase that is either thrown directly or nested is found; without one, kind
        /// stays 0. The original exception's Message is reused, and the exception is kept as the
        /// inner exception.
        /// </summary>
        public static Exception WrapException(Exception exception)
        {
            int kind = 0;
            Exception ex = exception;
            while (ex != null)
            {
                if (ex is SqlExceptionBase)
                {
                    kind = ((SqlExceptionBase)ex).S();
                    break;
                }
                ex = ex.InnerException;
            }
            return new MongoDBException(500, kind, exception.Message, exception);
        }

        /// <summary>
        /// Returns text unchanged unless resource equals ResourceFormatter.ResourceName and the
        /// table has an entry for text; for example, "Invalid parameters." under that resource
        /// returns its mapped value.
        /// </summary>
        public string Localize(string resource, string text)
    {
       string result = text;
       string localized;
       if (resource.Equals(ResourceFormatter.ResourceName))
          {
             localized = localizedMessages.Get(text);
             if (localized != null)
                {
                 result = localized;
                }
          }
       return result;
    }
        /// <summary>
        /// Passes the shared instance as the first argument to the formatter together with the
        /// format and arguments.
        /// </summary>
        public static string FormatMessage(string format, params object[] args)
    {
        return MessageFormatter2.K(instance, format, args);
    }

        /// <summary>
        /// Joins the code's fixed text and the caller's text with "--"; code 201 with "x" gives
        /// "Cannot execute a command on a closed connection.--x", which MongoDBException then
        /// prefixes with "[201] ". Only args[0] is used, and only as the inner exception when it is
        /// an Exception.
        /// </summary>
        public static DbException CreateDbException(int code, string message, params object[] args)
    {
        return CreateMongoException(code, GetErrorMessage(code) + "--" + message, (args != null && args.Length != 0) ? (args[0] as Exception) : null);
    }

        /// <summary>
        /// Uses only the fixed text, so a code without one, such as 500, ends up with the message
        /// "[500] " after the exception's prefix.
        /// </summary>
        public static MongoDBException CreateError(int code)
    {
        return CreateMongoException(code, GetErrorMessage(code), null);
    }

        public static MongoDBException CreateWithMessage(int code, string message)
    {
        return CreateMongoException(code, message, null);
    }

        /// <summary>
        /// Unlike WrapException, the kind search starts at innerException, so a null inner
        /// exception leaves kind at 0.
        /// </summary>
        public static MongoDBException CreateMongoException(int code, string message, Exception innerException)
        {
            int kind = 0;
            Exception ex = innerException;
            while (ex != null)
            {
                if (ex is SqlExceptionBase)
                {
                    kind = ((SqlExceptionBase)ex).S();
                    break;
                }
                ex = ex.InnerException;
            }
            return new MongoDBException(code, kind, message, innerException);
        }

        /// <summary>
        /// Built during the type's static initialization, so FormatMessage receives a populated
        /// instance.
        /// </summary>
        private static ErrorFactory instance = new ErrorFactory();


}
}
