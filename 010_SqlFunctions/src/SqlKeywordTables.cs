/*
 * Eight static string-to-integer lookup tables for keywords, functions, operators, types, aliases,
 * hints, options and directives, reached through the class rather than instances. They are
 * declared without initializers, so each field is null until assigned.
 */
using System.Collections.Generic;

namespace SqlFunctions
{
    internal sealed class SqlKeywordTables
    {
        internal static Dictionary<string, int> Keywords;
        internal static Dictionary<string, int> Functions;

        internal static Dictionary<string, int> Operators;

        internal static Dictionary<string, int> Types;

        internal static Dictionary<string, int> Aliases;

        internal static Dictionary<string, int> Hints;

 internal static Dictionary<string, int> Options;

        internal static Dictionary<string, int> Directives;

    }
}
