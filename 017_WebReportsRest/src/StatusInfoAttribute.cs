/*
 * Pairs a message with an HTTP status code. LanvalinRestException reads it from enum fields to set
 * its reason and status.
 */
using System;

namespace WebReports.Rest
{
    public class StatusInfoAttribute : System.Attribute
    {
        public string Message { get; private set; }
        public int StatusCode { get; private set; }
        public StatusInfoAttribute(string message, int statusCode)
        {
            Message = message;
            StatusCode = statusCode;
        }

    }
}
