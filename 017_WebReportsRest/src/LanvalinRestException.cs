/*
 * An exception that carries an HTTP status code and a client-facing reason. The status defaults to
 * 500 and comes either from an explicit positive number or from a StatusInfoAttribute on a
 * LanvalinRestExceptionId member. Message prefers the reason, then the wrapped exception's
 * message, then "Unknown Error".
 */
using System;
using System.Reflection;

namespace WebReports.Rest
{
    /// <summary>
    /// This class contains the exception thrown to the client after other exceptions and normal program execution
    /// </summary>
    public class LanvalinRestException : Exception
    {
        public Exception BaseException;
        private string reason;
        public int StatusCode = 500;
        public LanvalinRestException(LanvalinRestExceptionId messageId, string message = null)
        {
            SetStatusById(messageId);
            // This check runs after SetStatusById, so a non-empty caller message replaces the
            // attribute's message while the attribute's status is kept.
            if (!string.IsNullOrEmpty(message))
            {
                reason = message;
            }
        }

        public LanvalinRestException(Exception e, string message = null, int status = 0)
        {
            BaseException = e;

            if (!string.IsNullOrEmpty(message))
            {
                reason = message;
            }
            // A zero or negative status keeps the 500 default; for example 0 stays 500 and 404
            // becomes 404.
            if (status > 0)
            {
                StatusCode = status;
            }
        }
        public LanvalinRestException(string message, int status = 0)
        {
            if (status > 0)
            {
                StatusCode = status;
            }
            reason = message;
        }

        public void SetStatusById(LanvalinRestExceptionId messageId)
        {
            // Finds the enum field by its member name and reads its StatusInfoAttribute. A member
            // without the attribute leaves reason null and StatusCode at 500.
            object[] attributes = typeof(LanvalinRestExceptionId).GetField(messageId.ToString()).
                GetCustomAttributes(typeof(StatusInfoAttribute), false);
            if (attributes.Length > 0)
            {
                StatusInfoAttribute attribute = attributes[0] as StatusInfoAttribute;
                reason = attribute.Message;
                StatusCode = attribute.StatusCode;
            }
        }

        public override string Message
        {
            get
            {
                return reason != null ? reason : BaseException != null ? BaseException.Message : "Unknown Error";
                
            }
        }
    }
}
