/*
 * Declares small internal contracts for writing characters, writing names with a commit step,
 * binding a ConnectionSettings source to a PropertyMap target and resolving names, plus a plain
 * connection options struct.
 */
using EvdeFen.Sql;
using nsoftware.Sys.Internal.Public;
using SqlFunctions;
using System;
using System.Timers;

namespace SqlFunctions
{
    internal interface ICharWriter2
    {
        void WriteChars(char[] chars);

        void WriteCharRange(char[] chars, int offset, int count);

        void ReadChar();

        void Advance();
    }

    internal interface INamedWriter
    {
        void WriteName(string name);

        void Commit();
    }

    internal interface IBinding
    {
        ConnectionSettings GetSource();

        PropertyMap GetTarget();
    }

    internal interface IResolver
    {
        string Resolve(string name);
    }

    /// <summary>
    /// Mutable value type with public fields, so assignment copies every field;
    /// default(ConnectionOptions3) leaves the strings and ValueType null and Port zero.
    /// </summary>
    internal struct ConnectionOptions3
    {
        public string UserName;
        public string Host;
        public string Password;
        public int Port;
        public Type ValueType;
        public string Database;
    }

}
