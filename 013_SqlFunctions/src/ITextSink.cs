/*
 * Declares a text writer with prefix, heading, numbered line, tail and suffix calls; WriteLine is
 * the only one that takes an int code.
 */
using EvdeFen.Sql;
using nsoftware.Sys.Internal.Public;
using SqlFunctions;
using System.Timers;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace SqlFunctions
{
    internal interface ITextSink
    {
        void WritePrefix(string text);

        void WriteHeading(string text);

        void WriteLine(int code, string text);

        void WriteTail(string text);

        void WriteSuffix(string text);
    }
}
