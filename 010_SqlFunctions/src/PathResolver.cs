/*
 * Expands a leading %APPDATA% or %PROGRAMFILES% token in a path into the matching special folder.
 * The alias list is built once, under a lock, when the first non-empty path arrives. ResolvePath
 * then compares the normalized path against each token in turn.
 */
using System;

namespace SqlFunctions
{
    internal class PathResolver
    {
        /// <summary>
        /// Created by ResolvePath on first use and left unchanged after its two entries are added.
        /// </summary>
        private static RecordList<PathAlias> aliases;

        public static string GetAppDataPath()
        {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

            return path;
        }

        public static string ResolvePath(string path)
        {
            string upperPath;
            PathAlias alias;
            string rest, target, resolved;

            // Null or empty paths come back unchanged.
            bool test = !StringUtil.IsNullOrEmpty(path);
            if (!test)
            {
                resolved = path;
            }
            else
            {
                lock (PathResolver.syncRoot)
                {
                    test = (PathResolver.aliases == null);
                    if (test)
                    {
                        PathResolver.aliases = new RecordList<PathAlias>();
                        PathResolver.aliases.Add(new PathAlias("%APPDATA%", PathResolver.GetAppDataPath()));
                        PathResolver.aliases.Add(new PathAlias("%PROGRAMFILES%", Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles)));
                    }
                }
                path = StringUtil.NormalizePath( path );

                // The tokens are upper case, so comparing against the upper-cased path matches
                // them in any case; the remainder is cut from the normalized path and keeps its
                // own case.
                upperPath = path.ToUpper();
                using (ItemEnumerator<PathAlias> enumerator = PathResolver.aliases.CreateEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        alias = enumerator.Current;
                        test = upperPath.StartsWith(alias.Token);
                        if (test)
                        {
                            rest = path.Substring(alias.Token.Length);
                            test = rest.Length > 0;
                            if (test)
                            {
                                // The token must end the path or be followed by a separator, which
                                // is dropped. Otherwise, as with an empty target, the search stops
                                // and the normalized path is returned.
                                test = (rest[0] == '/' || rest[0] == '\\');
                                if (!test)
                                {
                                    break;
                                }
                                rest = rest.Substring(1);
                            }
                            target = alias.Target;
                            test = !StringUtil.IsNullOrEmpty(target);
                            if (!test)
                            {
                                break;
                            }
                            // For example, a normalized %appdata%/db/x.sqlite becomes the AppData
                            // folder followed by /db/x.sqlite.
                            resolved = PathResolver.TrimTrailingSeparator(target) + "/" + rest;
                            return resolved;
                        }
                    }
                }
                resolved = path;
            }
            return resolved;
        }

        /// <summary>
        /// Drops one trailing / or \ so the joined path has a single separator at the seam.
        /// </summary>
        private static string TrimTrailingSeparator(string path)
        {
            string result;
            bool test = !path.EndsWith("/") && !path.EndsWith("\\");
            if (!test)
            {
                path = path.Substring(0, path.Length - 1);
            }
            result = path;
            return result;
        }

        private static object syncRoot = new object();
    }
}
