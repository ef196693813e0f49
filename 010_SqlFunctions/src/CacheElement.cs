/*
 * Implements a cache keyword that may only appear inside a script. The constructor validates its
 * attributes once, and at request time Visit either replays a cached file or tees the live output
 * into a new one. For a file cache, Visit resolves the cache path and asks IsCacheValid, which
 * checks the update flag, the source time, and then dependencies or duration. It then copies the
 * file raw or as a feed; when the cache is stale and the output is not copied raw, it wraps that
 * output in a TeeStream over a FileCacheStream. CompleteCacheWrite later closes that cache side,
 * which writes the file, and InvalidateCache stores feed items instead.
 */
using System;
using System.IO;

namespace SqlFunctions
{
    internal sealed class CacheElement : IDocumentVisitor
    {
        /// <summary>
        /// Parsed node this keyword came from; it supplies attributes, is attached to every
        /// ScriptException, and is emitted raw in EvaluateDefault.
        /// </summary>
        private readonly ElementNode element;
        private string name = null;
        private TeeStream teeStream = null;
        private string priority = "default";
        /// <summary>
        /// -1 means no duration attribute was given, and the constructor relies on that to demand
        /// duration or dependency for a file cache. The text goes through int.Parse, so a value
        /// outside int range is rejected even though the field is a long.
        /// </summary>
        internal long durationMinutes = -1L;
        /// <summary>
        /// These attribute holders stay unevaluated until Visit or IsCacheValid resolves them
        /// through a(context) for the current request.
        /// </summary>
        private AttributeValue fileArg = null;
        private AttributeValue dependencyArg = null;
        private AttributeValue recurseDependencyArg = null;
        private AttributeValue keyArg = null;
        private AttributeValue updateArg = null;
        /// <summary>
        /// Set by Visit only in the file branch; InvalidateCache and both copy methods depend on it
        /// being non-null.
        /// </summary>
        private string cacheFilePath = null;
        private string table = null;
        /// <summary>
        /// Set only when a key attribute exists; the file path stays null in that case.
        /// </summary>
        private string cacheKey = null;
        /// <summary>
        /// Stays true unless Visit sees an .rst or .aspx source with context.JD() present. True
        /// means a valid cache is copied byte for byte and a stale cache gets no tee.
        /// </summary>
        public bool copyAsIs = true;
        /// <summary>
        /// Becomes true only after a copy method finishes without an exception, which makes
        /// InvalidateCache skip storing items.
        /// </summary>
        private bool servedFromCache = false;
        /// <summary>
        /// 0 is the only value, and it is selected by format="rss".
        /// </summary>
        private int format = 0;
        private string sourcePath = null;
        /// <summary>
        /// All attributes are read and checked here, so configuration errors surface as
        /// ScriptException when the element is built rather than during a request.
        /// </summary>
        public CacheElement(ElementNode node)
        {
            element = node;
            this.name = Definition.ResolveName(node);
            sourcePath = element.cgq.chu;
            StatementFactory.Create(element.K());
            // The element.K() check against ScriptElement.ScriptTagDescriptor must pass; otherwise
            // the error message names element.K().x().
            bool flag = ScriptElement.ScriptTagDescriptor.Matches(element.K().e());
            if (!flag)
            {
                string elementName = this.name;
                string[] parts = new string[5];
                parts[0] = "Only results of a script can be cached, ";
                parts[1] = this.name;
                parts[2] = " cannot be a child of ";
                parts[3] = element.K().x();
                parts[4] = ".";
                throw new ScriptException(elementName, string.Concat(parts), element);
            }

            IValueSource attributes = element.cgh.x();
            // Names are compared case-sensitively. A repeated attribute overwrites the earlier
            // value, and any name not handled below throws "Unknown attribute".
            while (attributes.YO())
            {
                AttributeNode attribute = (AttributeNode)attributes.Yi();
                string attrName = attribute.J();
                string value = attribute.q();
                flag = !attrName.Equals("duration");
                if (!flag)
                {
                    try
                    {
                        // Any parse failure, such as "5m" or "1.5", is turned into a
                        // ScriptException.
                        durationMinutes = int.Parse(value);
                    }
                    catch (Exception)
                    {
                        throw new ScriptException(this.name, "Duration is specifed as number of minutes a feed may be cached before it is refreshed, '" + value + "' does not represent minutes.", element);
                    }
                }
                else
                {
                    flag = !attrName.Equals("file");
                    if (!flag)
                    {
                        fileArg = new AttributeValue(value, element);
                    }
                    else
                    {
                        flag = !attrName.Equals("key");
                        if (!flag)
                        {
                            keyArg = new AttributeValue(value, element);
                        }
                        else
                        {
                            flag = !attrName.Equals("update");
                            if (!flag)
                            {
                                updateArg = new AttributeValue(value, element);
                            }
                            else
                            {
                                flag = !attrName.Equals("priority");
                                if (!flag)
                                {
                                    // The value is lowercased before the check and stored that
                                    // way, so "High" is kept as "high". Both spellings
                                    // "notremoveable" and "notremovable" are accepted.
                                    value = value.ToLower();
                                    flag = value.Equals("low") || value.Equals("belownormal") || value.Equals("normal") || value.Equals("abovenormal") || value.Equals("high") || value.Equals("notremoveable") || value.Equals("notremovable");
                                    if (!flag)
                                    {
                                        throw new ScriptException(this.name, "Cache priority must be one of the following: Low, BelowNormal, Normal, AboveNormal, High, NotRemovable.", element);
                                    }

                                    priority = value;
                                }
                                else
                                {
                                    flag = !attrName.Equals("dependency");
                                    if (!flag)
                                    {
                                        this.dependencyArg = new AttributeValue(value, element);
                                    }
                                    else
                                    {
                                        // This is a prefix match, so any name starting with
                                        // "recursedep" sets the recurse argument.
                                        flag = !attrName.StartsWith("recursedep");
                                        if (!flag)
                                        {
                                            recurseDependencyArg = new AttributeValue(value, element);
                                        }
                                        else
                                        {
                                            flag = !attrName.Equals("format");
                                            if (!flag)
                                            {
                                                // Only "rss" is accepted, in any letter case.
                                                value = value.ToLower();
                                                flag = !value.Equals("rss");
                                                if (!flag)
                                                {
                                                    format = 0;
                                                }
                                                else
                                                {
                                                    throw new ScriptException(this.name, "Format must be one of the following: Rss.", element);
                                                }
                                            }
                                            else
                                            {
                                                flag = !attrName.Equals("table");
                                                if (!flag)
                                                {
                                                    table = value;
                                                }
                                                else
                                                {
                                                    throw new ScriptException(this.name, "Unknown attribute " + attrName + ".", element);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // A file cache needs an expiry rule. For example, file="feed.xml" alone throws, but
            // adding duration="10" or a dependency lets it pass; key-only caches skip this check.
            flag = durationMinutes != -1L || this.dependencyArg != null || fileArg == null;
            if (!flag)
            {
                throw new ScriptException(this.GetName(), "The 'duration' (in minutes) or dependency must be specified to use the file cache.", element);
            }

            // This guarantees that fileArg is non-null whenever Visit takes the file branch
            // because keyArg is null.
            flag = fileArg != null || keyArg != null;
            if (!flag)
            {
                throw new ScriptException(this.GetName(), "Either a file or a key must be specified to cache contents.", element);
            }
        }

        /// <summary>
        /// Stores the given items as the new cache file through FeedCache.CacheFeedItems. It does
        /// nothing if this request was served from cache or Visit never set a path, so a key-only
        /// cache writes nothing here. Exceptions from the write are swallowed.
        /// </summary>
        public void InvalidateCache(RequestContext context, ValueList items)
        {
            bool skip = servedFromCache || cacheFilePath == null && this.cacheKey == null;
            if (!skip)
            {
                try
                {
                    skip = cacheFilePath == null;
                    if (!skip)
                    {
                        FeedCache.CacheFeedItems(context, items, cacheFilePath);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        public void Visit(RequestContext context)
        {
            string file;
            // Example: sourcePath "news.rst" with a non-null context.JD() sets copyAsIs to false,
            // while "news.htm", a null path or a null JD() leave it true.
            bool r = sourcePath == null || !sourcePath.EndsWith(".rst") && !sourcePath.EndsWith(".aspx") || context.JD() == null;
            if (!r)
            {
                copyAsIs = false;
            }

            r = keyArg == null;
            if (!r)
            {
                // The key branch only builds cacheKey from TextUtil2.T() and the evaluated key;
                // nothing is read or written for it here.
                this.cacheKey = TextUtil2.T() + "_" + keyArg.a(context);
            }
            else
            {
                file = fileArg.a(context);
                cacheFilePath = TextUtil2.mw(context, file);
                IFileSystem fileSystem = (IFileSystem)context.ek("file.service");
                // This single-element array acts as an out value: IsCacheValid stores the cache
                // file's time in it, and that time is passed on to CanUseCache.
                long[] lastModified = new long[1];
                r = !IsCacheValid(context, lastModified, fileSystem);
                if (!r)
                {
                    // CanUseCache returns true, so a valid cache goes straight to one of the two
                    // copy methods.
                    bool usable = CanUseCache(context, file, lastModified[0]);
                    r = !usable;
                    if (!r)
                    {
                        r = !copyAsIs;
                        if (!r)
                        {
                            WriteCacheAsFeed(context, fileSystem);
                        }
                        else
                        {
                            CopyCacheToOutput(context, fileSystem);
                        }
                    }
                    else
                    {
                        servedFromCache = true;
                    }
                }
                else
                {
                    // When the cache is stale and copyAsIs is false, every later write goes both
                    // to context.JD() and into a FileCacheStream buffer. teeStream keeps the tee
                    // for CompleteCacheWrite. When copyAsIs is true, nothing is set up, so no
                    // cache file is produced on this path.
                    r = copyAsIs;
                    if (!r)
                    {
                        try
                        {
                            FileCacheStream cacheStream = new FileCacheStream(cacheFilePath, context);
                            TeeStream tee = new TeeStream(context.JD(), cacheStream, context);
                            this.teeStream = tee;
                            context.ev(tee);
                        }
                        catch (Exception ex)
                        {
                            // A failure while building the tee is only logged, and the request
                            // continues with its normal output and no cache.
                            context.bwq.G("Could not open the cache file " + cacheFilePath + ".", ex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks run in this order: forced update, a readable cache time, the source time against
        /// the cache time, then either dependencies or duration. The first check that fails returns
        /// false.
        /// </summary>
        private bool IsCacheValid(RequestContext context, long[] lastModified, IFileSystem fileSystem)
        {
            bool r;
            bool t = updateArg == null;
            if (!t)
            {
                string update = updateArg.a(context);
                // When StringUtil2.J(update, "true") returns true, the cache is rejected before
                // the cache file is examined.
                t = !StringUtil2.J(update, "true");
                if (!t)
                {
                    return false;
                }
            }

            // Any exception while reading the cache file's time makes the cache invalid instead of
            // failing the request.
            try
            {
                lastModified[0] = fileSystem.GetLastModified2(cacheFilePath);
            }
            catch (Exception)
            {
                return false;
            }

            LockFile source = new LockFile(sourcePath);
            // The value of LockFile.h() for the source must be strictly below the cache time;
            // equal values count as stale.
            t = source.h() < lastModified[0];
            if (!t)
            {
                r = false;
            }
            else
            {
                t = this.dependencyArg == null;
                if (!t)
                {
                    string dependencies = this.dependencyArg.a(context);
                    // An attribute that resolves to an empty list throws a LogException here.
                    t = !StringUtil.Xh(dependencies);
                    if (!t)
                    {
                        throw new LogException(this.GetName(), "The dependency list should not be empty.");
                    }

                    // Recursion is on only when a recursedep attribute exists and StringUtil.sI
                    // accepts its evaluated value.
                    bool recurse = this.recurseDependencyArg != null && StringUtil.sI(recurseDependencyArg.a(context), false);
                    r = !DependenciesChanged(lastModified[0], dependencies, recurse, fileSystem);
                }
                else
                {
                    // This branch is reached only when durationMinutes was given, because the
                    // constructor demands it without a dependency. Minutes become milliseconds:
                    // with duration 10, 600000 is added to the cache time, and the cache stays
                    // valid while that sum is at least Clock.x().
                    r = lastModified[0] + this.durationMinutes * 60L * 1000L >= Clock.x();
                }
            }

            return r;
        }

        /// <summary>
        /// Returns true at the first entry in the list from TextUtil2.mR(dependencies, ",") that is
        /// newer than since. An empty list returns false.
        /// </summary>
        private bool DependenciesChanged(long since, string dependencies, bool recurse, IFileSystem fileSystem)
        {
            ValueList list = TextUtil2.mR(dependencies, ",");
            for (int index = 0; index < list.T(); index++)
            {
                string path = (string)list.J(index);
                bool t;
                try
                {
                    // A storage file system allows directory walking through DirectoryChanged; any
                    // other file system only compares each entry's own time.
                    t = !(fileSystem is IStorageFileSystem);
                    if (!t)
                    {
                        t = !DirectoryChanged(since, path, recurse, (IStorageFileSystem)fileSystem);
                        if (!t)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        t = !recurse;
                        if (!t)
                        {
                            // The catch below catches this LogException as well and rethrows it
                            // wrapped in the "Could not check" message.
                            throw new LogException(this.GetName(), "File service does not support Recurse Dependency mode. " + fileSystem.ToString());
                        }

                        // A dependency time equal to since counts as unchanged.
                        t = fileSystem.GetLastModified2(path) <= since;
                        if (!t)
                        {
                            return true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw new LogException(this.GetName(), "Could not check the last modified time for the dependency: " + path + ". The error was " + ExceptionFormatter.T(ex));
                }
            }

            return false;
        }

        /// <summary>
        /// Checks the path's own time first. If the path is reported as "dir", each entry from
        /// DB(path, "*", "") is checked: files are compared with since, and subdirectories are
        /// entered only when recurse is true, so without recurse they are skipped entirely.
        /// </summary>
        private bool DirectoryChanged(long since, string path, bool recurse, IStorageFileSystem fileSystem)
        {
            bool r = fileSystem.GetLastModified2(path) <= since;
            if (!r)
            {
                return true;
            }

            r = !StringUtil.st(fileSystem.LY(path, ""), "dir");
            if (!r)
            {
                FileEntry[] entries = fileSystem.DB(path, "*", "");
                // A null entry array is treated as an empty directory.
                for (int index = 0; entries != null && index < entries.Length; index++)
                {
                    string child = entries[index].x;
                    r = !StringUtil.st(fileSystem.LY(child, ""), "dir");
                    if (!r)
                    {
                        // In recursive mode, the nested call checks the subdirectory's own time
                        // before its contents.
                        r = !recurse || !DirectoryChanged(since, child, recurse, fileSystem);
                        if (!r)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        r = fileSystem.GetLastModified2(child) <= since;
                        if (!r)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Streams the cache file to context.JD() in 204800-byte chunks until ReadBuffer returns
        /// -1, since StreamWrapper maps a zero-byte read to -1. servedFromCache is set only after
        /// the last chunk. An exception mid-copy is swallowed and leaves it false, even though part
        /// of the file may already have been written.
        /// </summary>
        private void CopyCacheToOutput(RequestContext context, IFileSystem fileSystem)
        {
            StreamWrapper input = null;
            try
            {
                byte[] bytes = new byte[204800];
                input = (StreamWrapper)fileSystem.OpenStream(cacheFilePath, "r", false);
                int read;
                while ((read = input.ReadBuffer(bytes)) != -1)
                {
                    context.JD().WriteRange(bytes, 0, read);
                }

                servedFromCache = true;
            }
            catch (Exception)
            {
            }
            finally
            {
                // The input is closed even after a failure, and any error from Close is ignored.
                bool isNull = input == null;
                if (!isNull)
                {
                    try
                    {
                        input.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Unlike CopyCacheToOutput, nothing reaches the output until the whole file has been read;
        /// it then goes through a ContentWriter in a single call. A failure before that point
        /// leaves servedFromCache false and writes nothing.
        /// </summary>
        private void WriteCacheAsFeed(RequestContext context, IFileSystem fileSystem)
        {
            StreamWrapper input = null;
            // The file is read in chunks of 204800 bytes and converted to text as a whole.
            ContentWriter writer = new ContentWriter(context);
            try
            {
                byte[] bytes = new byte[204800];
                input = (StreamWrapper)fileSystem.OpenStream(cacheFilePath, "r", false);
                int read;
                MemoryStream content = new MemoryStream();
                while ((read = input.ReadBuffer(bytes)) != -1)
                {
                    content.Write(bytes, 0, read);
                }

                byte[] all = content.ToArray();
                writer.a(ByteConverter.K(all, 0, all.Length));

                servedFromCache = true;
            }
            catch (Exception)
            {
            }
            finally
            {
                bool isNull = input == null;
                if (!isNull)
                {
                    try
                    {
                        input.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Ignores all of its arguments and returns true.
        /// </summary>
        private bool CanUseCache(RequestContext context, string file, long lastModified)
        {
            bool usable = true;
            bool result = usable;
            return result;
        }

        public bool IsServedFromCache()
        {
            bool served = servedFromCache;
            return served;
        }

        /// <summary>
        /// Closing the tee's cache side runs FileCacheStream.Close, which is what writes the
        /// buffered bytes to cacheFilePath. With a non-null error or no tee, nothing is written, so
        /// a failed request leaves the existing cache file as it was.
        /// </summary>
        public void CompleteCacheWrite(RequestContext context, Exception error)
        {
            try
            {
                bool skip = this.teeStream == null || error != null;
                if (!skip)
                {
                    this.teeStream.CloseCacheStream();
                }
            }
            catch (Exception ex)
            {
                context.bwq.G("Could not write to the cache.", ex);
            }
        }

        public string GetName()
        {
            string result = this.name;
            return result;
        }

        /// <summary>
        /// CompileDefault always throws, so this keyword cannot be compiled on its own with
        /// DefaultCodeBuilder. Other builders get NotSupported.
        /// </summary>
        public void Compile(CodeBuilder builder)
        {
            bool other = !(builder is DefaultCodeBuilder);
            if (!other)
            {
                CompileDefault((DefaultCodeBuilder)builder);
            }
            else
            {
                builder.NotSupported(this.GetName());
            }
        }

        private void CompileDefault(DefaultCodeBuilder builder)
        {
            throw new LogException(this.GetName(), "MIRORELCacheKeyWord only should be compiled via MIRORELRootKeyWord.");
        }

        /// <summary>
        /// For DefaultCodeBuilder this returns the generated variable name; for any other builder
        /// it reports NotSupported and returns null.
        /// </summary>
        public string Evaluate(CodeBuilder builder)
        {
            string result;
            bool other = !(builder is DefaultCodeBuilder);
            if (!other)
            {
                result = EvaluateDefault((DefaultCodeBuilder)builder);
            }
            else
            {
                builder.NotSupported(this.GetName());
                result = null;
            }

            return result;
        }

        private string EvaluateDefault(DefaultCodeBuilder builder)
        {
            string variable, result;
            bool isNull = element == null;
            if (!isNull)
            {
                // The element's raw text is emitted ahead of the declaration when an element
                // exists.
                builder.AppendRaw(element).NewLine();
            }

            // The argument order must match the MIRORELCacheKeyWord constructor arguments.
            variable = builder.DeclareVariable("MIRORELCacheKeyWord", new object[] { this.GetName(), this.durationMinutes, this.fileArg, this.keyArg, this.priority, this.dependencyArg, this.recurseDependencyArg, this.format, this.table, this.updateArg, "getFileBeingParsed()" });
            builder.EndStatement();
            result = variable;
            return result;
        }

        /// <summary>
        /// Replaces the path taken from the element in the constructor. Visit's .rst/.aspx test and
        /// IsCacheValid's source comparison both read it, so it must be set before Visit to have an
        /// effect.
        /// </summary>
        public void SetSourcePath(string path)
        {
            sourcePath = path;
        }

        /// <summary>
        /// The constructor passes the node to this definition's ResolveName to obtain the element
        /// name used in every error.
        /// </summary>
        internal static KeywordDefinition Definition = new KeywordDefinition("cache", "mirorel:cache", "api:cache", "arc:cache", new string[0]);
    }
}
