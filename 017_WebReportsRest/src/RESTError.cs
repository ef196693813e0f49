using System;
using System.Linq;

namespace WebReports.Rest
{
    /// <summary>
    /// Represents an application errors which occur when invoking the REST web service.
    /// </summary>
    public class RESTError
    {
        /// <summary>
        /// Gets or sets user message if applicable.
        /// </summary>
        public string UserMessageId
        {
            // Null unless a caller sets it; none of the constructors assigns it.
            get;
            set;
        }

        /// <summary>
        /// Message describe the error condition
        /// </summary>
        public string Message
        {
            set;
            get;
        }

        /// <summary>
        /// RESTErrorCode indicating the type of error
        /// </summary>
        public string Code
        {
            set;
            get;
        }

        /// <summary>
        /// Call stack of the exception the error was created from, if any
        /// </summary>
        public string StackTrace
        {
            get;
            set;
        }
        /// <summary>
        /// Parameterless constructor leaves every property null so the object can be built up by
        /// setting properties.
        /// </summary>
        public RESTError()
        {
        }

        /// <summary>
        /// A constructor for a system exception
        /// </summary>
        /// <param name="e">exception the error is created from</param>
        public RESTError(Exception e)
            : this(RESTErrorCode.Unknown, e.Message)
        {
            // Only the exception's message and stack trace are kept; the code is always Unknown,
            // whatever the exception type.
            this.StackTrace = e.StackTrace;
        }

        /// <summary>
        /// Constructor for a RESTErrorCode.  Message will be set to application value
        /// associated with code.
        /// </summary>
        /// <param name="code">code indicating the type of error</param>
        /// <param name="message">message describing the error; the code's message is used if null</param>
        public RESTError(RESTErrorCode code, string message = null)
        {
            // Code holds the enum member's name, e.g. "ResourceNotFound", not its number 2, so
            // callers compare against names.
            this.Code = code.ToString();
            // An empty string counts as an explicit message and is kept; only null falls back to
            // the code's default.
            if (message != null)
            {
                Message = message;
            }
            else
            {
                // intentionally determine message from enumerated value
                Message[] messages =
                    code.GetType().GetField(
                       code.ToString()).GetCustomAttributes(
                       typeof(Message), false) as
                       Message[];
                // A member without a Message attribute yields an empty array, leaving Message
                // null. An undefined numeric value such as (RESTErrorCode)42 has no matching
                // field, so GetField returns null before this check.
                if (messages.Length != 0)
                {
                    // Attribute lookup is not inherited and only the first attribute is read.
                    Message = messages[0].Value;
                }

            }
        }
    }

    /// <summary>
    /// Provides a mechanism to associate error message with enumerated value
    /// </summary>
    public class Message : System.Attribute
    {
        private string _value;

        /// <param name="value">message associated with error</param>
        public Message(string value)
        {
            // The text is stored as given and never changed, so the attribute stays fixed once it
            // is set on an enum member.
            _value = value;
        }

        public string Value
        {
            get
            {
                return _value;
            }
        }
    }

    /// <summary>
    /// Error codes defining application errors.
    /// </summary>
    public enum RESTErrorCode
    {
        /// <summary>
        /// Unexpected and unknown error
        /// </summary>
        [Message("Unknown error")]
        Unknown = 0,

        /// <summary>
        /// Not authorized to access requested resource.  Username and/or password is incorrect.
        /// </summary>
        [Message("UnAuthorized access was attempted")]
        UnAuthorized = 1,

        /// <summary>
        /// Requested resource could not be found at the specified URL
        /// </summary>
        [Message("Resource was not found at the specified URL")]
        ResourceNotFound = 2,

        /// <summary>
        /// A REST POST (create) operation has conflicted with an existing resource.
        /// </summary>
        [Message("Resource conflicts with an already existing resource")]
        ResourceConflict = 3,

        /// <summary>
        /// REST Create and Update requests must provide a resource.  Resource was missing
        /// in the request.
        /// </summary>
        [Message("Request must contain a resource")]
        MissingResource = 4,

        /// <summary>
        /// REST Create (POST) operations must provide a user supplied Resource ID in the 
        /// resource being created.  Resource ID field was missing in the supplied resource.
        /// </summary>
        [Message("Request must contain a resource with a user supplied ID to identify location of resource")]
        MissingResourceId = 5,

        /// <summary>
        /// REST Create (POST) operations must provide a valid user supplied Resource ID in the 
        /// resource being created.  Resource ID field was supplied, but invalid value.
        /// </summary>
        [Message("Request must contain a resource with a valid user supplied ID to identify location of resource")]
        InvalidResourceId = 6,

        /// <summary>
        /// A request to get data from an invalid or unavailable resource
        /// </summary>
        [Message("Request contains a resource in an invalid state")]
        InvalidState = 7
    }
}
