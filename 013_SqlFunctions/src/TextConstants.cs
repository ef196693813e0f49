/*
 * Exposes the platform newline sequence as a static field that callers can reassign.
 */
using System;

namespace SqlFunctions
{
    internal class TextConstants
    {
        public static string LineTerminator = Environment.NewLine;
    }
}
