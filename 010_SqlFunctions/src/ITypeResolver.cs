/*
 * Looks up a Type or a value object from a name string.
 */
using System;
using SqlFunctions;

namespace SqlFunctions
{
    internal interface ITypeResolver
    {
        Type ResolveType(string name);

        object ResolveValue(string name);
    }
}
