/*
 * Supplies a factory whose Create always returns null, so callers never receive an IDocumentModel
 * from it.
 */
using System.Runtime.CompilerServices;
using System.Drawing.Design;
using System.Security.Permissions;
using SqlFunctions;
using evdefen.phdbrdgcore;
using corebl = evdefen.core.Publics;
using System.Security.Cryptography;

namespace SqlFunctions
{
    internal static class NullProviderFactory
    {
#region MBM methods
        public static IDocumentModel Create()
        {
            IDocumentModel model = null;
            return model;
        }
#endregion
    }
}
