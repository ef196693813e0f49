/*
 * Sets named int properties and handles an exception together with an int code.
 */
using System;
namespace SqlFunctions
{
    internal interface IErrorSink
    {
        void SetIntProperty(string name, int value);
        void HandleError(Exception error, int code);
    }
}
