/*
 * Returns the lowercase hex form of a new GUID's hash code.
 */
using System;


namespace SqlFunctions
{
    internal class IdGenerator
    {
        public static string CreateUniqueKey()
        {
            string key = Guid.NewGuid().GetHashCode().ToString("x");
            return key;
        }
    }
}
