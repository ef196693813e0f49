/*
 * Builds user messages and LogException instances in the current language. GetMessage translates
 * through the given resources unless none are given or the language is English, then fills in the
 * arguments; BuildException wraps that text with a code and an optional inner exception. The
 * language is a single static value shared by all callers.
 */
using System;

namespace SqlFunctions
{
    internal class LocalizedMessages
    {
        public static string EnglishLanguage = "en";
        public static string JapaneseLanguage = "jp";

        private static string currentLanguage = EnglishLanguage;

        /// <summary>
        /// The new language applies to every later message in the process.
        /// </summary>
        public static void SetLanguage( string language )
        {
            lock ( LocalizedMessages.currentLanguage )
            {
                LocalizedMessages.currentLanguage = language;
            }
        }

        private static string FormatMessage( string format, object[] args )
        {
            string formatted = "";
            string result;

            // A null or empty format yields an empty string instead of throwing.
            bool test = StringUtil.IsNullOrEmpty( format );
            if ( test )
            {
            }
            else
            {
                formatted = string.Format( format, args );
            }

            result = formatted;

            return result;
        }

        public static string GetMessage( LocalizedResourcesBase resources, string message, object[] args )
        {
            string text = message;
            string result;

            bool test = ( resources == null || currentLanguage.Equals( LocalizedMessages.EnglishLanguage ) );
            if ( test )
            {
            }
            else
            {
                text = resources.Translate( currentLanguage, text );
            }

            // Formatting runs only when there are arguments, so braces in a message without
            // arguments are kept as they are; args itself must not be null.
            test = args.Length > 0;
            if ( test )
            {
                text = FormatMessage( text, args );
            }

            result = text;

            return result;
        }

        public static LogException CreateException( LocalizedResourcesBase resources, string code, string message, object[] args )
        {
            LogException exception = BuildException( resources, code, message, null, args );
            return exception;
        }

        public static LogException BuildException( LocalizedResourcesBase resources, string code, string message, System.Exception inner, object[] args )
        {
            string text = GetMessage( resources, message, args );
            LogException created = new LogException( code, text, inner );

            LogException result;

            // When there is an inner exception, its StringUtil.DescribeException text becomes the
            // full message.
            bool test = inner == null;
            if ( test )
            {
            }
            else
            {
                created.SetFullMessage( StringUtil.DescribeException( inner ) );
            }

            result = created;

            return result;
        }
    }

    /// <summary>
    /// Uses an empty code. The second constructor takes its message from the inner exception and
    /// keeps that exception as inner, so inner must not be null.
    /// </summary>
    internal class MessageException : LogException
    {

        public MessageException( string message ) : base( "", message )
        {

        }

        public MessageException( System.Exception inner ) : base( "", inner.Message, inner )
        {

        }

    }

}
