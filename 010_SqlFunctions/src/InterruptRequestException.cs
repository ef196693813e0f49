/*
 * Thrown by InterruptFlag.ThrowIfInterrupted once a stop has been signalled.
 */
using System;

namespace SqlFunctions
{
    internal class InterruptRequestException : System.Exception
    {
        public InterruptRequestException() { }
    }
}
