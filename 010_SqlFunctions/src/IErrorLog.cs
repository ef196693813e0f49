/*
 * Logs errors given as exceptions or strings, plus named entries.
 */
using System;
namespace SqlFunctions
{
    internal interface IErrorLog
    {
        void LogError(Exception error);
        void LogError(string message);
        void LogEntry(string name, string message);
    }
}
