/*
 * Provides a concrete EngineHost with static provider settings: write and locking support off and
 * the prefix "net". Both constructors hand off to EngineHost.
 */
using System.Runtime.CompilerServices;
using System.Drawing.Design;
using System.Security.Permissions;
using SqlFunctions;
using evdefen.phdbrdgcore;
using Microsoft.Win32;
using System.Runtime.Versioning;
using corebl = evdefen.core.Publics;

namespace SqlFunctions
{
    internal class DataProvider : EngineHost
    {
        public static string ProviderDisplayName = "EvdeFen Provider";
//<properties>
        public static bool supportsWrite = false;
        public static bool supportsLocking = false;
        public static string Prefix = "net";
//</properties>
#region MBM methods
        public DataProvider()
        {
        }

        /// <summary>
        /// All arguments pass unchanged to the EngineHost constructor, which creates the shared
        /// gateway on first use.
        /// </summary>
        public DataProvider(string location, string options, ITypeResolver typeResolver, int requestMode)
            : base(location, options, typeResolver, requestMode)
        {
        }

        /// <summary>
        /// Always returns null, whatever path is given.
        /// </summary>
        public static string ResolvePath(string path)
        {
            string resolved = null;
            return resolved;
        }
#endregion
    }
}
