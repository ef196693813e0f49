/*
 * Orders strings alphabetically without regard to case by passing ignoreCase true to
 * string.Compare.
 */
using System.Collections.Generic;

namespace SqlFunctions
{
    internal class CaseInsensitiveComparer : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            int result = string.Compare(x, y, true);
            return result;
        }
    }

}
