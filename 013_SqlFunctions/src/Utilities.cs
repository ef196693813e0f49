/*
 * Static helpers for files and paths, text parsing with defaults, string comparison and splitting,
 * and encoders and decoders for JSON, HTML, XML, hex and base64. Some file helpers work through an
 * IFileSystem taken from an ISchemaEditor's "file.service" context value, and others call
 * System.IO directly. Many public methods are thin wrappers that pass fixed flags to one core
 * method, so behaviour changes belong in that core method, for example SplitByCharsEscape,
 * NormalizeKey, WriteEscapedJson or EncodeBase64Core. Platform failures are mostly rethrown as
 * LocalizedError, while lookup-style helpers swallow errors and return false, 0, "" or null. The
 * only mutable shared state is a set of statics declared at the end: the charset alias map filled
 * once under a lock, the lazily built HTML entity map, and the Snowflake timestamp and sequence
 * guarded by their own lock.
 */
using System;
using System.Security.Cryptography;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Diagnostics;
namespace SqlFunctions
{
    /// <summary>
    /// Every field and method is static, so all callers in the process share the mutable statics
    /// declared at the bottom.
    /// </summary>
    internal class Utilities
    {
        /// <summary>
        /// Opens the path for reading through the editor's file service with mode "r". Any failure,
        /// including a missing service, is rethrown as LocalizedError built from the original
        /// message text.
        /// </summary>
        public static Stream OpenFileStream(ISchemaEditor d, String l)
        {
            try
            {
                IFileSystem u = GetFileService(d);
                return u.OpenRead(l, "r", false);
            }
            catch (Exception w) { throw new LocalizedError(w.Message); }
        }
        /// <summary>
        /// Returns whatever the file service's ReadAllText gives for l. Only when that call throws,
        /// for example because there is no service or the path cannot be read, does it fall back to
        /// the text after the last '\', '/' or ':'. Example fallback: C:\data\a.txt scans back from
        /// the end, stops at the '\' before "a" and returns "a.txt". A string with no separator
        /// comes back whole.
        /// </summary>
        public static String GetLastPathSegment(ISchemaEditor d, String l)
        {
            IFileSystem u;
            Int32 aa, ab;
            Char ac;
            try
            {
                u = GetFileService(d);
                return u.ReadAllText(l);
            }
            catch (Exception)
            {
                aa = l.Length;
                ab = aa;
                // The pre-decrement walks indices from Length-1 down to 0, so ab ends at -1 when
                // no separator exists.
                while ((ab = ab - 1) >= 0)
                {
                    ac=l[ab];if(ac=='\\'||ac=='/'||ac==':'){
                    		// Takes the text from one past the separator to the end, which is
                    		// aa-ab-1 characters. A trailing separator therefore gives an empty
                    		// string.
                    		return l.Substring(ab+1,aa-ab-1);}
                }
                return l;
            }
        }
        /**
         * Gets the specified file name.
         */
        public static String GetPathName(String d)
        {
            // Converts an absolute URI such as a file URI to a local path first, then takes the
            // last path component from FileHandle.
            FileHandle l = new FileHandle(ToLocalPath(d));
            String u=l.GetFileName();return u;}
        /// <summary>
        /// Returns FileHandle.GetLastWriteTimeMillis for the local path, which is the last-write
        /// time in milliseconds and not a byte count. GetFileSize returns the length.
        /// </summary>
        public static Int64 GetPathSize(String d)
        {
            FileHandle l = new FileHandle(ToLocalPath(d));
            Int64 u=l.GetLastWriteTimeMillis();return u;}
        /// <summary>
        /// Only a string that parses as an absolute URI is rewritten through UriParts.GetLocalPath.
        /// Relative strings come back unchanged, and so does any URI that UriParts rejects, because
        /// its exception is swallowed.
        /// </summary>
        public static String ToLocalPath(String d)
        {
            String l = d;
            Boolean u = true;
            Uri w=null;u=Uri.TryCreate(d,UriKind.Absolute,out w);
            if(u){try
            {UriParts aa=new UriParts(d);l=aa.GetLocalPath();}
            catch(Exception){}
            }String ac=l;return ac;}
        /// <summary>
        /// Holds d's monitor while it runs. A negative l throws DetailedException, u pumps pending
        /// Windows Forms messages, and a positive l waits on d for at most 20 ms, so l = 500 still
        /// waits only 20. Monitor.Wait releases the lock while waiting and returns early when
        /// another thread pulses d, so a caller that needs a longer timeout has to call this in a
        /// loop and count down itself.
        /// </summary>
        public static void PumpAndWait(Object d, Int32 l, Boolean u)
        {
            Boolean w = false;
            Object aa =null;
            try
            {
                // The ref-bool overload records whether the lock was really taken, so the finally
                // block exits only a lock this call owns.
                Monitor.Enter(aa=d, ref w);
                if (l< 0)
                    throw new DetailedException("UtilitiesDoEvents","Timeout.");
                if (u)
                    Application.DoEvents();
                // With l equal to zero there is no wait at all, and the call only pumps messages
                // when u is true.
                if (l> 0)
                    Monitor.Wait(d, (l > 20) ? 20 : l);
            }
            finally
            {
                if (w)
                    Monitor.Exit(aa);
            }
        }
        /**
         * Lock a file path.
         */
        public static String TryAcquireLockFile(String d, String l)
        {
            // Creates a marker file named after l's file name plus ".lock" in directory d, or in
            // l's full parent directory when d is null, and returns the marker's path on success.
            // An empty string means the lock was not obtained: the marker already existed,
            // CreateNewFile returned false, or it threw an IOException. Example: d null and l
            // C:\db\x.sql give C:\db\x.sql.lock. Any other exception is rethrown as
            // DetailedException.
            String u;
            Boolean w;
            if (d == null)
                d = GetParentDirectory(l);
            u = CombinePath(d, GetPathName(l)+".lock");
            if (FileExists(u))
                return "";
            // Creates the directory only after the existence check so that CreateNewFile is not
            // refused just because the folder is missing.
            EnsureDirectory(d);
            w = false;
            try
            {
                w = new FileHandle(u).CreateNewFile();
            }
            catch (Exception aa)
            {
                // IOException counts as "not acquired" and leads to an empty result. Other
                // exception types are wrapped, with their message, and rethrown.
                if (!(aa is IOException))
                    throw new DetailedException("CoreException", GetExceptionMessage(aa), aa);
            }
            return (w) ? u : "";
        }
        /// <summary>
        /// Deletes only when FileExists reports the path, so a missing path does nothing.
        /// </summary>
        public static void RemoveIfExists(String d)
        {
            if (FileExists(d))
                new FileHandle(d).Delete();
        }
        /// <summary>
        /// Opens the path through the file service and drains it with ReadStreamToBytes. The stream
        /// returned by the service must be a StreamWrapper, and a failed cast is rewrapped as
        /// LocalizedError like any other error.
        /// </summary>
        public static Byte[] ReadAllBytesFromService(ISchemaEditor d, String l)
        {
            try
            {
                IFileSystem u = GetFileService(d);
                return ReadStreamToBytes((StreamWrapper)u.OpenRead(l, "r", false));
            }
            catch (Exception w)
            {
                throw new LocalizedError(w);
            }
        }
        /// <summary>
        /// Copies the wrapper into a growable buffer in 10240-byte blocks until ReadBlock returns
        /// zero or less, then returns the collected bytes. The stream is closed in finally whether
        /// or not reading succeeded. Errors from Close are ignored so they cannot replace the
        /// result or the read error. The caller gives up ownership of d.
        /// </summary>
        internal static Byte[] ReadStreamToBytes(StreamWrapper d)
        {
            ByteBuffer5 l = new ByteBuffer5();
            Byte[] u;
            Int32 w;
            try
            {
                u = new Byte[10240];
                // Only the first w bytes of the scratch block are appended, because the final
                // block is usually partial.
                while ((w = d.ReadBlock(u, 0, 10240)) > 0)
                    l.Append(u, 0, w);
            }
            catch (Exception aa)
            {
                throw new LocalizedError(aa);
            }
            finally
            {
                try
                {
                    if (d != null)
                        d.Close();
                }
                catch (Exception) {}
            }
            Byte[] ac=l.ToArray();return ac;
        }
        /**
         * Backup a file path.
         */
        public static void BackupFileWithTimestamp(String d)
        {
            // Renames the file in its own directory to the base name, then "-", then a stamp in
            // the format yyyyMMddHH-mmss, then the extension. The split happens at the first dot
            // of the file name through StringSlicer. The loop repeats until the generated name is
            // unused. Because the stamp has one-second resolution, a clash keeps the loop spinning
            // until the clock reaches the next second.
            FileHandle l = new FileHandle(d);
            while (true)
            {
                String u = DateTime.Now.ToString("yyyyMMddHH-mmss");
                String w = l.GetFileName();
                String aa = "";
                // The first dot is used, not the last, so a name with several dots keeps
                // everything after the first one as its extension part.
                Int32 ab = w.IndexOf(".");
                if (ab > -1)
                {
                    aa = StringSlicer.c(w, ab + 1);
                    w = StringSlicer.g(w, 0, ab);
                }
                String ac = w + "-" + u;
                if (aa.Length > 0)
                    ac = ac + "." + aa;
                FileHandle ad = new FileHandle(l.GetDirectoryName(), ac);
                // The file moves only when the target name is free, so an existing backup is never
                // overwritten.
                if (!ad.IsPresent())
                {
                    l.MoveFileTo(ad);
                    break;
                }
            }
        }
        /**
         * Converts a size string like 100k or 23MB and 2gb into its byte equivalent, with a minimum of 102400.
         * @param s a string indicating a <i>size</i>.
         * @return the corresponding value of the specified string; <tt>-1</tt> if the string was <tt>null</tt>, empty or not a valid string that can be interpreted as indicating a size.
         */
        public static Int64 ParseSizeBytes(String d)
        {
            // Lower-cases the input and looks for the first entry of SizeSuffixes that it ends
            // with. That suffix is stripped and the matching SizeMultipliers entry becomes the
            // factor; without a suffix the factor is 1. Example: a numeric part of 23 with suffix
            // "mb" gives 23 * 1048576 = 24117248. The result has a floor of 102400, so "1k" (1024)
            // and "-5" both return 102400. Text whose number part does not parse, such as "1.5m",
            // returns -1.
            Int32 l;
            String u;
            if ((d == null) || (d.Length <= 0))
                return -1;
            d = d.ToLower();
            l = 1;
            u = d;
            // The first suffix that matches wins. "10kb" does not end with "k", so it reaches the
            // "kb" entry and gets the same factor.
            for (Int32 w = 0; w < SizeSuffixes.Length; w++)
            {
                if (d.EndsWith(SizeSuffixes[w]))
                {
                    u = StringSlicer.g(u, 0, u.Length - SizeSuffixes[w].Length);
                    l = SizeMultipliers[w];
                    break;
                }
            }
            try
            {
                // Int64.Parse makes the product 64-bit. Any parse failure, including a number too
                // large for Int64, is caught and gives -1.
                return Math.Max((Int64)102400, l * Int64.Parse(u));
            }
            catch (Exception)
            {
                return -1;
            }
        }
        /**
         * Loads the content of the specified file and returns its content in a string.
         * @param path the path of the file to be loaded.
         * @return the content of the file.
         * @throws Exception any internal error occurs.
         */
        public static String ReadAllText(String d)
        {
            // Passes a null encoding name, so the StreamReader default is used.
            String l = ReadAllTextWithEncoding(d, null);return l;}
        /// <summary>
        /// Reads the whole local file at once. A non-empty l is resolved with Encoding.GetEncoding,
        /// and an unknown name throws and is rewrapped. Without l, StreamReader uses UTF-8 and
        /// detects a byte-order mark. Every failure becomes LocalizedError with the original
        /// message, and the reader is closed in finally.
        /// </summary>
        public static String ReadAllTextWithEncoding(String d, String l)
        {
            String u = null;
            TextReader w = null;
            try
            {
                if (!String.IsNullOrEmpty(l))
                    w = new StreamReader(d, Encoding.GetEncoding(l));
                else
                    w = new StreamReader(d);
                u = w.ReadToEnd();
            }
            catch (Exception aa)
            {
                throw new LocalizedError(aa.Message);
            }
            finally
            {
                if (w != null)
                    w.Close();
            }
            String ab=u;return ab;}
        /// <summary>
        /// Encodes l as UTF-8 and writes it to path u through the file service. The mode string is
        /// "fw", or "fw+" when w is true, and the third OpenWrite argument is the inverse of w; the
        /// service decides what these values mean. Only IOException is converted to LocalizedError;
        /// other exceptions propagate as thrown. The stream is closed in finally, and errors from
        /// Close are ignored.
        /// </summary>
        public static void WriteTextToService(ISchemaEditor d,String l,String u,Boolean w)
        {
            Byte[] aa = GetBytesWithEncoding(l, "utf-8");
            Stream ab = null;
            try
            {
                IFileSystem ac = GetFileService(d);
                String ad = "fw";
                if (w)
                    ad += "+";
                ab = ac.OpenWrite(u, ad, !w);
                ab.Write(aa, 0, aa.Length);
            }
            catch (IOException ae)
            {
                throw new LocalizedError(ae);
            }
            finally
            {
                try
                {
                    if (ab != null)
                        ab.Close();
                }
                catch (Exception) {}
            }
        }
        /// <summary>
        /// Appends d followed by a line terminator to file l.
        /// </summary>
        public static void WriteLine(String d,String l)
        {WriteText(d,l,true);}
        /// <summary>
        /// The single flag u turns on both append mode and the trailing newline. WriteText(d, l,
        /// false) truncates the file and writes d with no newline.
        /// </summary>
        public static void WriteText(String d, String l, Boolean u)
        {
            WriteTextWithEncoding(d, l, u, null);
        }
        /// <summary>
        /// Opens a StreamWriter with append set to u and an optional encoding name w, then writes d
        /// as a line when u is true and as raw text otherwise. Append and newline share that one
        /// flag. Errors become LocalizedError with the message, and the writer is closed in
        /// finally, which also flushes it.
        /// </summary>
        public static void WriteTextWithEncoding(String d,String l,Boolean u,String w)
        {
            TextWriter aa = null;
            try
            {
                if (!String.IsNullOrEmpty(w))
                    aa = new StreamWriter(l, u, Encoding.GetEncoding(w));
                else
                    aa = new StreamWriter(l, u);
                if (u)
                    aa.WriteLine(d);
                else
                    aa.Write(d);
            }
            catch (Exception ab)
            {
                throw new LocalizedError(ab.Message);
            }
            finally
            {
                if (aa != null)
                    aa.Close();
            }
        }
        /// <summary>
        /// Directory.CreateDirectory creates every missing parent and does nothing when the
        /// directory already exists. Failures are rethrown as LocalizedError with the message.
        /// </summary>
        public static void CreateDirectory(String d)
        {
            try
            {
                Directory.CreateDirectory(d);
            }
            catch (Exception u)
            {
                throw new LocalizedError(u.Message);
            }
        }
        /**
         * Concatenates two paths: the root and the filename.
         * @param root the root directory.
         * @param filename the file to be concatenated.
         * @return the concatenated result of the arguments.
         */
        public static String CombinePath(String d, String l)
        {
            // Goes through CombinePathIfRelative, so a rooted second argument replaces the root
            // instead of being appended to it.
            String u = CombinePathIfRelative(d, l, true);
            return u;
        }
        /**
         * Concatenates two paths - the root and the filename.
         * @param root the root directory (can be null).
         * @param filename the file.
         * @param file if <tt>true</tt>, the specified root path can be assumed to be a file.
         * @return the concatenated result of the arguments.
         */
        public static String CombinePathIfRelative(String d, String l, Boolean u)
        {
            // A null filename gives null, and a null or empty root gives the filename unchanged. A
            // rooted filename is also returned as is. Otherwise Path.Combine joins the two.
            // Example: C:\root with a\b.txt gives C:\root\a\b.txt, while C:\root with D:\x.txt
            // gives D:\x.txt.
            String w;
            if (l == null)
                return null;
            if (Utilities.IsNullOrEmpty(d))
                return l;
            w = l;
            if (!Path.IsPathRooted(l) && d != null)
                w = Path.Combine(d, l);
            return w;
        }
        /// <summary>
        /// Returns the byte length from FileInfo, 0 for a missing file, and 0 when FileInfo throws,
        /// for example on invalid characters or denied access. An empty file cannot be told apart
        /// from a missing or unreadable one.
        /// </summary>
        public static Int64 GetFileSize(String d)
        {
            try
            {
                var l = new FileInfo(d);
                if (!l.Exists)
                    return 0;
                return l.Length;
            }
            catch (Exception) { return 0; }
        }
        /**
         * Returns if the specified file or directory exists.
         * @return <tt>true</tt> if the file or directory exists; <tt>false</tt> otherwise.
         */
        public static Boolean FileExists(String d)
        {
            // Any exception from FileHandle, such as one caused by a malformed or null path, is
            // reported as "does not exist".
            try
            {
                return new FileHandle(d).IsPresent();
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Takes the directory part of d and expands it against the current directory. Example:
        /// sub\x.sql with current directory C:\work gives C:\work\sub.
        /// </summary>
        public static String GetParentDirectory(String d)
        {
            String l = Path.GetDirectoryName(d);
            String u=Path.GetFullPath(l);return u;}
        /**
         * Gets the path of the parent (the directory that contains the file or directory).
         * <br/>If it is a directory, it adds the content file path.
         */
        public static String EnsureDirectoryPath(String d, String l)
        {
            // Treats d as a directory when it ends with '\' or '/' or when its last segment has no
            // dot; l is then appended as the file name. Otherwise d is taken as a file and its
            // directory is used. That directory is created if it is missing, and the final path is
            // returned. Example: C:\out\ with a.csv creates C:\out\ and returns C:\out\a.csv,
            // while C:\out\b.csv with a.csv creates C:\out and returns C:\out\b.csv.
            String u;
            Boolean w = false;
            d = Utilities.TrimEndWhitespace(d);
            // Trailing whitespace is removed first, so a path ending in a separator plus spaces
            // still counts as a directory. d must not be null or blank, because its last character
            // is read without a length check.
            if (d[d.Length - 1] == '\\' || d[d.Length - 1] == '/')
                w = true;
            FileHandle aa = new FileHandle(d);
            if (!w && (aa.GetFileName().IndexOf('.') > -1))
                u = aa.GetDirectoryName();
            else
            {
                u = d;
                d = CombinePath(d, l);
            }
            if (!FileExists(u))
                CreateDirectory(u);
            String ac=d;return ac;}
        /// <summary>
        /// Checks for existence and then creates the directory, including missing parents. Unlike
        /// CreateDirectory, errors propagate without being rewrapped.
        /// </summary>
        public static void EnsureDirectory(String d)
        {
            Boolean l = System.IO.Directory.Exists(d);
            if (!l)
                System.IO.Directory.CreateDirectory(d);
        }
        /// <summary>
        /// A directory source d is moved inside l and keeps its own name, ending up as l\name. A
        /// file is moved into l when l is an existing directory, otherwise it is renamed to exactly
        /// l. The method returns true whenever it returns at all. Failures, such as an existing
        /// target, surface as exceptions from Directory.Move or File.Move.
        /// </summary>
        public static Boolean MoveFileOrDirectory(String d, String l)
        {
            FileHandle u = new FileHandle(l);
            FileHandle w = new FileHandle(d);
            Boolean aa;
            if (w.DirectoryExists())
                System.IO.Directory.Move(d, Utilities.CombinePath(l, w.GetFileName()));
            else
            {
                if (u.DirectoryExists())
                    System.IO.File.Move(d, Utilities.CombinePath(l, w.GetFileName()));
                else
                    System.IO.File.Move(d, l);
            }
            aa=true;return aa;}
        /**
         * Gets the specified file name.
         */
        public static String GetBaseNameFromService(ISchemaEditor d, String l)
        {
            // Returns the last path segment of l without its final extension, through GetBaseName.
            String u = GetBaseName(l);return u;}
        /// <summary>
        /// Path.GetFileNameWithoutExtension removes only the last extension, so a.tar.gz gives
        /// "a.tar".
        /// </summary>
        public static String GetBaseName(String d)
        {
            String l=System.IO.Path.GetFileNameWithoutExtension(d);return l;}
        /**
         * Gets the specified directories file names.
         */
        public static String[] GetFilesInDirectory(String d, String l)
        {
            // Lists the files directly inside d that match pattern l, without descending into
            // subfolders.
            String[] u = GetFilesSafe(d, l, true);
            return u;
        }
        /// <summary>
        /// Returns the full paths of files directly in d that match the search pattern l, for
        /// example "*.sql". A missing directory, or any error from Directory.GetFiles, gives an
        /// empty array and never null.
        /// </summary>
        public static String[] GetFilesSafe(String d,String l,Boolean u)
        {
            String[] w;
            if (!Directory.Exists(d))
                w = new String[0];
            else
            {
                try
                {
                    w = Directory.GetFiles(d, l);
                }
                catch
                {
                    w = new String[0];
                }
            }
            return w;
        }
        
        /// <summary>
        /// File.Delete does not throw when the file is absent. It does throw when a directory in
        /// the path is missing or the file is locked.
        /// </summary>
        public static void DeleteFile(String d)
        {
            System.IO.File.Delete(d);
        }
        /**
         * Deletes a directory and its content.
         * @param path the path of the directory to be deleted.
         * @return <tt>true</tt> if the directory is successfully deleted; <tt>false</tt> if it does not exist.
         */
        public static Boolean DeleteDirectory(String d)
        {
            // Deletes recursively, including every file and subdirectory. A read-only or locked
            // entry makes Directory.Delete throw partway, which can leave a partly removed tree.
            Boolean l;
            if (!Directory.Exists(d))
                l=false;
            else
            {
                Directory.Delete(d,true);
                l=true;
            }
            return l;
        }
        /**
         * Gets if it is a directory.
         */
        public static Boolean IsDirectory(String d)
        {
            // Returns true only for an existing directory, as decided by
            // FileHandle.DirectoryExists; files and missing paths both give false.
            Boolean l = new FileHandle(d).DirectoryExists();return l;}
        /**
         * Gets the absolute pathname string.
         */
        public static String GetFullPathSafe(String d)
        {
            // Null or empty input is returned as is. Any exception from Path.GetFullPath, such as
            // on invalid characters, keeps the original string, so the result may still be
            // relative.
            if ((d == null) || (d.Length <= 0))
                return d;
            try
            {
                d = Path.GetFullPath(d);
            }
            catch (Exception)
            { }
            return d;
        }
        /**
         * Returns the root part of the specified path, or <tt>null</tt> if nonexistent.
         */
        public static String GetPathRoot(String d)
        {
            // Path.GetPathRoot gives C:\ for C:\a\b, an empty string for a relative path, and null
            // for null input.
            d = Path.GetPathRoot(d);
            String l=d;return l;}
        /**
         * Returns the directory information for the specified path string.
         */
        public static String GetDirectoryPart(String d)
        {
            // Path.GetDirectoryName gives null for a root such as C:\ and an empty string for a
            // bare file name.
            String l=Path.GetDirectoryName(d);return l;}
        /**
         * Gets if the specified path is an absolute pathname string.
         */
        public static Boolean IsPathRooted(String d)
        {
            // A rooted path starts with a separator or a drive specifier. It need not be fully
            // qualified: \x counts as rooted.
            Boolean l=Path.IsPathRooted(d);return l;}
        /**
         * Loads the content of the specified file (or takes the value itself) and returns it in a string.
         * @param pathname the path of the file to be loaded.
         * @return the content of the file.
         */
        public static String GetPemContent(String d)
        {
            // Passes true, so the trimmed content is returned without looking for a certificate
            // header.
            String l = ReadPemContent(d, true);
            return l;
        }
        /**
         * Loads the content of the specified file (or takes the value itself) and returns it in a string.
         * @param pathname the path of the file to be loaded.
         * @param dcf <tt>true</tt> if it is a DCF certificate; otherwise, <tt>false</tt>
         * @return the content of the file.
         */
        public static String ReadPemContent(String d, Boolean l)
        {
            // d is first treated as a file path. When no such file exists, the string itself is
            // used as the content. Either way the text is trimmed. With l true the content is
            // returned directly. With l false, a "-----BEGIN CERTIFICATE-----" marker at index 0
            // returns the content unchanged, a marker further in returns StringSlicer.c(u, ac),
            // and no marker returns an empty string.
            String u = "";
            Int32 ac;
            if (Utilities.FileExists(d))
                u = Utilities.ReadAllText(d).Trim();
            else
            {
                // A null or empty d that is not a file leaves the content as "".
                if (!Utilities.IsNullOrEmpty(d))
                    u = d.Trim();
            }
            if (l)
            {
                return u;
            }
            ac = u.IndexOf("-----BEGIN CERTIFICATE-----");
            if (ac == 0)
            {
                return u;
            }
            if (ac > 0)
            {
                return StringSlicer.c(u, ac);
            }
            return "";
        }
        /**
         * Gets if the string specifies a number.
         */
        public static Boolean IsDouble(String d)
        {
            // Double.TryParse with the current culture and its default number styles, so the
            // accepted decimal and group separators depend on the thread's culture.
            Double l = 0;
            Boolean u = Double.TryParse(d, out l);return u;}
        /**
         * Gets if the string specifies an integer.
         */
        public static Boolean IsInteger(String d)
        {
            // Relies on Int32.Parse throwing: out-of-range values such as 3000000000, blanks, null
            // and decimals all give false.
            Boolean u;
            try
            {
                Int32.Parse(d);
                u = true;
                return u;
            }
            catch (Exception)
            {
            }
            u=false;return u;}
        /**
         * Gets if it is an ASCII letter.
         */
        public static Boolean IsAsciiLetter(Char d)
        {
            // Plain range checks over A-Z and a-z, so accented letters and digits return false.
            Boolean u;
            try
            {
                if (((d >= 'A') && (d <= 'Z')) || ((d >= 'a') && (d <= 'z')))
                {
                    u = true;
                    return u;
                }
                u=false;
                return u;
            }
            catch (Exception)
            {
                u=false;
                return u;
            }
            
        }
        /**
         * Returns the number which the specified value represents.
         * @param value the string representing the number.
         * @return the converted number.
         * @throws LocalizedError if something goes wrong.
         */
        public static Int32 ParseInt(String d)
        {
            // Null, empty, non-numeric and out-of-range text all end in a LocalizedError whose
            // message quotes the value.
            try
            {
                return Int32.Parse(d);
            }
            catch (Exception)
            {
                throw new LocalizedError("The value " + d + " is not a valid integer.");
            }
        }
        /// <summary>
        /// Parses the substring that starts at l and is u characters long, skipping ',' wherever it
        /// appears; see ParseDigitsWithSeparator.
        /// </summary>
        public static Int64 ParseLongRange(String d, Int32 l, Int32 u)
        {
            Int64 w = ParseDigitsWithSeparator(d, l, u, ',');
            return w;
        }
        /// <summary>
        /// Scans d from index l for u characters, accepting one leading '+' or '-' and skipping
        /// every occurrence of the separator w. Each digit updates the value as (aa + 1) * 10 - (10
        /// - digit), which equals aa * 10 + digit: for 1,234 the value runs 1, 12, 123, 1234. A
        /// non-digit throws FormatException, and so does a value that has wrapped below zero. d[l]
        /// is read before any length check, so u must be at least 1.
        /// </summary>
        public static Int64 ParseDigitsWithSeparator(String d,Int32 l,Int32 u,Char w)
        {
            Int64 aa = 0;
            Int32 ab = l, ac = l + u;
            Char ad = d[ab];
            if (ad == '-' || ad == '+')
                ab++;
            while (ab < ac)
            {
                Int32 ae;
                Char af=d[ab];if(af==w){ab++;continue;}
                if (af< '0' || af> '9')
                    throw new FormatException("Number Format Error");
                ae = af- '0';
                aa = (aa + 1) * 10;
                aa -= 10 - ae;
                if (aa< 0)
                    throw new FormatException("Number Format Error");
                ab++;
            }
            // The sign is applied only at the end, so the largest accepted magnitude is
            // Int64.MaxValue for both signs.
            return (ad == '-') ? -aa : aa;
        }
        /**
         * Returns the number which the specified value represents.
         * @param value the string representing the number.
         * @param defaultValue the value to be returned if the string is empty.
         * @return the converted number.
         * @throws LocalizedError if something goes wrong.
         */
        public static Double ParseDoubleOrDefault(String d, Double l)
        {
            // A null culture means Double.TryParse with the current culture.
            Double u = ParseDoubleWithCulture(d, l, null);
            return u;
        }
        /// <summary>
        /// Passes all three arguments unchanged to ParseDoubleWithCulture.
        /// </summary>
        public static Double ParseDoubleOrDefaultWithCulture(String d,Double l,CultureInfo u)
        {Double w=ParseDoubleWithCulture(d,l,u);return w;}
        /// <summary>
        /// Null or empty text returns the default l. Without a culture the current culture and
        /// default styles apply. With a culture, NumberStyles.Any also accepts currency symbols,
        /// group separators, parentheses and exponents. Text that does not parse throws
        /// LocalizedError naming the value rather than falling back to the default. Example:
        /// 1.234,5 with de-DE parses to 1234.5.
        /// </summary>
        public static Double ParseDoubleWithCulture(String d,Double l,CultureInfo u)
        {
            Double w=l;
            if(IsNullOrEmpty(d))return l;
            if((u==null&&Double.TryParse(d,out w))||(u!=null&&Double.TryParse(d,NumberStyles.Any,u,out w)))return w;
            throw new LocalizedError("Error parsing double value ["+d+"].");}
        /// <summary>
        /// Uses Utilities.Culture, which starts as the invariant culture, so '.' is the decimal
        /// point whatever the machine's regional settings.
        /// </summary>
        public static Double ParseDoubleInvariant(String d, Double l)
        {
            Double u = ParseDoubleOrDefaultWithCulture(d, l, Utilities.Culture);
            return u;
        }
        /// <summary>
        /// Parses with the current culture. Empty input gives l, and bad input throws.
        /// </summary>
        public static Single ParseFloatOrDefault(String d, Single l)
        {
            Single u = ParseFloatWithCulture(d, l, null);
            return u;
        }
        /// <summary>
        /// Same contract for Single as ParseDoubleWithCulture: the default for null or empty text,
        /// NumberStyles.Any when a culture is given, and LocalizedError on failure.
        /// </summary>
        public static Single ParseFloatWithCulture(String d,Single l,CultureInfo u)
        {Single w=l;if(IsNullOrEmpty(d))return w;
            if((u==null&&Single.TryParse(d,out w))||(u!=null&&Single.TryParse(d,NumberStyles.Any,u,out w)))return w;
            throw new LocalizedError("Error parsing float value ["+d+"].");}
        /// <summary>
        /// Parses with the current culture. A value outside the Int16 range, such as 40000, throws
        /// LocalizedError.
        /// </summary>
        public static Int16 ParseShortOrDefault(String d, Int16 l)
        {
            Int16 u = ParseShortWithCulture(d, l, null);
            return u;
        }
        /// <summary>
        /// Int16 form of the same pattern. With NumberStyles.Any, text like 1,000 parses when the
        /// culture's group separator is ','.
        /// </summary>
        public static Int16 ParseShortWithCulture(String d,Int16 l,CultureInfo u)
        {Int16 w=l;if(IsNullOrEmpty(d))return w;
            if((u==null&&Int16.TryParse(d,out w))||(u!=null&&Int16.TryParse(d,NumberStyles.Any,u,out w)))return w;
            throw new LocalizedError("Error parsing short value ["+d+"].");}
        /// <summary>
        /// Parses with the current culture. The default l is used only for null or empty text.
        /// </summary>
        public static Int32 ParseIntOrDefault(String d, Int32 l)
        {
            Int32 u = ParseIntWithCulture(d, l, null);
            return u;
        }
        /**
         * Parses a string into an integer value using the specified locale.
         * @param s the string representing the integer value.
         * @param l the locale to be used in the conversion.
         * @return the integer value parsed from the string into the object indicated by the locale.
         * @throws LocalizedError if something goes wrong.
         */
        public static Int32 ParseIntWithCulture(String d,Int32 l,CultureInfo u)
        {Int32 w=l;if(IsNullOrEmpty(d))return w;
            // With a culture, NumberStyles.Any allows a decimal point, but Int32.TryParse still
            // rejects a non-zero fraction: 12.0 parses to 12 while 12.5 throws.
            if((u==null&&Int32.TryParse(d,out w))||(u!=null&&Int32.TryParse(d,NumberStyles.Any,u,out w)))return w;
            throw new LocalizedError("Error parsing int value ["+d+"].");}
        /// <summary>
        /// Parses with the current culture. The default is returned only for null or empty text;
        /// bad text throws.
        /// </summary>
        public static Int64 ParseLongOrDefault(String d, Int64 l)
        {
            Int64 u = ParseLongWithCulture(d, l, null);
            return u;
        }
        /**
         * Parses a string into an (long) integer value using the specified locale.
         * @param s the string representing the (long) integer value.
         * @param l the locale to be used in the conversion.
         * @return the (long) integer value parsed from the string into the object indicated by the locale.
         * @throws LocalizedError if something goes wrong.
         */
        public static Int64 ParseLongWithCulture(String d,Int64 l,CultureInfo u)
        {Int64 w=l;if(IsNullOrEmpty(d))return w;
            // Int64 form of the same pattern: the default for null or empty text, LocalizedError
            // when TryParse rejects the text.
            if((u==null&&Int64.TryParse(d,out w))||(u!=null&&Int64.TryParse(d,NumberStyles.Any,u,out w)))return w;
            throw new LocalizedError("Error parsing long value ["+d+"].");}
        /// <summary>
        /// Any text that ParseBoolStrict rejects, such as "maybe", returns the default l instead of
        /// throwing.
        /// </summary>
        public static Boolean ParseBoolOrDefault(String d, Boolean l)
        {
            try
            {
                return ParseBoolStrict(d, l);
            }
            catch (Exception)
            {
                return l;
            }
        }
        /// <summary>
        /// After trimming, "1", "-1" and the words true, y, yes, t and on mean true. "0" and the
        /// words false, n, no, f and off mean false. The words are compared through
        /// EqualsIgnoreCase. Null or empty returns l. Anything else, including "2" or
        /// whitespace-only text (which trims to empty), throws LocalizedError.
        /// </summary>
        public static Boolean ParseBoolStrict(String d,Boolean l)
        {Boolean u;if(IsNullOrEmpty(d))return l;d=d.Trim();
            if(d.Equals("1")||EqualsIgnoreCase(d,"true")||EqualsIgnoreCase(d,"y")||EqualsIgnoreCase(d,"yes")||EqualsIgnoreCase(d,"t")||EqualsIgnoreCase(d,"on")||d.Equals("-1"))u=true;
            else if(d.Equals("0")||EqualsIgnoreCase(d,"false")||EqualsIgnoreCase(d,"n")||EqualsIgnoreCase(d,"no")||EqualsIgnoreCase(d,"f")||EqualsIgnoreCase(d,"off"))u=false;
            else throw new LocalizedError("Error parsing boolean value ["+d+"].");
            return u;}
        /**
         * Gets a date from a string, using the default format.
         */
        public static FlexibleDateTime ParseConfigValueOrDefault(String d, FlexibleDateTime l)
        {
            // Passes no format string, leaving the parsing to FlexibleDateTime.ParseExactStyle
            // with a null format.
            FlexibleDateTime u = ParseConfigValueFormat(d, l, null);
            return u;
        }
        /// <summary>
        /// Non-strict form: passes false as the last argument.
        /// </summary>
        public static FlexibleDateTime ParseConfigValueFormat(String d,FlexibleDateTime l,String u)
        {FlexibleDateTime w=ParseConfigValueStrict(d,l,u,false);return w;}
        /// <summary>
        /// Null or empty text returns the default l before FlexibleDateTime is called. Other text
        /// goes to FlexibleDateTime.ParseExactStyle with format u and flag w, and that call decides
        /// what happens on bad input.
        /// </summary>
        public static FlexibleDateTime ParseConfigValueStrict(String d,FlexibleDateTime l,String u,Boolean w)
        {FlexibleDateTime aa;if(Utilities.IsNullOrEmpty(d))return l;aa=FlexibleDateTime.ParseExactStyle(d,u,w);return aa;}
        /**
         * If the first string parameter is null or empty, the second string is returned.
         * @param s the first string parameter to be tested.
         * @param d the second string parameter.
         * @return the second string if the first string parameter is <tt>null</tt> or empty; the first otherwise.
         */
        public static String FirstNonEmpty(String d, String l)
        {
            // Only null and "" count as empty here; a whitespace-only first string is returned as
            // is.
            String u = Utilities.IsNullOrEmpty(d) ? l : d;
            return u;
        }
        /**
         * Converts a value into a string.
         * @param x the object to be converted
         * @return the converted value
         */
        public static String ToInvariantString(Object d)
        {
            // Formats with the invariant culture, so 1.5 becomes "1.5" and DateTime values use the
            // fixed pattern in FormatObject.
            String l = FormatObject(d, CultureInfo.InvariantCulture);
            return l;
        }
        /**
         * Converts a value into a string according to the specified locale.
         * @param x the object to be converted
         * @param l the locale to be used to format the string
         * @return the converted value
         */
        public static String FormatObject(Object d,CultureInfo l)
        {
            // Null gives "". A DateTime always uses "yyyy-MM-dd HH:mm:ss" with culture l. Other
            // IFormattable values use their default format with l, and everything else uses
            // ToString(). Example: 1234.5 with de-DE gives "1234,5".
            String u;if(d==null)u="";
            else if(d is DateTime)u=((DateTime)d).ToString("yyyy-MM-dd HH:mm:ss",l);
            else if(d is IFormattable)u=((IFormattable)d).ToString(null,l);
            else u=d.ToString();
            return u;
        }
        /// <summary>
        /// A null d never matches. With u true, the first l.Length characters of d are compared
        /// with l ignoring case through String.Compare, so a d shorter than l does not match. With
        /// u false, the culture-sensitive String.StartsWith is used.
        /// </summary>
        public static Boolean StartsWithOption(String d, String l, Boolean u)
        {
            Boolean w;if(d==null)w=false;
            else if(u)w=Utilities.RegionEqualsIgnoreCase(d,0,l,0,l.Length);
            else w=d.StartsWith(l);
            return w;
        }
        /// <summary>
        /// In the case-insensitive mode, the last l.Length characters of d are compared. When l is
        /// longer than d the offset is negative and the result is false without calling Compare.
        /// Example: File.SQL with .sql compares from offset 4 and returns true.
        /// </summary>
        public static Boolean EndsWithOption(String d, String l, Boolean u)
        {
            Int32 l_,u_;Boolean ab;
            if(d==null)ab=false;
            else if(u)
            {
                l_=l.Length;
                u_=d.Length-l_;
                if(u_<0)ab=false;
                else ab=Utilities.RegionEqualsIgnoreCase(d,u_,l,0,l_);
            }else ab=d.EndsWith(l);return ab;
        }
        /// <summary>
        /// The case-insensitive search uses the invariant culture. The case-sensitive path is
        /// String.Contains, which compares ordinally.
        /// </summary>
        public static Boolean ContainsOption(String d, String l, Boolean u)
        {
            Boolean w;if(d==null)w=false;
            else if(u)w=d.IndexOf(l,StringComparison.InvariantCultureIgnoreCase)>-1;
            else w=d.Contains(l);return w;}
        /**
         * Test if the specified subregion of the source string is the same as the specified subregion of the target string.
         * @param s the source string.
         * @param offset the offset indicating the start of the subregion of the source string.
         * @param d the target string.
         * @param aa the offset indicating the start of the subregion of the target string.
         * @return <tt>true</tt> if the subregions are the same; <tt>false</tt> otherwise.
         */
        public static Boolean RegionEquals(String d, Int32 l, String u, Int32 w)
        {
            // Compares the rest of d from offset l with the rest of u from offset w, ignoring
            // case. The compared length is the longer of the two remainders, so the regions must
            // match completely. Example: xABC from 1 against abc from 0 compares 3 characters and
            // is true; xABCD from 1 against abc compares 4 and is false.
            Int32 aa = 0;
            if (d != null)
                aa = d.Length - l;
            if ((u != null) && ((u.Length - w) > aa))
                aa = u.Length - w;
            Boolean ab = Utilities.RegionEqualsIgnoreCase(d, l, u, w, aa);
            return ab;
        }
        /**
         * Compares subregions of the source and target strings, ignoring case, to determine if they are equal. The result of the comparison is <tt>true</tt> if the subregions both are <tt>null</tt> or have the same sequence of characters.
         * @param source the source string.
         * @param offset the offset indicating the start of the subregion of the source string to be compared.
         * @param target the target string.
         * @param t the offset indicating the start of the subregion of the target string to be compared.
         * @param l the length of the subregion to be compared.
         * @return <tt>true</tt> if the subregions of the source and target strings both are <tt>null</tt> or are equal; <tt>false</tt> otherwise.
         */
        public static Boolean RegionEqualsIgnoreCase(String d, Int32 l, String u, Int32 w, Int32 aa)
        {
            // Two nulls are equal and a single null is unequal. Otherwise String.Compare with
            // ignoreCase true compares at most aa characters from each offset under the current
            // culture.
            Boolean ab;
            if (d == null || u == null)
                ab= (d == u);
            else
                ab= String.Compare(d, l, u, w, aa, true) == 0;
            return ab;
        }
        /// <summary>
        /// Passes a null culture, so two non-null strings are compared by StringSlicer.t.
        /// </summary>
        public static Boolean EqualsIgnoreCase(String d, String l)
        {
            Boolean u = Utilities.EqualsWithCulture(d, l, null);
            return u;
        }
        /// <summary>
        /// Nulls are equal only to each other. Non-null strings go to StringSlicer.t when no
        /// culture is given, or to the culture's CompareInfo with IgnoreCase.
        /// </summary>
        public static Boolean EqualsWithCulture(String d,String l,CultureInfo u)
        {Boolean w;if(d==null||l==null)w=(d==l);
            else if(u==null)w=StringSlicer.t(d,l);
            else w=(u.CompareInfo.Compare(d,l,CompareOptions.IgnoreCase)==0);return w;}
        /// <summary>
        /// Equality ignoring case under Utilities.Culture, which starts as the invariant culture.
        /// </summary>
        public static Boolean EqualsInvariant(String d, String l)
        {
            Boolean u = EqualsWithCulture(d, l, Utilities.Culture);
            return u;
        }
        /// <summary>
        /// Passes false, which makes IndexOfCore use String.Equals, an exact ordinal match.
        /// </summary>
        public static Int32 IndexOfIgnoreCase(String[] d, String l)
        {
            Int32 u = IndexOfCore(d, l, false, null);
            return u;
        }
        /// <summary>
        /// Passes true, which makes IndexOfCore compare through EqualsWithCulture with no culture.
        /// </summary>
        public static Int32 IndexOfOrdinal(String[] d, String l)
        {
            Int32 u = IndexOfCore(d, l, true, null);
            return u;
        }
        /// <summary>
        /// Linear search that returns the first index whose element matches l, or -1. A null or
        /// empty array gives -1, and so does a null or empty needle, so "" is never found. Null
        /// elements are allowed; on the exact path l.Equals(null) is false.
        /// </summary>
        private static Int32 IndexOfCore(String[] d,String l,Boolean u,CultureInfo w)
        {
            Int32 aa;
            if(d==null||d.Length==0)return -1;
            if(Utilities.IsNullOrEmpty(l))return -1;
            for(aa=0;aa<d.Length;aa++)
            {
                if(u)
                {
                    if(Utilities.EqualsWithCulture(l,d[aa],w))
                        return aa;
                } else if(l.Equals(d[aa]))return aa;
            }
            return -1;
        }
        /**
         * Converts the unescaped SQL wildcards '%' and '_' into '*' and '?'.
         */
        public static String ConvertLikeToWildcard(String d)
        {
            // Copies d while turning unescaped '%' into '*' and unescaped '_' into '?'. A
            // backslash escapes the next character: the backslash is dropped and that character is
            // copied literally, so \% stays '%' and \\ becomes a single backslash. Example:
            // 50\%_x% gives 50%?x*. A trailing lone backslash is dropped.
            Char l='\\';Boolean u=false;TextBuilder w=new TextBuilder();Int32 aa;
            for(aa=0;aa<d.Length;aa++)
            {
                Char ab=d[aa];
                // ac records whether the current character is escaped, and u is set for the next
                // one. Because u is cleared after an escaped character, the second backslash of \\
                // does not start a new escape.
                Boolean ac=u;
                if(!u&&ab==l)u=true;
                else u=false;
                if(!u)
                {
                    if(!ac&&ab=='%')w.uS("*");
                    else if(!ac&&ab=='_')w.uS("?");
                    else w.uS(ab);
                }
            }return w.ToString();}
        /// <summary>
        /// Passes a null culture, so String.ToLower runs with the current culture.
        /// ToLowerInvariantCulture is the form that uses Utilities.Culture.
        /// </summary>
        public static String ToLowerInvariant(String d)
        {
            String l = ToLowerWithCulture(d, null);
            return l;
        }
        /**
         * Returns a copy of this string converted to lowercase, using the specified locale.
         * @param s the string to be converted.
         * @param l the informations about the specific locale rules.
         * @return the converted string.
         */
        public static String ToLowerWithCulture(String d,CultureInfo l)
        {String u;if(d!=null){if(l==null)u=d.ToLower();
            else u=d.ToLower(l);}else u=null;
            // Null stays null. Without a culture the thread's culture decides the mapping, so
            // under Turkish rules "I" becomes a dotless i.
            return u;
        }
        /// <summary>
        /// Passes a null culture, so upper-casing follows the current culture.
        /// </summary>
        public static String ToUpperInvariant(String d)
        {
            String l = ToUpperWithCulture(d, null);
            return l;
        }
        /**
         * Returns a copy of this string converted to uppercase, using the specified locale.
         * @param s the string to be converted.
         * @param l the informations about the specific locale rules.
         * @return the converted string.
         */
        public static String ToUpperWithCulture(String d,CultureInfo l)
        {String u;if(d!=null){if(l==null)u=d.ToUpper();
            else u=d.ToUpper(l);}else u=null;
            // Same null and culture rules as ToLowerWithCulture, applied with ToUpper.
            return u;}
        /// <summary>
        /// Lower-cases with Utilities.Culture, initially invariant, so the result does not depend
        /// on the machine's locale.
        /// </summary>
        public static String ToLowerInvariantCulture(String d)
        {
            String l = ToLowerWithCulture(d, Utilities.Culture);
            return l;
        }
        /// <summary>
        /// Upper-cases with Utilities.Culture. NormalizeCharsetName builds its lookup key with this
        /// method.
        /// </summary>
        public static String ToUpperInvariantCulture(String d)
        {
            String l = ToUpperWithCulture(d, Utilities.Culture);
            return l;
        }
        /// <summary>
        /// Returns "True" or "False" with a capital first letter.
        /// </summary>
        public static String BoolToString(Boolean d)
        {String l=d?"True":"False";return l;}
        /// <summary>
        /// Formats with the current culture, including its negative sign.
        /// </summary>
        public static String IntToString(Int32 d)
        {String l=d.ToString();return l;}
        /// <summary>
        /// Formats with the current culture. FormatDateTime uses it for the file-time form.
        /// </summary>
        public static String LongToString(Int64 d)
        {String l=d.ToString();return l;}
        /// <summary>
        /// Formats with the current culture, so 1.5 prints as "1,5" under cultures that use a comma
        /// for decimals.
        /// </summary>
        public static String DoubleToString(Double d)
        {String l=d.ToString();return l;}
        /// <summary>
        /// Decides whether d passes a list of include and exclude patterns. Patterns starting with
        /// '-' exclude, and the rest, with an optional '+', include. Each pattern is visited twice:
        /// first an exact pass through EqualsInvariant, then a WildcardMatcher.IsMatch pass, each
        /// running from the last pattern to the first. The first pattern that matches decides,
        /// giving false for '-' and true otherwise. Example: {"info", "-debug"} with "debug" stops
        /// at the exact "-debug" and returns false.
        /// </summary>
        public static Boolean MatchesArgumentFlags(String d, String[] l)
        {Boolean u;
            if(Utilities.IsNullOrEmpty(d)||l==null||l.Length<=0)return false;
            u=true;
            for(Int32 w=l.Length*2-1;w>=0;w--)
            {
                // Indices from l.Length up belong to the exact pass, and subtracting l.Length maps
                // them back to a pattern.
                Boolean aa=w>=l.Length;String ab=l[aa?w-l.Length:w];
                if(Utilities.IsNullOrEmpty(ab))continue;
                if(ab.StartsWith("-"))
                {
                    ab=StringSlicer.c(ab,1);
                    if((aa&&Utilities.EqualsInvariant(d,ab))||(!aa&&WildcardMatcher.IsMatch(d,ab)))
                    {u=false;break;}
                }else
                {
                    if(ab.StartsWith("+"))
                        ab=StringSlicer.c(ab,1);
                    // Meeting any include pattern clears the default. A list that contains
                    // includes therefore rejects a value that matches none of its patterns, while
                    // a list of excludes alone accepts it.
                    u=false;
                    if((aa&&Utilities.EqualsInvariant(d,ab))||(!aa&&WildcardMatcher.IsMatch(d,ab)))
                    {u=true;break;}
                }
            }
            return u;
        }
        /// <summary>
        /// Whitespace does not count as empty. Several helpers in this class use this test as their
        /// null-or-empty guard.
        /// </summary>
        public static Boolean IsNullOrEmpty(String d)
        {
            Boolean l = d == null || d.Length <= 0;
            return l;
        }
        /**
         * Javascript does not like the char "'" because it is used to set the value and the value itself may have the char,
         * so it is encoded as well.
         */
        public static String EncodeUrlQuotes(String d)
        {
            // Passes d through UrlCodec.s, then replaces every apostrophe in the result with %27.
            String l = UrlCodec.s(d).Replace("'", "%27");
            return l;
        }
        public static String EncodeUrlComponent(String d)
        {
            String l = UrlCodec.Q(d);
            return l;
        }
        /// <summary>
        /// Passes false for lower-casing, so A-Z are kept, and the strict mode of NormalizeKey
        /// applies.
        /// </summary>
        public static String ToKeyName(String d)
        {
            String l = ToKeyNameOptions(d, false);
            return l;
        }
        /// <summary>
        /// l chooses whether A-Z are lower-cased. The third NormalizeKey flag stays false, so the
        /// strict rules apply.
        /// </summary>
        public static String ToKeyNameOptions(String d,Boolean l)
        {
            String u=NormalizeKey(d,l,false);return u;}
        /// <summary>
        /// With u false, builds a key of a-z, 0-9, '-', '_' and ':'. "rows@next" is returned
        /// untouched, and d must not be null. Only the first ':' that is not the last character is
        /// kept; later or final colons, and other disallowed ASCII characters, become a single '_'
        /// that is not repeated after another replacement. A-Z are kept, or lower-cased when l is
        /// true. Each character above 'z' becomes its UTF-8 bytes, written as two letters per byte:
        /// 'é' (C3 A9) becomes "dmjk". With u true, colons and all other characters are kept.
        /// </summary>
        public static String NormalizeKey(String d, Boolean l, Boolean u)
        {
            TextBuilder w = new TextBuilder();
            if(d.Equals("rows@next"))return d;
            Char[] aa=d.ToCharArray();
            // ab means a colon has already been kept. ac means the last '_' came from the input
            // rather than from a replacement. ad is the last character produced, starting as '.'
            // so that nothing counts as a previous '_'.
            Boolean ab=false,ac=false;Char ad='.';
            for(Int32 ae=0;ae <aa.Length;ae++)
            {Char af=aa[ae];
                if(af>='a'&&af<='z'||af>='0'&&af <='9'||af=='-'||af=='_'||af==':')
                {
                    if(af==':')
                    {
                        if(u||(!ab&&ae<d.Length-1))
                        {
                            ad=af;
                            w.uS(af);
                            if(!u)ab=true;
                        }else{
                            if(ad!='_')
                            {
                                w.uS('_');
                                ad='_';
                                ac=false;
                            }
                        }
                    }else if(af=='_')
                    {
                        // A literal '_' is dropped only right after a replacement underscore, so
                        // "a _b" gives "a_b" while "a__b" keeps both underscores.
                        if(ad!='_'||ac)w.uS(af);
                        ac=true;
                        ad='_';
                    }
                    else{ad=af;
                        w.uS(af);
                    }
                }else
                {
                    if(af>='A'&&af<='Z')
                    {
                        ad=af;
                        // Adding 97 - 65 moves A-Z onto a-z.
                        if(l)w.uS((Char)(af+97-65));
                        else w.uS(af);
                    } else if(af>'z'&&!u)
                    {
                        /**
                          * Build the array as result of the utf-8 conversion.
                          */
                        Byte[] ag=null;
                        try{ag=Utilities.GetBytesWithEncoding(af.ToString(),"utf-8");}catch(Exception){}
                        // Each byte becomes two letters from a to p, low nibble first and then
                        // high nibble, so 0xC3 gives 'd' then 'm'.
                        for(Int32 ai=0;ai<ag.Length;ai++)
                        {Int32 aj=ag[ai] & 0x0f,ak = (ag[ai] >> 4) & 0x0f;
                            w.uS((Char)(aj+97));
                            w.uS((Char)(ak+97));
                            ad=(Char)(ak+97);
                        }
                    } else if (u)
                    {
                        w.uS(af);
                        ad = af;
                    }
                    else if(ad != '_')
                    {
                        // A run of disallowed characters collapses into one '_', and ac false
                        // marks it as a replacement.
                        w.uS('_');
                        ad = '_';
                        ac = false;
                    }
                }
            }
            return w.ToString();
        }
        /// <summary>
        /// Keeps ASCII letters, digits and '_', collapses each run of other characters and
        /// underscores into one '_', and leaves case unchanged. Example: "order total ($)" gives
        /// "order_total_". Long results are passed to the builder's U with a cut position chosen
        /// below.
        /// </summary>
        public static String ToIdentifier(String d)
        {
            TextBuilder l = new TextBuilder();
            Char u='.';
            Int32 w=-1;
            for(Int32 aa=0;aa<d.Length;aa++)
            {
                Char ab=d[aa];
                if((ab>='a'&&ab<='z')||(ab>='A'&&ab<='Z')||(ab>='0'&&ab <='9')||ab=='_')
                {
                    if(u!='_'||ab!='_')
                    {l.uS(ab);}
                    u=ab;
                }else if(u!='_')
                {
                    l.uS('_');
                    u='_';
                    // w records the output position of the latest replacement underscore, but only
                    // for input positions below 127. It serves as the preferred place to cut.
                    if(aa<127)
                    {w=l.B()-1;}
                }
            }if(l.B()>127)
            {
                // When B() exceeds 127, U receives w if an underscore position above 0 was
                // recorded, and 127 otherwise.
                if(w>0)
                {
                    l.U(w);
                }else l.U(127);
            }return l.ToString();
        }
        /// <summary>
        /// Trims each element, turning null into "", and when l is true drops elements that end up
        /// empty. The work is done in place: survivors move to the front of d, so the caller's
        /// array is changed even when a shorter copy is returned. Example: {" a", " ", null, "b "}
        /// gives {"a", "b"} with l true, and {"a", "", "", "b"} in the same array with l false.
        /// </summary>
        public static String[] TrimStringArray(String[] d, Boolean l)
        {
            Int32 u,w;
            if(d==null||d.Length <= 0)return d;
            u=0;
            for(w=0;w <d.Length;w++)
            {
                String aa = TrimOrEmpty(d[w]);
                if(!l||!Utilities.IsNullOrEmpty(aa))
                {d[u++]=aa;}
            }if(u<d.Length)
            {
                // A right-sized copy of the first u entries is made only when something was
                // dropped; otherwise d itself is returned.
                String[] ab=new String[u];SystemUtil.CopyArray(d,0,ab,0,ab.Length);return ab;
            }return d;}
        /// <summary>
        /// Null becomes "" rather than null.
        /// </summary>
        public static String TrimOrEmpty(String d)
        {
            String l;
            if(d==null)l= "";
            else l = d.Trim();
            return l;
        }
        /// <summary>
        /// Escapes only the five markup characters, with no special handling of whitespace or
        /// non-ASCII characters.
        /// </summary>
        public static String EncodeHtml(String d)
        {
            String l = EncodeHtmlOptions(d, false);
            return l;
        }
        /// <summary>
        /// l adds numeric references for whitespace at the very first and last positions. Non-ASCII
        /// characters stay literal.
        /// </summary>
        public static String EncodeHtmlOptions(String d, Boolean l)
        {
            String u=EncodeHtmlCore(d,l,false);
            return u;}
        /// <summary>
        /// Replaces the apostrophe, double quote, '&amp;', '&lt;' and '&gt;' with &amp;apos;,
        /// &amp;quot;, &amp;amp;, &amp;lt; and &amp;gt;, looking each up in htmlEntities by its
        /// decimal character code as a string. With l true, whitespace at index 0 or at the last
        /// index becomes a numeric &amp;#n; reference. With u true, every character above 127
        /// becomes &amp;#n;, so 'é' gives "&amp;#233;". Null input returns null.
        /// </summary>
        public static String EncodeHtmlCore(String d,Boolean l,Boolean u)
        {
            TextBuilder w;Int32 aa;Char ab;
            if(d==null)return null;
            // The entity map is built on first use and not changed afterwards. Its keys are
            // decimal codes such as "60", which maps to &lt;.
            if(Utilities.htmlEntities==null)
            {
                Utilities.htmlEntities = new PropertyMap();
                Utilities.htmlEntities.ReplaceValue("39", "&apos;");
                Utilities.htmlEntities.ReplaceValue("34", "&quot;");
                Utilities.htmlEntities.ReplaceValue("38", "&amp;");
                Utilities.htmlEntities.ReplaceValue("60", "&lt;");
                Utilities.htmlEntities.ReplaceValue("62", "&gt;");
            }
            w=new TextBuilder();
            for(aa=0;aa<d.Length;aa++)
            {ab=d[aa];
                // The named-entity lookup runs first, so those five characters always get their
                // names. The numeric forms apply only to the other characters.
                if(Utilities.htmlEntities.ContainsKey((Object)((Int32)ab).ToString()))w.uS(Utilities.htmlEntities.GetValue((Object)((Int32)ab).ToString()));
                else if(l&&(aa==0 || aa == (d.Length - 1)) && Char.IsWhiteSpace(ab))
                        w.uS("&#").uS(((Int32)ab).ToString()).uS(";");
                else if(u&&(Int32)ab>127)
                        w.uS("&#").uS(((Int32)ab).ToString()).uS(";");
                else w.uS(ab);
            }return w.ToString();}
        /// <summary>
        /// Turns &amp;lt;, &amp;gt;, &amp;amp;, &amp;apos; and &amp;quot; back into characters,
        /// matching case-sensitively. It also decodes hexadecimal &amp;#x..; references, whose
        /// prefix may be in any case, and decimal &amp;#..; references. Text without '&amp;' is
        /// returned as the same instance, and an '&amp;' that starts none of these forms is copied
        /// literally. Example: "a &amp;lt;b&amp;gt; &amp;#65;&amp;#x42;" gives "a &lt;b&gt; AB". d
        /// must not be null.
        /// </summary>
        public static String DecodeHtml(String d)
        {
            TextBuilder l;Int32 u,w;String aa;Int64 ab;
            if(d.IndexOf('&')==-1)return d;
            l = new TextBuilder();
            for(u=0;u<d.Length;u++)
            {
                if(d[u]=='&')
                {
                    if(d.Length >= u + 4 && StringSlicer.g(d, u, u + 4).Equals("&lt;"))
                    {l.uS('<');u+=3;}
                    else if(d.Length >= u + 4 && StringSlicer.g(d, u, u + 4).Equals("&gt;"))
                    {l.uS('>');u+=3;}
                    else if(d.Length >= u + 5 && StringSlicer.g(d, u, u + 5).Equals("&amp;"))
                    {l.uS('&');u+=4;}
                    else if(d.Length >= u + 6 && StringSlicer.g(d, u, u + 6).Equals("&apos;"))
                    {l.uS('\'');u+=5;}
                    else if(d.Length >= u + 6 && StringSlicer.g(d, u, u + 6).Equals("&quot;"))
                    {l.uS('"');u+=5;}
                    else if(d.Length >= u + 3 && StringSlicer.g(d, u, u + 3).ToLower().Equals("&#x"))
                    {
                        // For a hex reference with nothing after the prefix, no ';', or no digits,
                        // the '&' is not written and scanning resumes at the next character. The
                        // rest of the reference then comes out as plain text.
                        if(u + 3 >= d.Length)continue;
                        w=d.IndexOf(';', u + 3);
                        if(w == -1)continue;
                        aa=StringSlicer.g(d,u+3,w);
                        if(aa.Length == 0)continue;
                        ab=Utilities.ParseHexLong(aa);
                        l.uS((Char)ab);
                        // u jumps to the ';', and the loop increment moves past it.
                        u=w;
                    }else if(d.Length >= u + 2 && d[u + 1]=='#')
                    {
                        if(u+2>=d.Length)continue;
                        w=d.IndexOf(';', u + 2);
                        if(w==-1)continue;
                        try{
                            aa=StringSlicer.g(d,u+2,w);
                            if(aa.Length==0)continue;
                            // A decimal reference that does not parse is swallowed. u still jumps
                            // to the ';', so the whole reference vanishes from the output.
                            l.uS((Char)Int32.Parse(aa));
                        }catch(Exception){}
                        u=w;
                    }
                    else l.uS('&');
                }else l.uS(d[u]);
            }return l.ToString();}
        /// <summary>
        /// JSON-escapes d, adding surrounding double quotes when l is true, then puts a backslash
        /// before every apostrophe. Null or empty input gives "". Example: it's with l false gives
        /// it\'s.
        /// </summary>
        public static String EscapeSingleQuotes(String d, Boolean l)
        {
            Char w;Int32 aa;
            if(Utilities.IsNullOrEmpty(d))return "";
            d=Utilities.EscapeJson(d,l);
            w='\0';
            TextBuilder ab = new TextBuilder();
            for(aa=0;aa<d.Length;aa++)
            {
                w=d[aa];
                if(w=='\'')ab.uS('\\').uS(w);
                else ab.uS(w);
            }return ab.ToString();
        }
        /// <summary>
        /// Produces the escaped text inside double quotes. Empty or null input still gives "" with
        /// no quotes, because EscapeJson returns before quoting.
        /// </summary>
        public static String EscapeJsonQuoted(String d)
        {
            String l=EscapeJson(d,true);return l;}
        /// <summary>
        /// Writes the quoted, escaped form of d into l. There is no empty check, so an empty d
        /// writes a pair of double quotes.
        /// </summary>
        public static void EscapeJsonInto(String d, TextBuilder l)
        {
            WriteEscapedJson(d,true,l);
        }
        /// <summary>
        /// Null or empty gives "", without quotes even when l is true. Otherwise returns the text
        /// built by WriteEscapedJson.
        /// </summary>
        public static String EscapeJson(String d,Boolean l)
        {
            TextBuilder u;String w;
            if(Utilities.IsNullOrEmpty(d))return "";
            u=new TextBuilder();
            WriteEscapedJson(d,l,u);
            w=u.ToString();
            return w;
        }
        public static void WriteEscapedJson(String d, Boolean l, TextBuilder u)
        {
            Char w; Char aa = '\0';
            if(l)
                u.uS('"');
            for(Int32 ab=0; ab<d.Length; ab++)
            {
                // w keeps the previous character so that the '/' case can look back one position.
                w=aa;
                aa=d[ab];
                switch(aa)
                {
                    case '"':
                    case '\\':
                        u.uS('\\').uS(aa);
                        break;

                    // Only a '/' that follows '<' is escaped; any other '/' is written as is.
                    case '/':
                        if(w=='<')
                            u.uS('\\');
                        u.uS(aa);
                        break;
                    case '\b':
                        u.uS("\\b");
                        break;

                    case '\t':
                        u.uS("\\t");
                        break;

                    case '\n':
                        u.uS("\\n");
                        break;

                    case '\f':
                        u.uS("\\f");
                        break;

                    case '\r':
                        u.uS("\\r");
                        break;

                    default:
                        // The digits come from LongToHex(aa, 4, false), which gives eight
                        // lower-case hex digits, prefixed with "000". StringSlicer.c then starts
                        // from Length - 4.
                        if(aa>=' '&&(aa<128||aa>=160)&&((aa<8192||aa >= 8448))) { u.uS(aa); }
                        else { String ac = "000" + Utilities.LongToHex(aa, 4, false); u.uS("\\u").uS(StringSlicer.c(ac, ac.Length - 4)); }break;}
            }
            if(l)
                u.uS('"');}
        /// <summary>
        /// Treats d as bare content, so quotes at either end are copied.
        /// </summary>
        public static String UnescapeJson(String d)
        {
            String l=UnescapeJsonOptions(d,false);return l;}
        /// <summary>
        /// Null or empty input gives "". The builder is created with d.Length, since unescaping
        /// never makes text longer.
        /// </summary>
        public static String UnescapeJsonOptions(String d,Boolean l)
        {
            TextBuilder u;String w;
            if(Utilities.IsNullOrEmpty(d))return "";
            u = new TextBuilder(d.Length);
            UnescapeJsonInto(d,l,u);
            w=u.ToString();
            return w;
        }
        public static void UnescapeJsonInto(String d, Boolean l, TextBuilder u)
        {
            Int32 w,aa;
            Char ab,ac,ad,ae,af,ag,ah;
            if(Utilities.IsNullOrEmpty(d))return;w =l&&d[0]=='"'?1:0;
            for(aa=w;aa<d.Length;aa++)
            {
                ab=d[aa];
                // The length guard means a backslash that is the last character is copied
                // literally.
                if(ab=='\\'&&aa<d.Length-1)
                {
                    ac=d[aa+1];
                    switch(ac)
                    {
                        case '"':
                            u.uS('"');
                            aa+=1;
                            continue;

                        case '/':
                            u.uS('/');
                            aa+=1;
                            continue;

                        case '\\':
                            u.uS('\\');
                            aa+=1;
                            continue;

                        case 'b':
                            u.uS('\b');
                            aa+=1;
                            continue;

                        case 'f':
                            u.uS('\f');
                            aa+=1;
                            continue;

                        case 'n':
                            u.uS('\n');
                            aa+=1;
                            continue;

                        case 'r':
                            u.uS('\r');
                            aa+=1;
                            continue;

                        case 't':
                            u.uS('\t');
                            aa+=1;
                            continue;

                        case 'u':
                            // aa < Length - 5 ensures the four digits at aa+2 to aa+5 exist;
                            // otherwise the backslash is copied.
                            if(aa<d.Length-5)
                            {
                                ad=d[aa+2];
                                ae=d[aa+3];
                                af=d[aa+4];
                                ag=d[aa+5];
                                if(Utilities.IsHexDigit(ad)&&Utilities.IsHexDigit(ae)&&Utilities.IsHexDigit(af)&&Utilities.IsHexDigit(ag))
                                {
                                    ah=(Char)((Utilities.HexDigitValue(ad)<<12)+(Utilities.HexDigitValue(ae)<<8)+(Utilities.HexDigitValue(af)<<4)+Utilities.HexDigitValue(ag));
                                    u.uS(ah);
                                    aa+=5;
                                    continue;
                                }
                            }
                            break;

                        default:
                            break;
                    }
                }
                // Only when a leading quote was skipped (w not 0) is the last character checked: a
                // closing '"' is dropped and anything else is kept.
                if(aa>=d.Length-1 && w != 0)
                {
                    if(ab!='"')
                        u.uS(ab);
                }
                else
                    u.uS(ab);
            }
        }
        /// <summary>
        /// Accepts 0-9, A-F and a-f.
        /// </summary>
        private static Boolean IsHexDigit(Char d)
        {
            Boolean u;
            if((d<'0'||d>'9')&&(d<'A'||d>'F')&&(d<'a'||d>'f'))
                u=false;
            else
                u=true;
            Boolean l=u;return l;}
        /// <summary>
        /// Maps a hex digit to 0..15 without a table. It subtracts '0' (48), subtracts 32 more for
        /// lower case, and 7 more when the value still exceeds 9. 'A' gives 17 - 7 = 10, and 'f'
        /// gives 102 - 48 - 32 - 7 = 15. The input must already pass IsHexDigit.
        /// </summary>
        private static Int32 HexDigitValue(Char d)
        {
            Int32 l=(Int32)d-48;
            if(d>='a'&&d<='f')
                l-=32;
            if(l>9)
                l-=7;
            Int32 u=l;return u;}
        /// <summary>
        /// Null or empty input is returned without compiling the pattern. Otherwise Regex.Replace
        /// uses pattern l and replacement u, where group references such as $1 in u are expanded.
        /// </summary>
        public static String RegexReplace(String d, String l, String u)
        {
            String w;
            if((d==null)||(d.Length <= 0))
                w=d;
            else
                w=Regex.Replace(d,l,u);
            return w;
        }
        /// <summary>
        /// Splits on the literal string l, trims the input and each piece, and keeps empty pieces.
        /// </summary>
        public static String[] SplitString(String d, String l)
        {
            String[] u = SplitStringOptions(d, false, l);
            return u;
        }
        /// <summary>
        /// Trimming is always on; l decides whether empty pieces are removed.
        /// </summary>
        public static String[] SplitStringOptions(String d,Boolean l,String u)
        {
            String[] w = SplitStringTrimmed(d, l, u, true);
            return w;
        }
        /// <summary>
        /// Splits d on the whole separator string u, not on its separate characters. With w true
        /// the input is trimmed first and then every piece; TrimStringArray also drops pieces that
        /// became empty when l is true, which removes whitespace-only pieces that
        /// RemoveEmptyEntries would keep. Example: " a ; ;b " with separator ";" and both flags
        /// true gives {"a", "b"}. Null input returns null.
        /// </summary>
        public static String[] SplitStringTrimmed(String d,Boolean l,String u,Boolean w)
        {
            String[] aa,ab;
            if(d==null)
                ab=null;
            else
            {
                if(w)
                    d=Utilities.TrimOrEmpty(d);
                String[] ad = new String[]{u};
                aa=d.Split(ad,l?StringSplitOptions.RemoveEmptyEntries:StringSplitOptions.None);
                if(w)
                    aa=Utilities.TrimStringArray(aa,l);
                ab=aa;
            }
            return ab;
        }
        /// <summary>
        /// Splits on one character without escape handling and keeps empty pieces. The input and
        /// each piece are still trimmed, because the core is called with trimming on.
        /// </summary>
        public static String[] SplitChar(String d, Char l)
        {
            String[] u = SplitByCharTrimmed(d, false, l, false);
            return u;
        }
        /// <summary>
        /// Splits on commas without escapes; l removes empty pieces.
        /// </summary>
        public static String[] SplitComma(String d, Boolean l)
        {
            String[] u = SplitByCharTrimmed(d, l, ',', false);
            return u;
        }
        public static String[] SplitByCharOptions(String d, Boolean l, Char u)
        {
            String[] w = SplitByCharTrimmed(d, l, u, false);
            return w;
        }
        /// <summary>
        /// w turns on backslash escapes; trimming is always on.
        /// </summary>
        public static String[] SplitByCharTrimmed(String d,Boolean l,Char u,Boolean w)
        {
            String[] aa = SplitByCharCore(d, l, u, w, true);
            return aa;
        }
        /// <summary>
        /// Wraps the single delimiter in an array for SplitByChars.
        /// </summary>
        public static String[] SplitByCharCore(String d,Boolean l,Char u,Boolean w,Boolean aa)
        {Char[] ab=new Char[]{u};
            return SplitByChars(d,l,ab,w,aa);}
        /// <summary>
        /// Passes false as the last flag, so escape backslashes are not kept in the pieces.
        /// </summary>
        public static String[] SplitByChars(String d,Boolean l,Char[] u,Boolean w,Boolean aa)
        {String[] ab=SplitByCharsEscape(d,l,u,w,aa,false);return ab;}
        /// <summary>
        /// General splitter. When aa is true, d is trimmed first. With no delimiters the whole
        /// string is one piece, or there are none when it is empty and l is true. With one
        /// delimiter and no escapes, String.Split is used. Otherwise characters are scanned: with w
        /// true a backslash toggles escape mode, an unescaped delimiter ends the current piece, and
        /// an escaped delimiter goes into the piece. With ab true, the backslash is restored before
        /// escaped characters that are not delimiters. Example: a\,b,c split on ',' with escapes
        /// gives {"a,b", "c"}.
        /// </summary>
        public static String[] SplitByCharsEscape(String d,Boolean l,Char[] u,Boolean w,Boolean aa,Boolean ab)
        {
            String[] ac;TypedList<String> ad;TextBuilder ae;Boolean af;Int32 ag;Char ah;Boolean ai;Int32 aj;
            if(d==null)return null;
            if(aa)d=Utilities.TrimOrEmpty(d);
            if(u==null||u.Length<=0)
            {
                if(l && Utilities.IsNullOrEmpty(d))return new String[0];
            return new String[]{d};}
            if(!w&&u.Length==1)
            {
                ac=d.Split(u,l?StringSplitOptions.RemoveEmptyEntries:StringSplitOptions.None);
                return aa?Utilities.TrimStringArray(ac,l):ac;
            }
            ad=new TypedList<String>();
            ae=new TextBuilder();
            af=false;
            for(ag=0;ag<d.Length;ag++)
            {
                ah=d[ag];
                ai=false;
                for(aj=0;!ai&&aj<u.Length;aj++)
                    if(ah==u[aj])ai=true;
                // Runs before af is updated, so it refers to an escape opened by the previous
                // character.
                if(ab&&!ai&&af)ae.uS('\\');
                // A second backslash in a row cancels the first, so \\ leaves one literal
                // backslash in the piece.
                if(w&&ah=='\\')af=!af;
                if(ai&&!af)
                {
                    String ak = ae.ToString();
                    // With l true, empty pieces are skipped. A fresh builder then starts the next
                    // piece.
                    if(!l || !Utilities.IsNullOrEmpty(ak))
                    {ad.Add(ak);} ae=new TextBuilder();
                }
                else if(ah!='\\'||!af){ae.uS(ah);
                    af=false;
                }
            }
            // The text after the last delimiter always forms a final piece, so "a," gives {"a",
            // ""} unless l drops the empty one.
            if(!l || !Utilities.IsNullOrEmpty(ae.ToString()))
            {ad.Add(ae.ToString());}
            String[] al = ToStringArray(ad);return aa?Utilities.TrimStringArray(al,l):al;}
        /// <summary>
        /// Puts a backslash before every backslash and before every occurrence of the first
        /// character of l. This is the escaping that SplitByCharsEscape undoes when escapes are on.
        /// Example: a,b\c with separator "," gives a\,b\\c. l must not be empty.
        /// </summary>
        private static String EscapeDelimiter(String d, String l)
        {
            TextBuilder u;Int32 w;Char aa;
            if(d==null)return null;
            u = new TextBuilder();
            for(w=0;w<d.Length;w++)
            {
                aa=d[w];
                if(aa=='\\'||aa==l[0])u.uS('\\');
                u.uS(aa);
            }return u.ToString();
        }
        /// <summary>
        /// Joins every element with separator d and no escaping. A null array gives "".
        /// </summary>
        public static String JoinValues(String d, String[] l)
        {String u=JoinValuesRange(d,l,0,l!=null?l.Length:0,false);return u;}
        /// <summary>
        /// With u true, backslashes and the separator's first character inside each element are
        /// escaped through EscapeDelimiter.
        /// </summary>
        public static String JoinValuesEscaped(String d, String[] l, Boolean u)
        {String w=JoinValuesRange(d,l,0,l!=null?l.Length:0,u);return w;}
        /// <summary>
        /// Emits l[u], l[u+1] and so on while the index stays below w, with separator d between
        /// items but not after the last one. w is first limited to l.Length - u. Example: separator
        /// "|" with {"a","b","c"}, start 0 and count 3 gives "a|b|c".
        /// </summary>
        public static String JoinValuesRange(String d, String[] l, Int32 u, Int32 w, Boolean aa)
        {
            TextBuilder ab;String ac;
            if(l==null)return "";
            w=Math.Min(w,l.Length-u);
            ab=new TextBuilder();
            while(u<w)
            {
                ac=l[u];
                if(aa)
                    ac=EscapeDelimiter(ac,d);
                ab.uS(ac);
                if(u < w - 1)
                    ab.uS(d);
                u++;
            }
            return ab.ToString();
        }
        /// <summary>
        /// Decodes every byte with Encoding.Default. LongToHex passes it hex digit bytes.
        /// </summary>
        public static String BytesToString(Byte[] d)
        {
            String l=BytesToStringRange(d,0,d.Length);return l;}
        /// <summary>
        /// Decodes u bytes starting at l with the process default encoding.
        /// </summary>
        public static String BytesToStringRange(Byte[] d,Int32 l,Int32 u)
        {return Encoding.Default.GetString(d, l,u);}
        /// <summary>
        /// Sets only the message and code paths; retry settings and encoding are left out.
        /// </summary>
        public static void ApplyErrorSettings(ResultRow d,String[] l,String[] u)
        {
            ApplyErrorSettingsFull(d,l,u,null,null,null,null,null,null);
        }
        /// <summary>
        /// Copies error-handling settings into row d. Each entry of l and u goes to Xl under
        /// "errormessagepath" and "errorcodepath" with its array position as the index, and both
        /// arrays must be non-null. Retry paths w and values aa are written in pairs only when both
        /// exist and have the same length, and only then is "retrymatch" set: "CONTAINS" when ab is
        /// exactly that string, otherwise "EQUALS". ac, ad and ae are optional and skipped when
        /// null.
        /// </summary>
        public static void ApplyErrorSettingsFull(ResultRow d, String[] l, String[] u, String[] w, String[] aa, String ab, String[] ac, String[] ad, String ae)
        {
            Int32 af = 0;
            while (af < l.Length)
            {
                d.Xl("errormessagepath", l[af], af);
                af++;
            }
            af = 0;
            while (af < u.Length)
            {
                d.Xl("errorcodepath", u[af], af);
                af++;
            }
            // Retry arrays of different lengths are ignored entirely rather than written in part.
            if ((aa != null) && (w != null) && (aa.Length == w.Length))
            {
                af = 0;
                while (af < aa.Length)
                {
                    d.Xl("errorretrypath", w[af], af);
                    d.Xl("errorretryvalue", aa[af], af);
                    af++;
                }
                if ((ab != null) && ab.Equals("CONTAINS"))
                    d.Tn("retrymatch", "CONTAINS");
                else
                    d.Tn("retrymatch", "EQUALS");
            }
            if (ac != null)
            {
                af = 0;
                while (af < ac.Length)
                {
                    d.Xl("errormaxreqretries", ac[af], af);
                    af++;
                }
            }
            if (ad != null)
            {
                af = 0;
                while (af < ad.Length)
                {
                    d.Xl("errorretrywaittime", ad[af], af);
                    af++;
                }
            }
            if (ae != null)
            {
                d.Tn("errormessageencoding", ae);
            }
        }
        /**
			 * Converts a Int64 into an array of bytes.
			 * @param t the Int64 to be converted.
			 * @param l the length of the converted array.
			 * @return the converted <tt>Int64</tt>.
			 */
        public static Byte[] LongToBytes(Int64 d, Int32 l)
        {
            // Big-endian: the lowest byte lands at the end. Example: 0x1234 with length 4 gives 00
            // 00 12 34. A length below 8 keeps only the low bytes, so 0x1234 with length 1 gives
            // 34.
            Byte[] u = new Byte[l];
            WriteLongBytes(d, u, 0, l);
            Byte[] w=u;return w;
        }
        /// <summary>
        /// Fills positions u to u+w-1 from the last one backwards, shifting d right by 8 after each
        /// byte. The arithmetic shift copies the sign bit, so beyond 8 bytes a negative value fills
        /// with FF.
        /// </summary>
        public static void WriteLongBytes(Int64 d, Byte[] l, Int32 u, Int32 w)
        {
            Int32 aa;
            for (aa = u + w - 1; aa >= u; aa--)
            {
                l[aa] = (Byte)(d & (Int64)255);
                d >>= 8;
            }
        }
        /// <summary>
        /// Produces 2*l hex digits, upper case when u is true. Example: 255 with length 2 and lower
        /// case gives "00ff".
        /// </summary>
        public static String LongToHex(Int64 d, Int32 l, Boolean u)
        {
            String w = BytesToString(Utilities.EncodeHex(Utilities.LongToBytes(d, l), u));
            return w;
        }
        public static Byte[] EncodeHex(Byte[] d, Boolean l)
        {Byte[] u=Utilities.EncodeHexRange(d,0,d.Length,l);return u;}
        /// <summary>
        /// Limits the count u so it does not run past the end of the source, allocates two output
        /// bytes per input byte, and fills them with EncodeHexInto.
        /// </summary>
        public static Byte[] EncodeHexRange(Byte[] d, Int32 l, Int32 u, Boolean w)
        {
            Byte[] aa, ab;
            if (l + u > d.Length)
                u = d.Length - l;
            aa = new Byte[u * 2];
            Utilities.EncodeHexInto(d, l, aa, 0, u, w);
            ab = aa;
            return ab;
        }
        /// <summary>
        /// Writes two ASCII hex digit bytes per source byte into u starting at w, high nibble
        /// first, using the upper- or lower-case table as ab selects. The count is limited both by
        /// the source and by the room left in the destination, and the number of bytes written (2 *
        /// count) is returned. Example: 0x3C gives '3' and then 'c'.
        /// </summary>
        public static Int32 EncodeHexInto(Byte[] d, Int32 l, Byte[] u, Int32 w, Int32 aa, Boolean ab)
        {
            Char[] ac;Int32 ad;Byte ae;Int32 af;
            if(l+aa>d.Length)
                aa=d.Length-l;
            if(w+aa*2>u.Length)
                aa=(u.Length-w)/2;
            ac=ab?Utilities.UpperHexDigits:Utilities.LowerHexDigits;
            ad=l+aa;
            while(l<ad)
            {
                ae=d[l];
                u[w++]=(Byte)ac[(ae>>4)&15];
                u[w++]=(Byte)ac[ae&15];
                l++;
            }
            af = aa*2;
            return af;
        }
        /**
         * Decodes a byte array encoded in HEX.
         * @param d the array to be decoded.
         * @return the decoded array.
         * @throws LocalizedError if something goes wrong.
         */
        public static Byte[] DecodeHexBytes(Byte[] d)
        {
            // Decodes the whole array.
            Byte[] l = DecodeHexRange(d, 0, d.Length);
            return l;
        }
        /// <summary>
        /// Wraps the region of l..l+u bytes in a ByteArraySource, streams it through
        /// DecodeHexStream into a ByteBuffer, and returns the buffer's contents. An IOException
        /// from the call made on the buffer in finally is ignored, so it cannot replace the result.
        /// </summary>
        public static Byte[] DecodeHexRange(Byte[] d, Int32 l, Int32 u)
        {
            ByteBuffer w = new ByteBuffer();
            ByteArraySource aa = new ByteArraySource(d,l,u);
            try
            {
                DecodeHexStream(aa,w);
                return w.h();
            }
            finally
            {
                try
                {
                    w.dP();
                }
                catch(IOException){}
            }
        }
        /// <summary>
        /// Reads up to 4096 hex characters at a time and writes half as many decoded bytes. Every
        /// failure, including the odd-length check, is rethrown as LocalizedError.
        /// </summary>
        private static void DecodeHexStream(StreamWrapper d,StreamWrapper l)
        {
            try
            {
                Int32 u=0;Byte[] w=new Byte[4096],aa=new Byte[w.Length/2];
                while((u=d.Read(w))>0)
                {
                    // Digit pairs are decoded within one chunk only, so every Read must return an
                    // even count; an odd count throws.
                    if(u%2!=0)
                        throw new LocalizedError("Invalid HEX-encoded data.");
                    Int32 ab=DecodeHexBlock(w,0,aa,0,u);
                    l.WriteBlock(aa,0,ab);
                }
            }catch(Exception ac)
            {throw new LocalizedError(ac);}}
        /// <summary>
        /// Turns each pair of ASCII hex digits into one byte and returns the number of bytes
        /// written. A digit above '`' is lower case and has 87 subtracted, one above '@' is upper
        /// case and has 55 subtracted, and any other has 48 subtracted. Example: "3c" gives 51 - 48
        /// = 3 and 99 - 87 = 12, so 0x3C.
        /// </summary>
        private static Int32 DecodeHexBlock(Byte[] d,Int32 l,Byte[] u,Int32 w,Int32 aa)
        {
            Int32 ab=0,ac=0,ad=0;
            while(ad<aa)
            {
                ac=d[l+ad];
                u[w+ab]=(Byte)((ac-(ac>(Byte)'`'?87:ac>(Byte)'@'?55:48))<<4 & 0xf0);
                ac = d[l + ad + 1];
                u[w+ab]|=(Byte)((ac-(ac>(Byte)'`'?87:ac>(Byte)'@'?55:48)) & 0x0f);
                ad += 2;ab++;
            }
            Int32 ae=ab;return ae;}
        /**
         * Parses the string argument as a signed (64bits) hexadecimal integer.
         * @param value a <tt>String</tt> that represents a (64bits) hexadecimal integer.
         * @return the <tt>Int64</tt> represented by the argument in hexadecimal.
         */
        internal static Int64 ParseHexLong(String d)
        {
            // NumberStyles.HexNumber accepts digits only, with no "0x" prefix or sign, and more
            // than 16 digits throws OverflowException. "ff" gives 255, and sixteen F digits give
            // -1.
            Int64 l = Int64.Parse(d, NumberStyles.HexNumber);
            return l;
        }
        /// <summary>
        /// Escapes without thinning runs of spaces.
        /// </summary>
        public static String EncodeXmlAttribute(String d)
        {
            String l = EncodeXmlAttributeOptions(d, false);
            return l;
        }
        /// <summary>
        /// Escapes '"', '&amp;', '&lt;' and '&gt;' as named entities and writes each character with
        /// code 160 or above as a decimal &amp;#n; reference. Apostrophes and other characters
        /// below 160 are kept. With l true, runs of spaces lose every second space, so four spaces
        /// become two. d must not be null.
        /// </summary>
        public static String EncodeXmlAttributeOptions(String d, Boolean l)
        {
            TextBuilder u = new TextBuilder(d.Length);
            Boolean w = false; Int32 aa = d.Length;
            Char ab;Int32 ad;
            for(Int32 ac = 0; ac<aa; ac++)
            {
                ab = d[ac];
                // w flips on each space, so the first space of a pair is written and the second
                // skipped. Any other character resets w.
                if(ab == ' '&&l)
                {
                    if(w)
                    {
                        w = false;
                        u.uS("");
                    }
                    else
                    {
                        w = true;
                        u.uS(' ');
                    }
                }
                else
                {
                    w = false;
                    if (ab == '"')
                        u.uS("&quot;");
                    else if(ab=='&')
                        u.uS("&amp;");
                    else if(ab=='<')
                        u.uS("&lt;");
                    else if(ab=='>')
                        u.uS("&gt;");
                    else
                    {
                        // The mask turns the char into its UTF-16 code, so a surrogate pair comes
                        // out as two separate references.
                        ad = 65535 & ab;
                        if(ad < 160)
                            u.uS(ab);
                        else
                        {
                            u.uS("&#");
                            u.uS(Utilities.IntToString(ad));
                            u.uS(';');
                        }
                    }
                }
            }return u.ToString();}
        /// <summary>
        /// Gathers the text between each '&amp;' and the next ';' and replaces it. "#n" is decimal
        /// and "#x..." is hexadecimal, with a lower-case x only; lt, gt, apos, quot and amp are
        /// checked with StringSlicer.t. Unknown names are dropped entirely. Text without '&amp;' is
        /// returned unchanged, and an unterminated reference at the end is appended without its
        /// '&amp;'. Example: "a&amp;#x41;&amp;lt;" gives "aA&lt;".
        /// </summary>
        public static String DecodeXmlEntities(String d)
        {
            TextBuilder l, u; Boolean w; Int32 aa; Char ab; String ac;
            if(d.IndexOf('&') == -1)return d;
            l = new TextBuilder();
            u = new TextBuilder();
            w = false;
            for(aa = 0; aa < d.Length; aa++)
            {
                ab = d[aa];
                if(w)
                {
                    if (ab==';')
                    {
                        ac = u.ToString();
                        if(ac.StartsWith("#"))
                        {
                            ac=StringSlicer.c(ac,1);
                            if(ac.StartsWith("x"))
                            {
                                ac=StringSlicer.c(ac,1);
                                // Convert.ToUInt32 in base 16 and Int32.Parse both throw on bad
                                // digits, and that exception ends the whole decode.
                                l.uS((Char)Convert.ToUInt32(ac,16));
                            }else
                                l.uS((Char)Int32.Parse(ac));
                        }else
                        {
                            if(StringSlicer.t(ac, "lt"))
                                l.uS('<');
                            else if(StringSlicer.t(ac, "gt"))
                                l.uS('>');
                            else if(StringSlicer.t(ac, "apos"))
                                l.uS('\'');
                            else if(StringSlicer.t(ac, "quot"))
                                l.uS('"');
                            else if(StringSlicer.t(ac, "amp"))
                                l.uS('&');
                            else if(StringSlicer.t(ac, "gt"))
                                l.uS('>');
                        }
                        w = false;
                        u.U(0);

                    }else
                        u.uS(ab);
                }else
                {
                    if (ab=='&')
                        w = true;
                    else
                        l.uS(ab);
                }
            }
            if(u.B()>0)
            {
                l.uS(u.ToString());
            }return l.ToString();}
        /// <summary>
        /// Takes the UTF-8 bytes of d and encodes them in the URL-safe alphabet without padding.
        /// </summary>
        public static String EncodeBase64UrlText(String d)
        {String l=Utilities.EncodeBase64UrlBytes(Utilities.GetBytesWithEncoding(d,"utf-8"));return l;}
        /// <summary>
        /// Null or empty gives "". Otherwise the URL-safe alphabet is used with no '=' padding, and
        /// the ASCII result is read back as UTF-8. Example: the bytes of "Ma" give "TWE".
        /// </summary>
        public static String EncodeBase64UrlBytes(Byte[] d)
        {
            String l;
            if(d==null||d.Length <= 0)
                l= "";
            else
                l =Utilities.ToUtf8StringOrNull(Utilities.EncodeBase64Core(d,true));
            return l;
        }
        /// <summary>
        /// Takes the UTF-8 bytes of d and encodes them in standard padded base64.
        /// </summary>
        public static String EncodeBase64Text(String d)
        {String l=Utilities.EncodeBase64Bytes(Utilities.GetBytesWithEncoding(d,"utf-8"));return l;}
        /// <summary>
        /// Null or empty gives "". Otherwise uses the standard alphabet with '=' padding, so the
        /// bytes of "Ma" give "TWE=".
        /// </summary>
        public static String EncodeBase64Bytes(Byte[] d)
        {
            String l;
            if(d==null||d.Length <= 0)
                l= "";
            else
                l =Utilities.ToUtf8StringOrNull(Utilities.EncodeBase64ToBytes(d));
            return l;
        }
        public static Byte[] EncodeBase64ToBytes(Byte[] d)
        {Byte[] l=Utilities.EncodeBase64Core(d,false);return l;}
        /**
         * Based in the base 64 algorithm definition according to Wikipedia.
         */
        public static Byte[] EncodeBase64Core(Byte[] d,Boolean l)
        {
            // Encodes each three input bytes as four alphabet characters, taking the bits from
            // high to low. A final group of one byte gives two characters and a group of two gives
            // three, followed by "==" or "=" only in the standard alphabet (l false). Example for
            // "Ma" (77, 97): 77>>2 = 19 is 'T'; (77<<4 & 48) + (97>>4) = 16 + 6 = 22 is 'W';
            // (97<<2) & 60 = 4 is 'E'; then '='. The capacity (n/3 + 1) * 4 covers the output, for
            // example 4 when n is 2.
            Int32 u = (d.Length / 3 + 1) * 4;
            ByteBuffer5 w = new ByteBuffer5(u);
            // The alphabet is filled in index order: A-Z, a-z, 0-9, then the two characters chosen
            // by l.
            Char[] aa = new Char[64];
            Int32 ab=0;aa[ab++]='A';
            aa[ab++]='B';aa[ab++]='C';aa[ab++]='D';aa[ab++]='E';aa[ab++]='F';aa[ab++]='G';
            aa[ab++]='H';aa[ab++]='I';aa[ab++]='J';aa[ab++]='K';aa[ab++]='L';aa[ab++]='M';
            aa[ab++]='N';aa[ab++]='O';aa[ab++]='P';aa[ab++]='Q';aa[ab++]='R';aa[ab++]='S';
            aa[ab++]='T';aa[ab++]='U';aa[ab++]='V';aa[ab++]='W';aa[ab++]='X';aa[ab++]='Y';
            aa[ab++]='Z';aa[ab++]='a';aa[ab++]='b';aa[ab++]='c';aa[ab++]='d';
            aa[ab++]='e';aa[ab++]='f';aa[ab++]='g';aa[ab++]='h';aa[ab++]='i';
            aa[ab++]='j';aa[ab++]='k';aa[ab++]='l';aa[ab++]='m';aa[ab++]='n';
            aa[ab++]='o';aa[ab++]='p';aa[ab++]='q';aa[ab++]='r';aa[ab++]='s';
            aa[ab++]='t';aa[ab++]='u';aa[ab++]='v';aa[ab++]='w';aa[ab++]='x';
            aa[ab++]='y';aa[ab++]='z';aa[ab++]='0';
            aa[ab++]='1';aa[ab++]='2';aa[ab++]='3';aa[ab++]='4';aa[ab++]='5';
            aa[ab++]='6';aa[ab++]='7';aa[ab++]='8';aa[ab++]='9';
            if(l)
            {
                aa[ab++]='-';aa[ab++]='_';
            }else
            {
                aa[ab++]='+';
                aa[ab++]='/';
            }
            // ac moves forward three bytes per full group. The two tail cases break out of the
            // loop.
            for(Int32 ac=0; ac < d.Length; )
            {
                if(d.Length-ac==1)
                {
                    w.AppendByte((Byte)aa[(d[ac]>>2) & 63]);
                    w.AppendByte((Byte)aa[(d[ac]<<4) & 48]);
                    if(!l)
                    {
                        w.AppendByte((Byte)'=');
                        w.AppendByte((Byte)'=');
                    }
                    break;
                }
                if(d.Length-ac==2)
                {
                    w.AppendByte((Byte)aa[(d[ac] >> 2) & 63]);
                    w.AppendByte((Byte)aa[((d[ac] << 4) & 48) + ((d[ac + 1] >> 4) & 15)]);
                    w.AppendByte((Byte) aa[((d[ac + 1] << 2) & 60)]);
                    if (!l)
                        w.AppendByte((Byte) '=');
                    break;
                }
                w.AppendByte((Byte)aa[(d[ac]>>2) & 63]);
                w.AppendByte((Byte)aa[((d[ac]<<4) & 48)+((d[ac+1]>>4)&15)]);
                w.AppendByte((Byte)aa[((d[ac+1]<<2)&60)+((d[ac+2]>>6)&3)]);
                w.AppendByte((Byte)aa[d[ac + 2] & 63]);
                ac += 3;
            }
            Byte[] ad = w.ToArray();
            return ad;
        }
        /**
         * Given a string containing base64 encoded data, this routine will decode the data and return a string containing the decoded data.
         * @param s the string containing the base64 encoded data to decode into a normal string.
         * @return a string containing the normal data.
         */
        public static String DecodeBase64Text(String d)
        {
            // Null or empty input gives "". Otherwise the decoded bytes are read as UTF-8 through
            // GetEncodedString.
            Byte[] l;
            String u;
            if(!Utilities.IsNullOrEmpty(d))
            {
                l=Utilities.DecodeBase64ToBytes(d);
                u=Utilities.GetEncodedString(l,"utf-8");
            }
            else u = "";
            return u;
        }
        /// <summary>
        /// Null or empty input gives null, not an empty array. Other text is turned into UTF-8
        /// bytes and decoded in the standard alphabet, and any error, such as an invalid character,
        /// is rethrown as LocalizedError.
        /// </summary>
        public static Byte[] DecodeBase64ToBytes(String d)
        {Byte[] l,w;if(!Utilities.IsNullOrEmpty(d))
            {
                try
                {
                    l=Utilities.DecodeBase64Binary(Utilities.GetUtf8Bytes(d));
                    w=l;
                    return w;
                }catch(Exception u)
                {
                    throw new LocalizedError(u);
                }}w=null;
            return w;}
        /// <summary>
        /// Standard alphabet; the URL-safe table is used only when DecodeBase64Core is called with
        /// true.
        /// </summary>
        public static Byte[] DecodeBase64Binary(Byte[] d)
        {Byte[] l=DecodeBase64Core(d,false);return l;}
        public static Byte[] DecodeBase64Core(Byte[] d,Boolean l)
        {
            // Decodes in groups of four table values. The table maps each byte value below 128 to
            // its value, or to -1 when it is not part of the alphabet. Bytes 13, 10, 32 and 9 (CR,
            // LF, space, tab) are skipped, and any other unmapped byte throws. When input runs out
            // mid-group, the missing slots are filled with 99 and decoding stops. How many bytes
            // come out depends on how many slots hold real values. The output buffer starts at
            // three quarters of the input length.
            SByte[] u = new SByte[4]; Int32 w = (Int32)(d.Length * .75);
            ByteBuffer5 aa = new ByteBuffer5(w); SByte[] ab = new SByte[128]; Int32 ac = 0;ab[ac++]=-1;
            ab[ac++]=-1;ab[ac++]=-1;ab[ac++]=-1;ab[ac++]=-1;ab[ac++]=-1;ab[ac++]=-1;
            ab[ac++]=-1;ab[ac++]=-1;ab[ac++]=-1;ab[ac++]=-1;ab[ac++]=-1;ab[ac++]=-1;
            ab[ac++]=-1;ab[ac++]=-1;ab[ac++]=-1;ab[ac++]=-1;ab[ac++]=-1;ab[ac++]=-1;
            ab[ac++]=-1;ab[ac++]=-1;ab[ac++]=-1;ab[ac++]=-1;ab[ac++]=-1;ab[ac++]=-1;
            ab[ac++]=-1;ab[ac++]=-1;ab[ac++]=-1;ab[ac++]=-1;ab[ac++]=-1;ab[ac++]=-1;
            ab[ac++]=-1;ab[ac++]=-1;ab[ac++]=-1;ab[ac++]=-1;ab[ac++]=-1;ab[ac++]=-1;
            ab[ac++]=-1;ab[ac++]=-1;ab[ac++]=-1;ab[ac++]=62;ab[ac++]=-1;ab[ac++]=-1;
            ab[ac++]=-1;ab[ac++]=63;ab[ac++]=52;ab[ac++]=53;ab[ac++]=54;ab[ac++]=55;
            ab[ac++]=56;ab[ac++]=57;ab[ac++]=58;ab[ac++]=59;ab[ac++]=60;ab[ac++]=61;
            ab[ac++]=-1;ab[ac++]=-1;ab[ac++]=-1;ab[ac++]=99;ab[ac++]=-1;ab[ac++]=-1;
            ab[ac++]=-1;ab[ac++]=0;ab[ac++]=1;ab[ac++]=2;ab[ac++]=3;ab[ac++]=4;
            ab[ac++]=5;ab[ac++]=6;ab[ac++]=7;ab[ac++]=8;ab[ac++]=9;ab[ac++]=10;
            ab[ac++]=11;ab[ac++]=12;ab[ac++]=13;ab[ac++]=14;ab[ac++]=15;ab[ac++]=16;
            ab[ac++]=17;ab[ac++]=18;ab[ac++]=19;ab[ac++]=20;ab[ac++]=21;ab[ac++]=22;
            ab[ac++]=23;ab[ac++]=24;ab[ac++]=25;ab[ac++]=-1;ab[ac++]=-1;ab[ac++]=-1;
            ab[ac++]=-1;ab[ac++]=-1;ab[ac++]=-1;ab[ac++]=26;ab[ac++]=27;ab[ac++]=28;
            ab[ac++]=29;ab[ac++]=30;ab[ac++]=31;ab[ac++]=32;ab[ac++]=33;ab[ac++]=34;
            ab[ac++]=35;ab[ac++]=36;ab[ac++]=37;ab[ac++]=38;ab[ac++]=39;ab[ac++]=40;
            ab[ac++]=41;ab[ac++]=42;ab[ac++]=43;ab[ac++]=44;ab[ac++]=45;ab[ac++]=46;
            ab[ac++]=47;ab[ac++]=48;ab[ac++]=49;ab[ac++]=50;ab[ac++]=51;
            if(l)
            {
                ab[43]=-1;ab[47]=-1;
                ab[45]=62;ab[95]=63;
            }
            Int32 ad,ae,af;Boolean ag;
            for(ag=true,af=0;ag&&af<d.Length;)
            {
                // Fills u with four table values, skipping whitespace bytes so that input broken
                // into lines still decodes.
                for(Int32 ah = 0; ah<4; )
                {
                    if(af >= d.Length)
                    {
                        for(; ah < 4; u[ah++] = 99);
                        ag = false;
                        break;
                    }else
                    {
                        ad = d[af++];
                        if(ad < ab.Length && ab[ad] >= 0)
                            u[ah++] = ab[ad];
                        else if(ad != 13 && ad != 10 && ad != 32 && ad!= 9)
                            throw (new LocalizedError("Invalid character in base64 data."));
                    }
                }
                // ae is the highest slot among u[1..3] that does not hold 99. It is 3 for a full
                // group, 2 when the last slot is missing, 1 when two are missing, and 0 when only
                // u[0] is real, which produces nothing.
                ae = u[3] != 99 ? 3 : (u[2] != 99 ? 2 : (u[1] != 99 ? 1 : 0));
                switch(ae)
                {
                    case 1:
                        // Each output byte joins the high bits of one value with the low bits of
                        // the one before. The first byte is u0<<2 | u1>>4, masked to 8 bits.
                        aa.AppendByte((Byte)((((Int32)u[0] << 2) | ((Int32)u[1] >> 4)) & 255));
                        break;

                    case 2:
                        aa.AppendByte((Byte)((((Int32)u[0] << 2) | ((Int32)u[1] >> 4)) & 255));
                        aa.AppendByte((Byte)((((Int32)u[1] << 4) | ((Int32)u[2] >> 2)) & 255));
                        break;

                    case 3:
                        aa.AppendByte((Byte)((((Int32)u[0] << 2) | ((Int32)u[1] >> 4)) & 255));
                        aa.AppendByte((Byte)((((Int32)u[1] << 4) | ((Int32)u[2] >> 2)) & 255));
                        aa.AppendByte((Byte)((((Int32)u[2] << 6) | (Byte)u[3]) & 255));
                        break;

                    }
            }
            Byte[] ai=aa.ToArray();return ai;}
        /**
         * Calculates an MD5 hash of the given byte array.
         */
        public static Byte[] ComputeMd5Hash(Byte[] d)
        {
            // Returns the 16-byte MD5 digest of d. A null array makes ComputeHash throw.
            HashAlgorithm l=new MD5CryptoServiceProvider();
            Byte[] u=l.ComputeHash(d);
            return u;
        }
        /// <summary>
        /// Null or empty d is returned as is. Otherwise every occurrence of l is replaced by u, and
        /// String.Replace throws for an empty l.
        /// </summary>
        public static String ReplaceIfNotEmpty(String d, String l, String u)
        {
            String w;
            if(Utilities.IsNullOrEmpty(d))
                w=d;
            else
                w=d.Replace(l,u);
            return w;
        }
        /// <summary>
        /// TrimEnd with no arguments removes every trailing whitespace character, not only spaces.
        /// Null stays null.
        /// </summary>
        public static String TrimEndWhitespace(String d)
        {
            String l;
            if(Utilities.IsNullOrEmpty(d))
                l=d;
            else
                l=d.TrimEnd();
            return l;
        }
        /// <summary>
        /// Removes leading whitespace in the same way; null stays null.
        /// </summary>
        public static String TrimStartWhitespace(String d)
        {
            String l;
            if(Utilities.IsNullOrEmpty(d))
                l=d;
            else
                l=d.TrimStart();
            return l;
        }
        /**
         * Escapes the regular expression metacharacters of a String.
         * @param str the String to escape, may be null
         * @return the escaped string.
         */
        public static String EscapeRegex(String d)
        {
            // Regex.Escape escapes metacharacters and whitespace so the text matches literally, so
            // "a.b*" becomes a\.b\*.
            String l;
            if(Utilities.IsNullOrEmpty(d))
                l=d;
            else
                l=Regex.Escape(d);
            return l;
        }
        /**
         * Converts a string array to the equivalent TypedList<String> object.
         * @param a the array to be converted.
         * @return the converted object.
         */
        public static TypedList<String> ToObjectList(String[] d)
        {
            // Copies the elements in order. A null array throws in the foreach.
            TypedList<String> l=new TypedList<String>();
            foreach(String u in d)
                l.Add(u);
            TypedList<String> w=l;return w;}
        /**
         * Converts a string array to the equivalent ItemList<String> object.
         * @param a the array to be converted.
         * @return the converted object.
         */
        public static ItemList<String> ToGenericList(String[] d)
        {
            // Same element-by-element copy into an ItemList.
            ItemList<String> l=new ItemList<String>();
            foreach(String u in d)
                l.Add(u);
            ItemList<String> w=l;return w;
        }
        /**
         * Converts a collection to the equivalent string array object.
         * @param c the collection to be converted.
         * @return the converted object.
         */
        public static String[] ToStringArray(TypedList<String> d)
        {
            // Null gives null and an empty list gives a new empty array. Otherwise ToArray with
            // typeof(String) produces the typed array that the cast needs.
            String[] l;
            if(d==null)
                l=null;
            else if(d.GetCount()<=0)
                l=new String[0];
            else
                l=(String[])d.ToArray(typeof(String));
            return l;
        }
        /**
         * Sorts the specified array of strings into ascending order.
         * @param s the array to be sorted.
         */
        public static String[] SortStrings(String[] d)
        {
            // Uses the default culture-aware comparer; SortStringsOptions(d, true) sorts in
            // ordinal order.
            String[] l=Utilities.SortStringsOptions(d,false);return l;}
        /// <summary>
        /// Sorts d in place and returns the same array. Ordinal order puts "B" before "a", while
        /// the default comparer follows culture rules and puts "a" first.
        /// </summary>
        public static String[] SortStringsOptions(String[] d,Boolean l)
        {
            String[] u;
            if(d==null||d.Length<=0)
                u=d;
            else
            {
                if(l)
                    Array.Sort(d,StringComparer.Ordinal);
                else
                    Array.Sort(d);
                u=d;
            }
            return u;}
        /**
         * Creates a new string by using the specified format string and arguments.
         */
        public static String FormatWithArgs(String d, String[] l)
        {
            // Fills {0}, {1} and so on from l. A placeholder index beyond the end of l throws
            // FormatException.
            String u = FormatStringCore(d, l, true);
            return u;
        }
        /**
         * Creates a new string by using the specified format string and arguments.
         * @param format a composite format string.
         * @param arg0 an object to format.
         * @return the formatted string.
         */
        public static String FormatWithArg(String d,String l)
        {String aa = d,u;String[] w = new[] { l };u = FormatStringCore(aa, w, true);return u;}
        /**
         * Creates a new string by using the specified format string and arguments.
         * @param format a composite format string.
         * @param args an object array to format.
         * @return the formatted string; an empty string if the format is null or empty.
         */
        public static String FormatStringCore(String d, String[] l, Boolean u)
        {
            // Null or empty format gives "". Otherwise String.Format runs with l as the argument
            // array, so literal braces in the format must be doubled.
            String w;
            if(Utilities.IsNullOrEmpty(d))
                w="";
            else
                w=string.Format(d,(Object[])l);
            return w;
        }
        /**
         * Converts a string into a Byte array using the UTF-8 encoding.
         */
        public static Byte[] GetUtf8Bytes(String d)
        {Byte[] l=Utilities.GetBytesWithEncoding(d,"utf-8");return l;}
        /**
         * Converts a string into a Byte array using the specified encoding.
         * @param s the string
         * @param c the specified encoding
         * @return the byte array of the corresponding string
         * @throws LocalizedError if the specified encoding is not supported.
         */
        public static Byte[] GetBytesWithEncoding(String d,String l)
        {
            // Null gives null. Encoding.GetEncoding throws for an unknown name, and that error is
            // rewrapped as LocalizedError.
            Byte[] w;
            if(d==null)
                w=null;
            else
            {
                try
                {
                    w=Encoding.GetEncoding(l).GetBytes(d);
                }catch(Exception u)
                {
                    throw new LocalizedError(u);
                }}
            return w;
        }
        /// <summary>
        /// Picks US-ASCII on Windows CE and ISO-8859-1 elsewhere. Characters the chosen encoding
        /// cannot represent become '?' under the default replacement fallback.
        /// </summary>
        public static Byte[] GetAsciiBytes(String d)
        {
            Byte[] l;
            if(System.Environment.OSVersion.Platform==PlatformID.WinCE)
                l=Utilities.GetBytesWithEncoding(d,"US-ASCII");
            else
                l=Utilities.GetBytesWithEncoding(d,"ISO-8859-1");
            return l;
        }
        /**
         * Converts a given array of bytes into the equivalent string using the "utf-8" encoding.
         * @param data the array.
         * @return the equivalent string.
         */
        public static String ToUtf8StringOrNull(Byte[] d)
        {String l;if(d==null)l= null;
            else l = Utilities.ToUtf8StringSafe(d,0,d.Length);return l;}
        /// <summary>
        /// Decodes as UTF-8, returning "" instead of throwing when DecodeBytesWithEncoding raises
        /// LocalizedError.
        /// </summary>
        public static String ToUtf8StringSafe(Byte[] d,Int32 l,Int32 u)
        {
            String w="";try{w=Utilities.DecodeBytesWithEncoding(d,l,u,"utf-8");}
            catch(LocalizedError){}
            return w;
        }
        /**
         * Converts a given array of bytes into the equivalent string using the specified encoding.
         * @param data the array.
         * @return the equivalent string.
         * @throws LocalizedError if something goes wrong (for example the encoding is not supported).
         */
        public static String GetEncodedString(Byte[] d,String l)
        {String u;if(d==null)u= null;
            else u = Utilities.DecodeBytesWithEncoding(d,0,d.Length,l);return u;}
        /// <summary>
        /// Decodes u bytes from offset l with the named encoding. Null data gives null. Every
        /// failure, including a bad range or an unknown name, is rethrown as LocalizedError.
        /// </summary>
        public static String DecodeBytesWithEncoding(Byte[] d,Int32 l,Int32 u,String aa)
        {
            String ab;
            if (d == null)
                ab= null;
            else
            {
                try
                {
                    ab= Encoding.GetEncoding(aa).GetString(d, l, u);
                }
                catch (Exception ac)
                {
                    throw new LocalizedError(ac);
                }
            }
            return ab;}
        /// <summary>
        /// Removes the "rtk" and "oemkey" entries from a settings string. Positions are found in a
        /// lower-cased copy, so case does not matter. From where a key starts, the text is removed
        /// up to and including the next ';', or to the end when no ';' follows. Only the first
        /// occurrence of each key is handled.
        /// </summary>
        public static String RedactKeyValues(String d)
        {
            String l = d.ToLower();String u = d;
            String[] w = {
                        "rtk",
                        "oemkey"
                };String[] aa = w;
            foreach(String ab in aa)
            {
                Int32 ad = l.IndexOf(ab);
                if(ad != -1)
                {
                    String ac = StringSlicer.c(l, ad);Int32 ae = ac.IndexOf(";");
                    if(ae == -1)
                        u = StringSlicer.g(u, 0, ad);
                    else
                        u = StringSlicer.g(u, 0, ad) + StringSlicer.c(u, ad + ae + 1);
                }
            }return u;}
        /// <summary>
        /// Rebuilds a ';'-separated connection string for display. Parts with no '=' or starting
        /// with '=' are skipped, and so are rtk and oemkey parts and parts with an empty value.
        /// Every other value goes through RedactValue with the extra name list u. When l is true, a
        /// value whose key contains "cacheconnection" goes to RedactKeyValues instead. Example:
        /// User=a;Password="x";RTK=1 gives User=a;Password="*****".
        /// </summary>
        private static String RedactConnectionString(String d, Boolean l, String[] u)
        {
            TextBuilder w = new TextBuilder();String[] ab = SplitString(d, ";");
            foreach (var ae in ab)
            {
                Int32 ad = ae.IndexOf('=');
                if (ad <= 0)
                    continue;
                String ac = StringSlicer.g(ae, 0, ad);if(ac.ToLower().Equals("rtk")||ac.ToLower().Equals("oemkey")||ae.Length <= ad+1)
                        continue;
                if(w.B()>0)
                    w.uS(";");
                w.uS(ac).uS("=");
                if(l&&ac.ToLower().Contains("cacheconnection"))
                    w.uS(RedactKeyValues(StringSlicer.c(ae,ad+1)));
                else
                    w.uS(RedactValue(ac,StringSlicer.c(ae,ad+1),u));
            }
            return w.ToString();}
        /// <summary>
        /// Redacts using only the built-in sensitive names, with no extra list.
        /// </summary>
        public static String GetRedactedConnectionString(String d, Boolean l)
        {String u=RedactConnectionString(d,l,null);return u;}
        /**
         * Some parameter names will not be shown, because the content tends to be sensitive.
         *
         * @param n the parameter name.
         * @param v the parameter value.
         * @param keys the parameter names to be replaced by (*****).
         * @return the parameter value.
         */
        public static String RedactValue(String d, String l, String[] u)
        {
            // Names containing rtk or oemkey always get "*****", or "" when the value is empty.
            // Other names are masked when they equal an entry of u ignoring case, or contain pwd,
            // password, accesstoken, companyid or secret. A masked value that starts with '"'
            // becomes "*****" inside quotes so the quoting stays. Matching uses the lower-cased
            // name, so "DB_Password" is masked. Empty values stay empty.
            String w = d.ToLower();
            Boolean aa;String ac;
            if(w.Contains("rtk") || w.Contains("oemkey"))
            {
                ac=Utilities.IsNullOrEmpty(l)?"":"*****";
            }else
            {
                aa = false;
                for(Int32 ab = 0; u != null && ab < u.Length; ab++)
                {
                    if(Utilities.EqualsIgnoreCase(w,u[ab]))
                    {
                        aa = true;break;
                    }
                }
                if(aa || w.Contains("pwd") || w.Contains("password") ||w.Contains("accesstoken") || w.Contains("companyid") || w.Contains("secret"))
                {
                    if(!Utilities.IsNullOrEmpty(l)) ac=l[0]=='"'?"\"*****\"":"*****";else ac=l;
                }
                else
                    ac=l;
            }return ac;}
        /**
         * Gets the message regarding the specified exception.
         */
        public static String GetExceptionMessage(Exception d)
        {
            // Returns only the top-level message; inner exceptions are not included.
            String l=d.Message;
            return l;
        }
        /// <summary>
        /// May be null for an exception that was never thrown.
        /// </summary>
        public static String GetExceptionStackTrace(Exception d)
        {String l=d.StackTrace;return l;}
        /**
         * Gets the file service.
         */
        public static IFileSystem GetFileService(ISchemaEditor d)
        {
            // Looks the service up under the context key "file.service". Every helper above that
            // uses an ISchemaEditor goes through here, so a missing registration shows up as this
            // LocalizedError, and a value of another type fails the cast.
            IFileSystem l = (IFileSystem)d.GetContextValue("file.service");
            IFileSystem u;
            if(l==null)
                throw new LocalizedError("The Service 'file.service' can not be found.");
            u=l;
            return u;
        }
        /// <summary>
        /// Strict comparison: equal instants are neither after nor before each other. DateTime
        /// comparison looks at ticks only and ignores Kind.
        /// </summary>
        public static Boolean IsAfter(DateTime d, DateTime l)
        {
            Boolean u = d > l;
            return u;
        }
        public static Boolean IsBefore(DateTime d, DateTime l)
        {
            Boolean u = d < l;
            return u;
        }
        /// <summary>
        /// Parses with the invariant culture and no format list.
        /// </summary>
        public static DateTime ParseDateTime(String d)
        {
            DateTime l = ParseDateTimeOptions(d, false);
            return l;
        }
        /**
         * Gets a date from a string.
         */
        public static DateTime ParseDateTimeOptions(String d,Boolean l)
        {
            // Parses with the invariant culture and no explicit formats.
            DateTime u = ParseDateTimeFormat(d,l,null,CultureInfo.InvariantCulture);
            return u;
        }
        /// <summary>
        /// Tries, in order: each ';'-separated exact format in u; DateTime.TryParse with provider
        /// w; a string of digits read as a UTC file-time tick count and converted to local time;
        /// and finally DateParser.m.
        /// </summary>
        public static DateTime ParseDateTimeFormat(String d,Boolean l,String u,IFormatProvider w)
        {
            DateTime aa;Int64 ab;
            if(!Utilities.IsNullOrEmpty(u))
            {
                if(DateTime.TryParseExact(d,Utilities.SplitStringOptions(u,true,";"),w,DateTimeStyles.None,out aa))
                    return aa;
            }
            if(DateTime.TryParse(d,w,DateTimeStyles.None,out aa))
                return aa;
            try
            {
                // Exceptions from the file-time conversion, such as a value beyond its range, are
                // swallowed so that DateParser.m still gets its turn.
                if(Utilities.IsAllDigits(d))
                {
                    ab=Utilities.ParseLongOrDefault(d,-1);
                    if(ab>0)
                    {
                        return DateTime.FromFileTimeUtc(ab).ToLocalTime();
                    }
                }
            }catch(Exception){}
            return DateParser.m(d,w);}
        /**
         * Gets if the given string is made only by digits.
         */
        public static Boolean IsAllDigits(String d)
        {
            // Char.IsDigit accepts any Unicode decimal digit, not only 0-9. Empty text returns
            // false.
            Int32 l;
            if(Utilities.IsNullOrEmpty(d))
                return false;
            for(l=0;l<d.Length;l++)
            {
                if(!Char.IsDigit(d[l]))
                    return false;
            }
            return true;}
        /**
         * Gets if the given string is an integer or real value.
         */
        public static Boolean IsNumeric(String d,Boolean l)
        {
            // With l false, only all-digit strings qualify. With l true, it accepts digits, at
            // most one '.', a single 'E' allowed only after both a '.' and a digit, and a sign
            // only right after the 'E'; a digit must follow the 'E'. Examples: ".5" and "1.5E-3"
            // are true. "1E5" is false because no '.' comes before the E. "1.5E" is false, and so
            // is "-1", because a leading sign is rejected.
            Boolean u,w;Int32 aa;Boolean ab;Char ac;Int32 ad;Char ae;
            if(!l)return IsAllDigits(d);
            u=false;w=false;aa=0;ab=false;ac='\0';
            if(Utilities.IsNullOrEmpty(d))return false;
            for(ad=0;ad<d.Length;ad++)
            {
                ae=d[ad];
                if(Char.IsDigit(ae))
                {
                    if(!w){
                        w=true;
                    }else if(aa==1)
                    {
                        ab=true;
                    }
                }
                else if(ae=='.'&&!u)
                {
                    u=true;
                }
                else if(ae=='E'&&u&&w&&aa==0)
                    aa++;
                else if((ae=='-'||ae=='+')&&ac=='E')
                {}
                else
                    return false;
                ac=ae;
            }
            return (aa==1&&ab)||aa==0;}
        /// <summary>
        /// ToUniversalTime treats Unspecified values as local. The "r" pattern then gives RFC 1123
        /// text ending in GMT.
        /// </summary>
        public static String FormatRfc1123(DateTime d)
        {String l=d.ToUniversalTime().ToString("r");return l;}
        /// <summary>
        /// A null or empty format gives the current culture's default text. "file", in any case,
        /// gives the UTC file-time tick count as decimal text. "r" or "R" gives RFC 1123 in UTC.
        /// Anything else is passed to DateTime.ToString as a standard or custom format.
        /// </summary>
        public static String FormatDateTime(DateTime d, String l)
        {
            String u;
            if(String.IsNullOrEmpty(l))
                u=d.ToString();
            else if(l.ToLower().Equals("file"))
                u=LongToString(d.ToUniversalTime().ToFileTimeUtc());
            else if(l.Equals("r")||l.Equals("R"))
                u=Utilities.FormatRfc1123(d);
            else
                u=d.ToString(l);
            return u;
        }
        /**
         * Obs.: only the double-quote (") character is parsed by this method.
         */
        public static String EscapeCsvField(String d)
        {
            // Always quotes the field and doubles embedded quotes, so a"b becomes "a""b".
            String l = EscapeDelimited(d, ",", true);
            return l;
        }
        /// <summary>
        /// Doubles every '"' and wraps the value in quotes when u forces it or when it contains a
        /// quote, the delimiter l or Utilities.NewLine. Null or empty gives "", without quotes even
        /// when forced. Example: x,y with delimiter "," gives "x,y" in quotes.
        /// </summary>
        public static String EscapeDelimited(String d, String l, Boolean u)
        {
            String w = "\"";String aa;
            if(Utilities.IsNullOrEmpty(d))
                aa= "";
            else
            {
                d=d.Replace(w,w+w);
                if(u || d.IndexOf(w)>-1 || d.IndexOf(l)>-1 || d.IndexOf(Utilities.NewLine)>-1)
                    aa=w + d + w;
                else
                    aa=d;
            }return aa;}
        /// <summary>
        /// Writes a table. d holds rows, each an ObjectList of cells, and any other row type fails
        /// the cast. Cells are separated by l, and each row, including the last, ends with
        /// Utilities.NewLine. A cell is converted with ToString(), with null giving empty text, has
        /// its quotes doubled, and is quoted when u is set or when it contains a quote, the
        /// separator or NewLine.
        /// </summary>
        public static String BuildCsvLine(ObjectList d,String l,Boolean u)
        {String w="\"",aa="\"\"",ac = Utilities.NewLine;TextBuilder ab= new TextBuilder();
            for(Int32 ad=0;ad<d.GetCount();ad++)
            {
                    ObjectList ae = (ObjectList)d.GetItem(ad);Boolean af=true;
                    for(Int32 ag=0;ag<ae.GetCount();ag++)
                    {
                    Object ah=ae.GetItem(ag);if(!af)ab.uS(l);
                    af=false;
            String ai="";if(ah!=null)
                        {
                        ai=ah.ToString();
                        ai=ai.Replace(w,aa);}
                        if(u || ai.IndexOf(w)>-1 || ai.IndexOf(l)>-1 || ai.IndexOf(ac)>-1)
                            ab.uS(w + ai + w);
                        else
                            ab.uS(ai);
                    }ab.uS(ac);
            }
            String aj = ab.ToString();
            return aj;}
        /// <summary>
        /// Always quotes, with a tab as the delimiter.
        /// </summary>
        public static String EscapeTsvField(String d)
        {
            String l = EscapeDelimited(d, "\t", true);
            return l;
        }
        /// <summary>
        /// CR and LF become the two-character sequences \r and \n, and backslash and '|' get a
        /// leading backslash, so no raw line break or unescaped pipe is left. Null or empty gives
        /// "". Example: a|b followed by a newline becomes a\|b\n.
        /// </summary>
        public static String EscapeDelimiterValue(String d)
        {
            TextBuilder l;Char u;Int32 w;
            if(Utilities.IsNullOrEmpty(d))return "";
            l = new TextBuilder();u = '\0';
            for(w = 0; w < d.Length; w++)
            {
                u = d[w];
                switch(u)
                {
                    case '\r':
                        l.uS("\\r");
                        break;
                    case '\n':
                        l.uS("\\n");
                        break;
                    case '\\':
                    case '|':
                        l.uS('\\').uS(u);
                        break;
                    default:
                        l.uS(u);
                        break;
                }
            }
            return l.ToString();
        }
        public static Boolean AlwaysFalse()
        {
            Boolean d = false;return d;
        }
        /// <summary>
        /// Full type name, including namespace and generic arguments; null gives "".
        /// </summary>
        public static String GetTypeName(Object d)
        {
            String l;
            if(d==null)
                l= "";
            else
                l = d.GetType().ToString();
            return l;
        }
        /**
             * Gets the type of the certificate store.
             *
             * @param l the name of the certificate store type.
             * @return the integer value which corresponds to the certificate store type; -1 if the string is invalid.
             */
        public static Int32 GetKeyStoreType(String d)
        {
            // Maps a store type name to a code from 0 to 17 through StringSlicer.t checks made in
            // the order shown; null or an unknown name gives -1. Each FILE and BLOB pair has
            // adjacent codes, except the SSH public key pair, which has 10 and 13. Callers receive
            // these numbers, so changing one changes their meaning.
            Int32 l;
            if(d==null)
                l=-1;
            else if(StringSlicer.t(d,"USER"))
                l=0;
            else if(StringSlicer.t(d,"MACHINE"))
                l=1;
            else if(StringSlicer.t(d,"PFXFILE"))
                l=2;
            else if(StringSlicer.t(d,"PFXBLOB"))
                l=3;
            else if(StringSlicer.t(d,"JKSFILE"))
                l=4;
            else if(StringSlicer.t(d,"JKSBLOB"))
                l=5;
            else if(StringSlicer.t(d,"PEMKEY_FILE"))
                l=6;
            else if(StringSlicer.t(d,"PEMKEY_BLOB"))
                l=7;
            else if(StringSlicer.t(d,"PUBLIC_KEY_FILE"))
                l=8;
            else if(StringSlicer.t(d,"PUBLIC_KEY_BLOB"))
                l=9;
            else if(StringSlicer.t(d,"SSHPUBLIC_KEY_BLOB"))
                l=10;
            else if(StringSlicer.t(d,"P7BFILE"))
                l=11;
            else if(StringSlicer.t(d,"P7BBLOB"))
                l=12;
            else if(StringSlicer.t(d,"SSHPUBLIC_KEY_FILE"))
                l=13;
            else if(StringSlicer.t(d,"PPKFILE"))
                l=14;
            else if(StringSlicer.t(d,"PPKBLOB"))
                l=15;
            else if(StringSlicer.t(d,"XMLFILE"))
                l=16;
            else if(StringSlicer.t(d,"XMLBLOB"))
                l=17;
            else
                l=-1;
            return l;}
        /// <summary>
        /// Copies all values from row d to row l. If exactly one of the two rows returns true from
        /// dS(), DetailedException is thrown. When both return true, each key of the map from dZ()
        /// gives an index into the list from uM(). The item there, or null past the end, goes to
        /// l.Tn if it is null or a String, to l.Tw if it is an ObjectList, and is skipped
        /// otherwise. Otherwise each name from d.uH("*") is copied uF(name) times through TX and
        /// Xl. With u true the target name drops everything up to the first ':'.
        /// </summary>
        public static void CopyItems(ResultRow d, ResultRow l, Boolean u)
        {
            if (d.dS() ^ l.dS())
                throw new DetailedException("mirorel:item","You can only copy from similar items.");
            if (d.dS())
            {
                PropertyMap w = (PropertyMap)d.dZ();
                ObjectList aa = (ObjectList)d.uM();
                IObjectHolder ab=GetCursor(w);
                while (ab.IsDirty())
                {
                    String ac = (String)ab.GetObject();
                    Int32 ad = (Int32)w.GetValue(ac);
                    Object ae = null;
                    if (aa.GetCount() > ad)
                        ae = aa.GetItem(ad);
                    if ((ae == null) || (ae is String))
                        l.Tn(ac, (String)ae);
                    else if (ae is ObjectList)
                        l.Tw(ac, (ObjectList)ae);
                }
            }
            else
            {
                String[] af = d.uH("*");

                foreach(String ag in af)
                {
                    Int32 ah = d.uF(ag);
                    
                    String ai = ag;
                    if (u)
                    {
                        Int32 aj = ag.IndexOf(":");
                        if (aj != -1)
                        {
                            ai = StringSlicer.c(ag, aj + 1);
                        }
                    }
                    for(Int32 ak = 0; ak<ah; ak++)
                        l.Xl(ai,d.TX(ag,ak),ak);
                }
            }
        }
        public static IObjectHolder GetCursor(PropertyMap d)
        {
            IObjectHolder l = d.GetKeys();return l;}
        /**
         * Gets an enumeration over the keys of the hash map.
         * @return an enumeration over the keys of this hash map.
         */
        public static IObjectHolder GetCursorFromCache<TKey, TValue>(TypedHashtable<TKey, TValue> d)
        {IObjectHolder l=d.GetKeyList();return l;}
        /**
         * Determines whether the value matches the SQL LIKE pattern.
         * @param pattern
         * @param value
         * @return
         */
        public static Boolean MatchesWildcard(String d, String l)
        {
            // Recursive SQL LIKE matcher for pattern d and value l. A null pattern or "%" matches
            // anything, two empty strings match, and otherwise an empty side fails; a pair equal
            // when case is ignored matches at once. Then the first pattern character decides. '%'
            // retries the rest of the pattern against the value from every start position. '_'
            // consumes one value character. '\' requires the next pattern character to equal the
            // value's first character exactly. Any other character must equal it under
            // ToUpperAscii.
            Char[] u, w;String aa;
            Int32 ab;
            if (d == null || "%".Equals(d))
                return true;
            if ("".Equals(l) && "".Equals(d))
                return true;
            if (Utilities.IsNullOrEmpty(d) || Utilities.IsNullOrEmpty(l))
                return false;
            if(Utilities.EqualsIgnoreCase(d, l))
                return true;
            u = d.ToCharArray();
            w = l.ToCharArray();
            aa = l;
            d = StringSlicer.c(d, 1);
            l = StringSlicer.c(l, 1);
            if ('%' == u[0])
            {
                for (ab = 0; ab < aa.Length; ab++)
                {
                    if (Utilities.MatchesWildcard(d, StringSlicer.c(aa, ab)))
                        return true;
                }
            }
            if ('_' == u[0])
                return Utilities.MatchesWildcard(d, l);
            if ('\\' == u[0])
            {
                if (u[1] != w[0])
                    return false;
                return Utilities.MatchesWildcard(StringSlicer.c(d, 1), l);
            }
            if (Utilities.ToUpperAscii(u[0]) == Utilities.ToUpperAscii(w[0]))
                return Utilities.MatchesWildcard(d, l);
            return false;
        }
        /// <summary>
        /// Moves only a-z down by 32; every other character, accented letters included, is returned
        /// unchanged.
        /// </summary>
        public static Char ToUpperAscii(Char d)
        {
            Char l;
            if (d >= 'a' && d <= 'z')
                l = (Char)(d - 32);
            else
                l = d;
            return l;
        }
        /**
         * Adds escape characters to the given SQL filter, keeping the escaped '%' characters.
         * @param src the SQL filter to be adjusted.
         * @param sb the object containing the result of the processing.
         * @return <tt>true</tt> if the filter contains an unescaped '%'.
         */
        public static Boolean ProcessWildcardEscapes(String d, TextBuilder l)
        {
            // Rewrites d into l and reports whether d contains an unescaped '%'. A backslash
            // before '%' is removed, so 50\% becomes 50%. A backslash before any other character,
            // a doubled backslash and a trailing backslash are all copied unchanged. Example:
            // a\_b% gives a\_b% and returns true. A null d returns true without touching l.
            Boolean u, w; Int32 aa, ab; Char ac;
            Boolean ad, ae;
            if (d == null)
                ae = true;
            else
            {
                if (l == null)
                    l = new TextBuilder();
                l.U(0);u = false;w = false;aa = d.Length;
                for (ab = 0; ab < aa; ab++)
                {
                    ac = d[ab];
                    ad = u;
                    // The backslash is held back by continue until the next character shows
                    // whether it precedes '%'. At the last position it falls through and is
                    // copied.
                    if (!u && ac == '\\')
                    {
                        u = true;
                        if (ab != aa - 1)
                            continue;
                    }
                    else
                        u = false;
                    if (ad && ac != '%')
                        l.uS("\\");
                    else if (!ad && ac == '%')
                        w = true;
                    l.uS(ac);
                }ae = w;
            }
            return ae;
        }
        /// <summary>
        /// Compares element by element and stops at the first difference. A null on either side
        /// returns false, even when both are null.
        /// </summary>
        public static Boolean BytesEqual(Byte[] d, Byte[] l)
        {
            Int32 u;
            if (d == null || l == null)
                return false;
            if (d.Length != l.Length)
                return false;
            for (u=0; u<d.Length; u++)
                if (d[u] != l[u])
                    return false;
            return true;
        }
        /**
         * Replace the values for a string passed as parameter.
         */
        public static String RedactSensitiveData(ItemList<String> d, String l, String u, Boolean w)
        {
            // Masks the values of every name in d inside text l and returns the result. When w is
            // false, "oauth_token" and "Authorization" are added to d itself, and each name's
            // default pattern is used, with the whole match replaced by name:****** and a CRLF.
            // When w is true, content type u picks the form: "json" masks the quoted value of
            // "name", "xml" masks the text between matching tags, and any other type keeps the
            // default form. Matching ignores case.
            String aa, ab, ac;
            Regex ad;
            if(!w)
            {
                d.Add("oauth_token");d.Add("Authorization");
            }SourceEnumerator<String> af = d.GetTypedEnumerator();
            try
            {
                while(af.MoveNext())
                {
                    aa = af.get_Current();
                        ab = aa+":******\r\n";
                        // The alternatives, in order, are: name="quoted" before ',' or '&';
                        // name=value before ',' or '&'; and name: or name= up to the end of the
                        // line, including the line break where it stops.
                        ac="(("+aa+"=(\"){1})(.+?)(\"){1}(?=[,&])|("+aa+"=(.+?)(?=[,&]))|("+aa+"[:=]((.*(?:(\\r\\n)|(\\r)|(\\n)|$)))))";
                        if(w)
                        {
                            if(u.Contains("json"))
                            {
                                ab="\""+aa+"\": \"******\"";
                                ac="\"{1}"+aa+"\"{1}\\s*:{1}\\s*\"{1}.+\"{1}(?=\\s*[,}])";
                            }
                            else if(u.Contains("xml"))
                            {
                                // The replacement keeps the captured start and end tags ($1/$3 and
                                // $2/$4) and puts ****** between them. The alternative that did
                                // not match contributes empty groups.
                                ab = "$1$3******$2$4";
                                String eee="(<{1}.+:{1}{0}.*>){1}.+(<{1}\\/{1}.+:{1}{0}>{1})|(<{1}{0}.*>{1}).+(<\\/{1}{0}>{1})";
                                // FormatWithArgs fills {0} with the name and {1} with the literal
                                // text "{1}", so the regex quantifiers written as {1} survive
                                // String.Format.
                                ac = FormatWithArgs(eee,new String[]{aa,"{1}"});
                            }
                        }
                        ad = new Regex(ac,RegexOptions.IgnoreCase);
                        l=ad.Replace(l,ab);
                }
            }
            finally
            {
                // The enumerator is disposed even when building or applying a pattern throws.
                if(af!=null)
                    ((IDisposable)af).Dispose();
            }
            String fff=l;
            return fff;}
        /// <summary>
        /// Maps a charset alias to a canonical name, for example "UTF8" to "UTF-8" and "LATIN1" to
        /// "ISO-8859-1". The lookup key is the input upper-cased with Utilities.Culture, and an
        /// unknown name is returned exactly as given. The alias table is filled once through
        /// double-checked locking on the map object and the charsetAliasesLoaded flag.
        /// </summary>
        public static String NormalizeCharsetName(String d)
        {
            Boolean l;String u,w;
            TypedHashtable<String, String> ab = null;
            // Once the flag is true, lookups skip the lock entirely.
            if (!charsetAliasesLoaded)
            {
                l = false;
                try
                {
                    // ab holds the locked map object, so the finally block releases the same
                    // object it entered.
                    Monitor.Enter((Object)(ab = Utilities.charsetAliases), ref l);
                    if (!Utilities.charsetAliasesLoaded)
                    {
                        charsetAliases.SetItem("CSBIG5", "Big5");
                        charsetAliases.SetItem("BIG5-HKSCS", "Big5-HKSCS");
                        charsetAliases.SetItem("BIG5HK", "Big5-HKSCS");
                        charsetAliases.SetItem("BIG5_HKSCS", "Big5-HKSCS");
                        charsetAliases.SetItem("BIG5HKSCS", "Big5-HKSCS");
                        charsetAliases.SetItem("CESU8", "CESU-8");
                        charsetAliases.SetItem("CSCESU-8", "CESU-8");
                        charsetAliases.SetItem("CSEUCPKDFMTJAPANESE", "EUC-JP");
                        charsetAliases.SetItem("X-EUC-JP", "EUC-JP");
                        charsetAliases.SetItem("EUCJIS", "EUC-JP");
                        charsetAliases.SetItem("EXTENDED_UNIX_CODE_PACKED_FORMAT_FOR_JAPANESE", "EUC-JP");
                        charsetAliases.SetItem("EUC_JP", "EUC-JP");
                        charsetAliases.SetItem("EUCJP", "EUC-JP");
                        charsetAliases.SetItem("X-EUCJP", "EUC-JP");
                        charsetAliases.SetItem("KSC5601-1987", "EUC-KR");
                        charsetAliases.SetItem("CSEUCKR", "EUC-KR");
                        charsetAliases.SetItem("KSC5601_1987", "EUC-KR");
                        charsetAliases.SetItem("KSC5601", "EUC-KR");
                        charsetAliases.SetItem("5601", "EUC-KR");
                        charsetAliases.SetItem("EUC_KR", "EUC-KR");
                        charsetAliases.SetItem("KSC_5601", "EUC-KR");
                        charsetAliases.SetItem("KS_C_5601-1987", "EUC-KR");
                        charsetAliases.SetItem("EUCKR", "EUC-KR");
                        charsetAliases.SetItem("GB18030-2000", "GB18030");
                        charsetAliases.SetItem("GB2312", "GB2312");
                        charsetAliases.SetItem("EUC-CN", "GB2312");
                        charsetAliases.SetItem("X-EUC-CN", "GB2312");
                        charsetAliases.SetItem("EUCCN", "GB2312");
                        charsetAliases.SetItem("EUC_CN", "GB2312");
                        charsetAliases.SetItem("GB2312-80", "GB2312");
                        charsetAliases.SetItem("GB2312-1980", "GB2312");
                        charsetAliases.SetItem("CP936", "GBK");
                        charsetAliases.SetItem("WINDOWS-936", "GBK");
                        charsetAliases.SetItem("IBM-838", "IBM-Thai");
                        charsetAliases.SetItem("IBM838", "IBM-Thai");
                        charsetAliases.SetItem("838", "IBM-Thai");
                        charsetAliases.SetItem("CP838", "IBM-Thai");
                        charsetAliases.SetItem("CP858", "IBM00858");
                        charsetAliases.SetItem("858", "IBM00858");
                        charsetAliases.SetItem("PC-MULTILINGUAL-850+EURO", "IBM00858");
                        charsetAliases.SetItem("CP00858", "IBM00858");
                        charsetAliases.SetItem("CCSID00858", "IBM00858");
                        charsetAliases.SetItem("CP1140", "IBM01140");
                        charsetAliases.SetItem("1140", "IBM01140");
                        charsetAliases.SetItem("CP01140", "IBM01140");
                        charsetAliases.SetItem("EBCDIC-US-037+EURO", "IBM01140");
                        charsetAliases.SetItem("CCSID01140", "IBM01140");
                        charsetAliases.SetItem("1141", "IBM01141");
                        charsetAliases.SetItem("CP1141", "IBM01141");
                        charsetAliases.SetItem("CP01141", "IBM01141");
                        charsetAliases.SetItem("CCSID01141", "IBM01141");
                        charsetAliases.SetItem("EBCDIC-DE-273+EURO", "IBM01141");
                        charsetAliases.SetItem("1142", "IBM01142");
                        charsetAliases.SetItem("CP1142", "IBM01142");
                        charsetAliases.SetItem("CP01142", "IBM01142");
                        charsetAliases.SetItem("CCSID01142", "IBM01142");
                        charsetAliases.SetItem("EBCDIC-NO-277+EURO", "IBM01142");
                        charsetAliases.SetItem("EBCDIC-DK-277+EURO", "IBM01142");
                        charsetAliases.SetItem("1143", "IBM01143");
                        charsetAliases.SetItem("CP01143", "IBM01143");
                        charsetAliases.SetItem("CCSID01143", "IBM01143");
                        charsetAliases.SetItem("CP1143", "IBM01143");
                        charsetAliases.SetItem("EBCDIC-FI-278+EURO", "IBM01143");
                        charsetAliases.SetItem("EBCDIC-SE-278+EURO", "IBM01143");
                        charsetAliases.SetItem("CP01144", "IBM01144");
                        charsetAliases.SetItem("CCSID01144", "IBM01144");
                        charsetAliases.SetItem("EBCDIC-IT-280+EURO", "IBM01144");
                        charsetAliases.SetItem("CP1144", "IBM01144");
                        charsetAliases.SetItem("1144", "IBM01144");
                        charsetAliases.SetItem("CCSID01145", "IBM01145");
                        charsetAliases.SetItem("EBCDIC-ES-284+EURO", "IBM01145");
                        charsetAliases.SetItem("1145", "IBM01145");
                        charsetAliases.SetItem("CP1145", "IBM01145");
                        charsetAliases.SetItem("CP01145", "IBM01145");
                        charsetAliases.SetItem("EBCDIC-GB-285+EURO", "IBM01146");
                        charsetAliases.SetItem("1146", "IBM01146");
                        charsetAliases.SetItem("CP1146", "IBM01146");
                        charsetAliases.SetItem("CP01146", "IBM01146");
                        charsetAliases.SetItem("CCSID01146", "IBM01146");
                        charsetAliases.SetItem("CP1147", "IBM01147");
                        charsetAliases.SetItem("1147", "IBM01147");
                        charsetAliases.SetItem("CP01147", "IBM01147");
                        charsetAliases.SetItem("CCSID01147", "IBM01147");
                        charsetAliases.SetItem("EBCDIC-FR-277+EURO", "IBM01147");
                        charsetAliases.SetItem("CP1148", "IBM01148");
                        charsetAliases.SetItem("EBCDIC-INTERNATIONAL-500+EURO", "IBM01148");
                        charsetAliases.SetItem("1148", "IBM01148");
                        charsetAliases.SetItem("CP01148", "IBM01148");
                        charsetAliases.SetItem("CCSID01148", "IBM01148");
                        charsetAliases.SetItem("EBCDIC-S-871+EURO", "IBM01149");
                        charsetAliases.SetItem("1149", "IBM01149");
                        charsetAliases.SetItem("CP1149", "IBM01149");
                        charsetAliases.SetItem("CP01149", "IBM01149");
                        charsetAliases.SetItem("CCSID01149", "IBM01149");
                        charsetAliases.SetItem("CP037", "IBM037");
                        charsetAliases.SetItem("IBM037", "IBM037");
                        charsetAliases.SetItem("IBM-037", "IBM037");
                        charsetAliases.SetItem("CSIBM037", "IBM037");
                        charsetAliases.SetItem("EBCDIC-CP-US", "IBM037");
                        charsetAliases.SetItem("EBCDIC-CP-CA", "IBM037");
                        charsetAliases.SetItem("EBCDIC-CP-NL", "IBM037");
                        charsetAliases.SetItem("EBCDIC-CP-WT", "IBM037");
                        charsetAliases.SetItem("037", "IBM037");
                        charsetAliases.SetItem("CPIBM37", "IBM037");
                        charsetAliases.SetItem("CS-EBCDIC-CP-WT", "IBM037");
                        charsetAliases.SetItem("IBM-37", "IBM037");
                        charsetAliases.SetItem("CS-EBCDIC-CP-US", "IBM037");
                        charsetAliases.SetItem("CS-EBCDIC-CP-CA", "IBM037");
                        charsetAliases.SetItem("CS-EBCDIC-CP-NL", "IBM037");
                        charsetAliases.SetItem("CP1026", "IBM1026");
                        charsetAliases.SetItem("IBM-1026", "IBM1026");
                        charsetAliases.SetItem("1026", "IBM1026");
                        charsetAliases.SetItem("IBM1026", "IBM1026");
                        charsetAliases.SetItem("IBM-1047", "IBM01047");
                        charsetAliases.SetItem("1047", "IBM01047");
                        charsetAliases.SetItem("CP1047", "IBM01047");
                        charsetAliases.SetItem("IBM-273", "IBM273");
                        charsetAliases.SetItem("IBM273", "IBM273");
                        charsetAliases.SetItem("273", "IBM273");
                        charsetAliases.SetItem("CP273", "IBM273");
                        charsetAliases.SetItem("IBM277", "IBM277");
                        charsetAliases.SetItem("277", "IBM277");
                        charsetAliases.SetItem("CP277", "IBM277");
                        charsetAliases.SetItem("IBM-277", "IBM277");
                        charsetAliases.SetItem("CP278", "IBM278");
                        charsetAliases.SetItem("278", "IBM278");
                        charsetAliases.SetItem("IBM-278", "IBM278");
                        charsetAliases.SetItem("EBCDIC-CP-SE", "IBM278");
                        charsetAliases.SetItem("CSIBM278", "IBM278");
                        charsetAliases.SetItem("IBM278", "IBM278");
                        charsetAliases.SetItem("EBCDIC-SV", "IBM278");
                        charsetAliases.SetItem("IBM280", "IBM280");
                        charsetAliases.SetItem("280", "IBM280");
                        charsetAliases.SetItem("CP280", "IBM280");
                        charsetAliases.SetItem("IBM-280", "IBM280");
                        charsetAliases.SetItem("CSIBM284", "IBM284");
                        charsetAliases.SetItem("IBM-284", "IBM284");
                        charsetAliases.SetItem("CPIBM284", "IBM284");
                        charsetAliases.SetItem("IBM284", "IBM284");
                        charsetAliases.SetItem("284", "IBM284");
                        charsetAliases.SetItem("CP284", "IBM284");
                        charsetAliases.SetItem("CSIBM285", "IBM285");
                        charsetAliases.SetItem("CP285", "IBM285");
                        charsetAliases.SetItem("EBCDIC-GB", "IBM285");
                        charsetAliases.SetItem("IBM-285", "IBM285");
                        charsetAliases.SetItem("CPIBM285", "IBM285");
                        charsetAliases.SetItem("IBM285", "IBM285");
                        charsetAliases.SetItem("285", "IBM285");
                        charsetAliases.SetItem("EBCDIC-CP-GB", "IBM285");
                        charsetAliases.SetItem("IBM290", "IBM290");
                        charsetAliases.SetItem("290", "IBM290");
                        charsetAliases.SetItem("CP290", "IBM290");
                        charsetAliases.SetItem("EBCDIC-JP-KANA", "IBM290");
                        charsetAliases.SetItem("CSIBM290", "IBM290");
                        charsetAliases.SetItem("IBM-290", "IBM290");
                        charsetAliases.SetItem("297", "IBM297");
                        charsetAliases.SetItem("CSIBM297", "IBM297");
                        charsetAliases.SetItem("CP297", "IBM297");
                        charsetAliases.SetItem("IBM297", "IBM297");
                        charsetAliases.SetItem("IBM-297", "IBM297");
                        charsetAliases.SetItem("CPIBM297", "IBM297");
                        charsetAliases.SetItem("EBCDIC-CP-FR", "IBM297");
                        charsetAliases.SetItem("IBM420", "IBM420");
                        charsetAliases.SetItem("420", "IBM420");
                        charsetAliases.SetItem("CP420", "IBM420");
                        charsetAliases.SetItem("CSIBM420", "IBM420");
                        charsetAliases.SetItem("IBM-420", "IBM420");
                        charsetAliases.SetItem("EBCDIC-CP-AR1", "IBM420");
                        charsetAliases.SetItem("EBCDIC-CP-HE", "IBM424");
                        charsetAliases.SetItem("CSIBM424", "IBM424");
                        charsetAliases.SetItem("IBM-424", "IBM424");
                        charsetAliases.SetItem("IBM424", "IBM424");
                        charsetAliases.SetItem("424", "IBM424");
                        charsetAliases.SetItem("CP424", "IBM424");
                        charsetAliases.SetItem("IBM437", "IBM437");
                        charsetAliases.SetItem("437", "IBM437");
                        charsetAliases.SetItem("IBM-437", "IBM437");
                        charsetAliases.SetItem("CSPC8CODEPAGE437", "IBM437");
                        charsetAliases.SetItem("CP437", "IBM437");
                        charsetAliases.SetItem("WINDOWS-437", "IBM437");
                        charsetAliases.SetItem("IBM-500", "IBM500");
                        charsetAliases.SetItem("IBM500", "IBM500");
                        charsetAliases.SetItem("500", "IBM500");
                        charsetAliases.SetItem("EBCDIC-CP-BH", "IBM500");
                        charsetAliases.SetItem("EBCDIC-CP-CH", "IBM500");
                        charsetAliases.SetItem("CSIBM500", "IBM500");
                        charsetAliases.SetItem("CP500", "IBM500");
                        charsetAliases.SetItem("IBM-775", "IBM775");
                        charsetAliases.SetItem("IBM775", "IBM775");
                        charsetAliases.SetItem("775", "IBM775");
                        charsetAliases.SetItem("CP775", "IBM775");
                        charsetAliases.SetItem("CP850", "IBM850");
                        charsetAliases.SetItem("CSPC850MULTILINGUAL", "IBM850");
                        charsetAliases.SetItem("IBM850", "IBM850");
                        charsetAliases.SetItem("850", "IBM850");
                        charsetAliases.SetItem("IBM-850", "IBM850");
                        charsetAliases.SetItem("CSPCP852", "IBM852");
                        charsetAliases.SetItem("IBM-852", "IBM852");
                        charsetAliases.SetItem("IBM852", "IBM852");
                        charsetAliases.SetItem("852", "IBM852");
                        charsetAliases.SetItem("CP852", "IBM852");
                        charsetAliases.SetItem("IBM855", "IBM855");
                        charsetAliases.SetItem("855", "IBM855");
                        charsetAliases.SetItem("IBM-855", "IBM855");
                        charsetAliases.SetItem("CP855", "IBM855");
                        charsetAliases.SetItem("CSPCP855", "IBM855");
                        charsetAliases.SetItem("IBM857", "IBM857");
                        charsetAliases.SetItem("857", "IBM857");
                        charsetAliases.SetItem("CP857", "IBM857");
                        charsetAliases.SetItem("CSIBM857", "IBM857");
                        charsetAliases.SetItem("IBM-857", "IBM857");
                        charsetAliases.SetItem("IBM860", "IBM860");
                        charsetAliases.SetItem("860", "IBM860");
                        charsetAliases.SetItem("CP860", "IBM860");
                        charsetAliases.SetItem("CSIBM860", "IBM860");
                        charsetAliases.SetItem("IBM-860", "IBM860");
                        charsetAliases.SetItem("CP861", "IBM861");
                        charsetAliases.SetItem("IBM861", "IBM861");
                        charsetAliases.SetItem("861", "IBM861");
                        charsetAliases.SetItem("IBM-861", "IBM861");
                        charsetAliases.SetItem("CP-IS", "IBM861");
                        charsetAliases.SetItem("CSIBM861", "IBM861");
                        charsetAliases.SetItem("CSIBM862", "IBM862");
                        charsetAliases.SetItem("CP862", "IBM862");
                        charsetAliases.SetItem("IBM862", "IBM862");
                        charsetAliases.SetItem("862", "IBM862");
                        charsetAliases.SetItem("CSPC862LATINHEBREW", "IBM862");
                        charsetAliases.SetItem("IBM-862", "IBM862");
                        charsetAliases.SetItem("CSIBM863", "IBM863");
                        charsetAliases.SetItem("IBM-863", "IBM863");
                        charsetAliases.SetItem("IBM863", "IBM863");
                        charsetAliases.SetItem("863", "IBM863");
                        charsetAliases.SetItem("CP863", "IBM863");
                        charsetAliases.SetItem("CSIBM864", "IBM864");
                        charsetAliases.SetItem("IBM-864", "IBM864");
                        charsetAliases.SetItem("IBM864", "IBM864");
                        charsetAliases.SetItem("864", "IBM864");
                        charsetAliases.SetItem("CP864", "IBM864");
                        charsetAliases.SetItem("IBM-865", "IBM865");
                        charsetAliases.SetItem("CSIBM865", "IBM865");
                        charsetAliases.SetItem("CP865", "IBM865");
                        charsetAliases.SetItem("IBM865", "IBM865");
                        charsetAliases.SetItem("865", "IBM865");
                        charsetAliases.SetItem("IBM866", "IBM866");
                        charsetAliases.SetItem("866", "IBM866");
                        charsetAliases.SetItem("IBM-866", "IBM866");
                        charsetAliases.SetItem("CSIBM866", "IBM866");
                        charsetAliases.SetItem("CP866", "IBM866");
                        charsetAliases.SetItem("IBM868", "IBM868");
                        charsetAliases.SetItem("868", "IBM868");
                        charsetAliases.SetItem("CP868", "IBM868");
                        charsetAliases.SetItem("CSIBM868", "IBM868");
                        charsetAliases.SetItem("IBM-868", "IBM868");
                        charsetAliases.SetItem("CP-AR", "IBM868");
                        charsetAliases.SetItem("CP869", "IBM869");
                        charsetAliases.SetItem("IBM869", "IBM869");
                        charsetAliases.SetItem("869", "IBM869");
                        charsetAliases.SetItem("IBM-869", "IBM869");
                        charsetAliases.SetItem("CP-GR", "IBM869");
                        charsetAliases.SetItem("CSIBM869", "IBM869");
                        charsetAliases.SetItem("870", "IBM870");
                        charsetAliases.SetItem("CP870", "IBM870");
                        charsetAliases.SetItem("CSIBM870", "IBM870");
                        charsetAliases.SetItem("IBM-870", "IBM870");
                        charsetAliases.SetItem("IBM870", "IBM870");
                        charsetAliases.SetItem("EBCDIC-CP-ROECE", "IBM870");
                        charsetAliases.SetItem("EBCDIC-CP-YU", "IBM870");
                        charsetAliases.SetItem("IBM871", "IBM871");
                        charsetAliases.SetItem("871", "IBM871");
                        charsetAliases.SetItem("CP871", "IBM871");
                        charsetAliases.SetItem("EBCDIC-CP-IS", "IBM871");
                        charsetAliases.SetItem("CSIBM871", "IBM871");
                        charsetAliases.SetItem("IBM-871", "IBM871");
                        charsetAliases.SetItem("918", "IBM918");
                        charsetAliases.SetItem("IBM-918", "IBM918");
                        charsetAliases.SetItem("EBCDIC-CP-AR2", "IBM918");
                        charsetAliases.SetItem("CP918", "IBM918");
                        charsetAliases.SetItem("CSISO2022CN", "ISO-2022-CN");
                        charsetAliases.SetItem("ISO2022CN", "ISO-2022-CN");
                        charsetAliases.SetItem("CSJISENCODING", "ISO-2022-JP");
                        charsetAliases.SetItem("ISO2022JP", "ISO-2022-JP");
                        charsetAliases.SetItem("JIS_ENCODING", "ISO-2022-JP");
                        charsetAliases.SetItem("JIS", "ISO-2022-JP");
                        charsetAliases.SetItem("CSISO2022JP", "ISO-2022-JP");
                        charsetAliases.SetItem("CSISO2022JP2", "ISO-2022-JP-2");
                        charsetAliases.SetItem("ISO2022JP2", "ISO-2022-JP-2");
                        charsetAliases.SetItem("CSISO2022KR", "ISO-2022-KR");
                        charsetAliases.SetItem("ISO2022KR", "ISO-2022-KR");
                        charsetAliases.SetItem("819", "ISO-8859-1");
                        charsetAliases.SetItem("ISO8859-1", "ISO-8859-1");
                        charsetAliases.SetItem("L1", "ISO-8859-1");
                        charsetAliases.SetItem("ISO_8859-1:1987", "ISO-8859-1");
                        charsetAliases.SetItem("ISO_8859-1", "ISO-8859-1");
                        charsetAliases.SetItem("8859_1", "ISO-8859-1");
                        charsetAliases.SetItem("ISO-IR-100", "ISO-8859-1");
                        charsetAliases.SetItem("LATIN1", "ISO-8859-1");
                        charsetAliases.SetItem("CP819", "ISO-8859-1");
                        charsetAliases.SetItem("ISO8859_1", "ISO-8859-1");
                        charsetAliases.SetItem("IBM819", "ISO-8859-1");
                        charsetAliases.SetItem("ISO_8859_1", "ISO-8859-1");
                        charsetAliases.SetItem("IBM-819", "ISO-8859-1");
                        charsetAliases.SetItem("CSISOLATIN1", "ISO-8859-1");
                        charsetAliases.SetItem("ISO_8859-13", "ISO-8859-13");
                        charsetAliases.SetItem("ISO8859-13", "ISO-8859-13");
                        charsetAliases.SetItem("ISO8859_13", "ISO-8859-13");
                        charsetAliases.SetItem("8859_13", "ISO-8859-13");
                        charsetAliases.SetItem("ISO8859-15", "ISO-8859-15");
                        charsetAliases.SetItem("LATIN0", "ISO-8859-15");
                        charsetAliases.SetItem("ISO8859_15_FDIS", "ISO-8859-15");
                        charsetAliases.SetItem("ISO8859_15", "ISO-8859-15");
                        charsetAliases.SetItem("CP923", "ISO-8859-15");
                        charsetAliases.SetItem("8859_15", "ISO-8859-15");
                        charsetAliases.SetItem("L9", "ISO-8859-15");
                        charsetAliases.SetItem("ISO-8859-15", "ISO-8859-15");
                        charsetAliases.SetItem("IBM923", "ISO-8859-15");
                        charsetAliases.SetItem("CSISOLATIN9", "ISO-8859-15");
                        charsetAliases.SetItem("ISO_8859-15", "ISO-8859-15");
                        charsetAliases.SetItem("IBM-923", "ISO-8859-15");
                        charsetAliases.SetItem("CSISOLATIN0", "ISO-8859-15");
                        charsetAliases.SetItem("923", "ISO-8859-15");
                        charsetAliases.SetItem("LATIN9", "ISO-8859-15");
                        charsetAliases.SetItem("ISO8859-2", "ISO-8859-2");
                        charsetAliases.SetItem("IBM912", "ISO-8859-2");
                        charsetAliases.SetItem("L2", "ISO-8859-2");
                        charsetAliases.SetItem("ISO_8859-2", "ISO-8859-2");
                        charsetAliases.SetItem("8859_2", "ISO-8859-2");
                        charsetAliases.SetItem("CP912", "ISO-8859-2");
                        charsetAliases.SetItem("ISO_8859-2:1987", "ISO-8859-2");
                        charsetAliases.SetItem("ISO8859_2", "ISO-8859-2");
                        charsetAliases.SetItem("ISO-IR-101", "ISO-8859-2");
                        charsetAliases.SetItem("LATIN2", "ISO-8859-2");
                        charsetAliases.SetItem("912", "ISO-8859-2");
                        charsetAliases.SetItem("CSISOLATIN2", "ISO-8859-2");
                        charsetAliases.SetItem("IBM-912", "ISO-8859-2");
                        charsetAliases.SetItem("ISO8859-3", "ISO-8859-3");
                        charsetAliases.SetItem("IBM913", "ISO-8859-3");
                        charsetAliases.SetItem("8859_3", "ISO-8859-3");
                        charsetAliases.SetItem("L3", "ISO-8859-3");
                        charsetAliases.SetItem("CP913", "ISO-8859-3");
                        charsetAliases.SetItem("ISO_8859-3", "ISO-8859-3");
                        charsetAliases.SetItem("ISO8859_3", "ISO-8859-3");
                        charsetAliases.SetItem("LATIN3", "ISO-8859-3");
                        charsetAliases.SetItem("CSISOLATIN3", "ISO-8859-3");
                        charsetAliases.SetItem("913", "ISO-8859-3");
                        charsetAliases.SetItem("ISO_8859-3:1988", "ISO-8859-3");
                        charsetAliases.SetItem("IBM-913", "ISO-8859-3");
                        charsetAliases.SetItem("ISO-IR-109", "ISO-8859-3");
                        charsetAliases.SetItem("8859_4", "ISO-8859-4");
                        charsetAliases.SetItem("LATIN4", "ISO-8859-4");
                        charsetAliases.SetItem("L4", "ISO-8859-4");
                        charsetAliases.SetItem("CP914", "ISO-8859-4");
                        charsetAliases.SetItem("ISO_8859-4:1988", "ISO-8859-4");
                        charsetAliases.SetItem("IBM914", "ISO-8859-4");
                        charsetAliases.SetItem("ISO_8859-4", "ISO-8859-4");
                        charsetAliases.SetItem("ISO-IR-110", "ISO-8859-4");
                        charsetAliases.SetItem("ISO8859_4", "ISO-8859-4");
                        charsetAliases.SetItem("CSISOLATIN4", "ISO-8859-4");
                        charsetAliases.SetItem("ISO8859-4", "ISO-8859-4");
                        charsetAliases.SetItem("914", "ISO-8859-4");
                        charsetAliases.SetItem("IBM-914", "ISO-8859-4");
                        charsetAliases.SetItem("ISO_8859-5:1988", "ISO-8859-5");
                        charsetAliases.SetItem("CSISOLATINCYRILLIC", "ISO-8859-5");
                        charsetAliases.SetItem("ISO-IR-144", "ISO-8859-5");
                        charsetAliases.SetItem("ISO8859_5", "ISO-8859-5");
                        charsetAliases.SetItem("CP915", "ISO-8859-5");
                        charsetAliases.SetItem("8859_5", "ISO-8859-5");
                        charsetAliases.SetItem("IBM-915", "ISO-8859-5");
                        charsetAliases.SetItem("ISO_8859-5", "ISO-8859-5");
                        charsetAliases.SetItem("IBM915", "ISO-8859-5");
                        charsetAliases.SetItem("915", "ISO-8859-5");
                        charsetAliases.SetItem("CYRILLIC", "ISO-8859-5");
                        charsetAliases.SetItem("ISO8859-5", "ISO-8859-5");
                        charsetAliases.SetItem("ASMO-708", "ISO-8859-6");
                        charsetAliases.SetItem("8859_6", "ISO-8859-6");
                        charsetAliases.SetItem("ISO8859_6", "ISO-8859-6");
                        charsetAliases.SetItem("ISO_8859-6", "ISO-8859-6");
                        charsetAliases.SetItem("CSISOLATINARABIC", "ISO-8859-6");
                        charsetAliases.SetItem("IBM1089", "ISO-8859-6");
                        charsetAliases.SetItem("ARABIC", "ISO-8859-6");
                        charsetAliases.SetItem("IBM-1089", "ISO-8859-6");
                        charsetAliases.SetItem("1089", "ISO-8859-6");
                        charsetAliases.SetItem("ECMA-114", "ISO-8859-6");
                        charsetAliases.SetItem("ISO-IR-127", "ISO-8859-6");
                        charsetAliases.SetItem("ISO_8859-6:1987", "ISO-8859-6");
                        charsetAliases.SetItem("ISO8859-6", "ISO-8859-6");
                        charsetAliases.SetItem("CP1089", "ISO-8859-6");
                        charsetAliases.SetItem("GREEK", "ISO-8859-7");
                        charsetAliases.SetItem("8859_7", "ISO-8859-7");
                        charsetAliases.SetItem("GREEK8", "ISO-8859-7");
                        charsetAliases.SetItem("IBM813", "ISO-8859-7");
                        charsetAliases.SetItem("ISO_8859-7", "ISO-8859-7");
                        charsetAliases.SetItem("ISO8859_7", "ISO-8859-7");
                        charsetAliases.SetItem("ELOT_928", "ISO-8859-7");
                        charsetAliases.SetItem("CP813", "ISO-8859-7");
                        charsetAliases.SetItem("ISO_8859-7:1987", "ISO-8859-7");
                        charsetAliases.SetItem("SUN_EU_GREEK", "ISO-8859-7");
                        charsetAliases.SetItem("CSISOLATINGREEK", "ISO-8859-7");
                        charsetAliases.SetItem("ISO-IR-126", "ISO-8859-7");
                        charsetAliases.SetItem("813", "ISO-8859-7");
                        charsetAliases.SetItem("ISO8859-7", "ISO-8859-7");
                        charsetAliases.SetItem("ECMA-118", "ISO-8859-7");
                        charsetAliases.SetItem("IBM-813", "ISO-8859-7");
                        charsetAliases.SetItem("8859_8", "ISO-8859-8");
                        charsetAliases.SetItem("ISO_8859-8", "ISO-8859-8");
                        charsetAliases.SetItem("ISO_8859-8:1988", "ISO-8859-8");
                        charsetAliases.SetItem("CP916", "ISO-8859-8");
                        charsetAliases.SetItem("ISO-IR-138", "ISO-8859-8");
                        charsetAliases.SetItem("ISO8859-8", "ISO-8859-8");
                        charsetAliases.SetItem("HEBREW", "ISO-8859-8");
                        charsetAliases.SetItem("ISO8859_8", "ISO-8859-8");
                        charsetAliases.SetItem("IBM-916", "ISO-8859-8");
                        charsetAliases.SetItem("CSISOLATINHEBREW", "ISO-8859-8");
                        charsetAliases.SetItem("916", "ISO-8859-8");
                        charsetAliases.SetItem("IBM916", "ISO-8859-8");
                        charsetAliases.SetItem("IBM-920", "ISO-8859-9");
                        charsetAliases.SetItem("ISO_8859-9", "ISO-8859-9");
                        charsetAliases.SetItem("8859_9", "ISO-8859-9");
                        charsetAliases.SetItem("ISO_8859-9:1989", "ISO-8859-9");
                        charsetAliases.SetItem("IBM920", "ISO-8859-9");
                        charsetAliases.SetItem("LATIN5", "ISO-8859-9");
                        charsetAliases.SetItem("L5", "ISO-8859-9");
                        charsetAliases.SetItem("ISO8859_9", "ISO-8859-9");
                        charsetAliases.SetItem("CP920", "ISO-8859-9");
                        charsetAliases.SetItem("920", "ISO-8859-9");
                        charsetAliases.SetItem("ISO-IR-148", "ISO-8859-9");
                        charsetAliases.SetItem("ISO8859-9", "ISO-8859-9");
                        charsetAliases.SetItem("CSISOLATIN5", "ISO-8859-9");
                        charsetAliases.SetItem("JIS0201", "JIS_X0201");
                        charsetAliases.SetItem("CSHALFWIDTHKATAKANA", "JIS_X0201");
                        charsetAliases.SetItem("X0201", "JIS_X0201");
                        charsetAliases.SetItem("JIS_X0201", "JIS_X0201");
                        charsetAliases.SetItem("JIS0212", "EUC-JP");
                        charsetAliases.SetItem("ISO-IR-159", "EUC-JP");
                        charsetAliases.SetItem("X0212", "EUC-JP");
                        charsetAliases.SetItem("JIS_X0212-1990", "EUC-JP");
                        charsetAliases.SetItem("CSISO159JISX02121990", "EUC-JP");
                        charsetAliases.SetItem("KOI8_R", "KOI8-R");
                        charsetAliases.SetItem("KOI8", "KOI8-R");
                        charsetAliases.SetItem("CSKOI8R", "KOI8-R");
                        charsetAliases.SetItem("KOI8_U", "KOI8-U");
                        charsetAliases.SetItem("SHIFT_JIS", "Shift_JIS");
                        charsetAliases.SetItem("X-SJIS", "Shift_JIS");
                        charsetAliases.SetItem("SJIS", "Shift_JIS");
                        charsetAliases.SetItem("SHIFT-JIS", "Shift_JIS");
                        charsetAliases.SetItem("MS_KANJI", "Shift_JIS");
                        charsetAliases.SetItem("CSSHIFTJIS", "Shift_JIS");
                        charsetAliases.SetItem("TIS620", "TIS-620");
                        charsetAliases.SetItem("TIS620.2533", "TIS-620");
                        charsetAliases.SetItem("ANSI_X3.4-1968", "US-ASCII");
                        charsetAliases.SetItem("CP367", "US-ASCII");
                        charsetAliases.SetItem("CSASCII", "US-ASCII");
                        charsetAliases.SetItem("ISO-IR-6", "US-ASCII");
                        charsetAliases.SetItem("ASCII", "US-ASCII");
                        charsetAliases.SetItem("ISO_646.IRV:1983", "US-ASCII");
                        charsetAliases.SetItem("ANSI_X3.4-1986", "US-ASCII");
                        charsetAliases.SetItem("ASCII7", "US-ASCII");
                        charsetAliases.SetItem("DEFAULT", "US-ASCII");
                        charsetAliases.SetItem("ISO_646.IRV:1991", "US-ASCII");
                        charsetAliases.SetItem("ISO646-US", "US-ASCII");
                        charsetAliases.SetItem("IBM367", "US-ASCII");
                        charsetAliases.SetItem("646", "US-ASCII");
                        charsetAliases.SetItem("US", "US-ASCII");
                        charsetAliases.SetItem("UTF_16", "UTF-16");
                        charsetAliases.SetItem("UNICODE", "UTF-16");
                        charsetAliases.SetItem("UTF16", "UTF-16");
                        charsetAliases.SetItem("UNICODEBIG", "UTF-16");
                        charsetAliases.SetItem("X-UTF-16BE", "UTF-16BE");
                        charsetAliases.SetItem("UTF_16BE", "UTF-16BE");
                        charsetAliases.SetItem("ISO-10646-UCS-2", "UTF-16BE");
                        charsetAliases.SetItem("UNICODEBIGUNMARKED", "UTF-16BE");
                        charsetAliases.SetItem("UNICODELITTLEUNMARKED", "UTF-16LE");
                        charsetAliases.SetItem("UTF_16LE", "UTF-16LE");
                        charsetAliases.SetItem("X-UTF-16LE", "UTF-16LE");
                        charsetAliases.SetItem("UTF_32", "UTF-32");
                        charsetAliases.SetItem("UTF32", "UTF-32");
                        charsetAliases.SetItem("X-UTF-32BE", "UTF-32BE");
                        charsetAliases.SetItem("UTF_32BE", "UTF-32BE");
                        charsetAliases.SetItem("X-UTF-32LE", "UTF-32LE");
                        charsetAliases.SetItem("UTF_32LE", "UTF-32LE");
                        charsetAliases.SetItem("UNICODE-1-1-UTF-8", "UTF-8");
                        charsetAliases.SetItem("UTF8", "UTF-8");
                        charsetAliases.SetItem("CP1250", "windows-1250");
                        charsetAliases.SetItem("CP5346", "windows-1250");
                        charsetAliases.SetItem("CP5347", "windows-1251");
                        charsetAliases.SetItem("ANSI-1251", "windows-1251");
                        charsetAliases.SetItem("CP1251", "windows-1251");
                        charsetAliases.SetItem("CP5348", "windows-1252");
                        charsetAliases.SetItem("CP1252", "windows-1252");
                        charsetAliases.SetItem("CP1253", "windows-1253");
                        charsetAliases.SetItem("CP5349", "windows-1253");
                        charsetAliases.SetItem("CP1254", "windows-1254");
                        charsetAliases.SetItem("CP5350", "windows-1254");
                        charsetAliases.SetItem("CP1255", "windows-1255");
                        charsetAliases.SetItem("CP1256", "windows-1256");
                        charsetAliases.SetItem("CP1257", "windows-1257");
                        charsetAliases.SetItem("CP5353", "windows-1257");
                        charsetAliases.SetItem("CP1258", "windows-1258");
                        charsetAliases.SetItem("MS932", "windows-31j");
                        charsetAliases.SetItem("WINDOWS-932", "windows-31j");
                        charsetAliases.SetItem("CSWINDOWS31J", "windows-31j");
                        charsetAliases.SetItem("BIG5_HKSCS_2001", "x-Big5-HKSCS-2001");
                        charsetAliases.SetItem("BIG5-HKSCS-2001", "x-Big5-HKSCS-2001");
                        charsetAliases.SetItem("BIG5HK-2001", "x-Big5-HKSCS-2001");
                        charsetAliases.SetItem("BIG5-HKSCS:UNICODE3.0", "x-Big5-HKSCS-2001");
                        charsetAliases.SetItem("BIG5HKSCS-2001", "x-Big5-HKSCS-2001");
                        charsetAliases.SetItem("BIG5_SOLARIS", "x-Big5-Solaris");
                        charsetAliases.SetItem("EUC_JP_LINUX", "x-euc-jp-linux");
                        charsetAliases.SetItem("EUC-JP-LINUX", "x-euc-jp-linux");
                        charsetAliases.SetItem("EUCTW", "x-EUC-TW");
                        charsetAliases.SetItem("CNS11643", "x-EUC-TW");
                        charsetAliases.SetItem("EUC-TW", "x-EUC-TW");
                        charsetAliases.SetItem("EUC_TW", "x-EUC-TW");
                        charsetAliases.SetItem("EUCJP-OPEN", "x-eucJP-Open");
                        charsetAliases.SetItem("EUC_JP_SOLARIS", "x-eucJP-Open");
                        charsetAliases.SetItem("IBM1006", "x-IBM1006");
                        charsetAliases.SetItem("IBM-1006", "x-IBM1006");
                        charsetAliases.SetItem("1006", "x-IBM1006");
                        charsetAliases.SetItem("CP1006", "x-IBM1006");
                        charsetAliases.SetItem("IBM-1025", "x-IBM1025");
                        charsetAliases.SetItem("1025", "x-IBM1025");
                        charsetAliases.SetItem("CP1025", "x-IBM1025");
                        charsetAliases.SetItem("IBM1025", "x-IBM1025");
                        charsetAliases.SetItem("IBM1046", "x-IBM1046");
                        charsetAliases.SetItem("IBM-1046", "x-IBM1046");
                        charsetAliases.SetItem("1046", "x-IBM1046");
                        charsetAliases.SetItem("CP1046", "x-IBM1046");
                        charsetAliases.SetItem("IBM1097", "x-IBM1097");
                        charsetAliases.SetItem("IBM-1097", "x-IBM1097");
                        charsetAliases.SetItem("1097", "x-IBM1097");
                        charsetAliases.SetItem("CP1097", "x-IBM1097");
                        charsetAliases.SetItem("IBM-1098", "x-IBM1098");
                        charsetAliases.SetItem("1098", "x-IBM1098");
                        charsetAliases.SetItem("CP1098", "x-IBM1098");
                        charsetAliases.SetItem("IBM1098", "x-IBM1098");
                        charsetAliases.SetItem("IBM1112", "x-IBM1112");
                        charsetAliases.SetItem("IBM-1112", "x-IBM1112");
                        charsetAliases.SetItem("1112", "x-IBM1112");
                        charsetAliases.SetItem("CP1112", "x-IBM1112");
                        charsetAliases.SetItem("CP1122", "x-IBM1122");
                        charsetAliases.SetItem("IBM1122", "x-IBM1122");
                        charsetAliases.SetItem("IBM-1122", "x-IBM1122");
                        charsetAliases.SetItem("1122", "x-IBM1122");
                        charsetAliases.SetItem("IBM1123", "x-IBM1123");
                        charsetAliases.SetItem("IBM-1123", "x-IBM1123");
                        charsetAliases.SetItem("1123", "x-IBM1123");
                        charsetAliases.SetItem("CP1123", "x-IBM1123");
                        charsetAliases.SetItem("IBM-1124", "x-IBM1124");
                        charsetAliases.SetItem("1124", "x-IBM1124");
                        charsetAliases.SetItem("CP1124", "x-IBM1124");
                        charsetAliases.SetItem("IBM1124", "x-IBM1124");
                        charsetAliases.SetItem("CP1166", "x-IBM1166");
                        charsetAliases.SetItem("IBM1166", "x-IBM1166");
                        charsetAliases.SetItem("IBM-1166", "x-IBM1166");
                        charsetAliases.SetItem("1166", "x-IBM1166");
                        charsetAliases.SetItem("CP1364", "x-IBM1364");
                        charsetAliases.SetItem("IBM1364", "x-IBM1364");
                        charsetAliases.SetItem("IBM-1364", "x-IBM1364");
                        charsetAliases.SetItem("1364", "x-IBM1364");
                        charsetAliases.SetItem("CP1381", "x-IBM1381");
                        charsetAliases.SetItem("IBM-1381", "x-IBM1381");
                        charsetAliases.SetItem("1381", "x-IBM1381");
                        charsetAliases.SetItem("IBM1381", "x-IBM1381");
                        charsetAliases.SetItem("IBM1383", "x-IBM1383");
                        charsetAliases.SetItem("IBM-1383", "x-IBM1383");
                        charsetAliases.SetItem("1383", "x-IBM1383");
                        charsetAliases.SetItem("CP1383", "x-IBM1383");
                        charsetAliases.SetItem("CP300", "x-IBM300");
                        charsetAliases.SetItem("IBM300", "x-IBM300");
                        charsetAliases.SetItem("300", "x-IBM300");
                        charsetAliases.SetItem("IBM-300", "x-IBM300");
                        charsetAliases.SetItem("33722", "x-IBM33722");
                        charsetAliases.SetItem("IBM-33722", "x-IBM33722");
                        charsetAliases.SetItem("CP33722", "x-IBM33722");
                        charsetAliases.SetItem("IBM33722", "x-IBM33722");
                        charsetAliases.SetItem("IBM-5050", "x-IBM33722");
                        charsetAliases.SetItem("IBM-33722_VASCII_VPUA", "x-IBM33722");
                        charsetAliases.SetItem("CP737", "ibm737");
                        charsetAliases.SetItem("IBM737", "ibm737");
                        charsetAliases.SetItem("737", "ibm737");
                        charsetAliases.SetItem("IBM-737", "ibm737");
                        charsetAliases.SetItem("IBM833", "x-IBM833");
                        charsetAliases.SetItem("CP833", "x-IBM833");
                        charsetAliases.SetItem("IBM-833", "x-IBM833");
                        charsetAliases.SetItem("IBM834", "x-IBM834");
                        charsetAliases.SetItem("834", "x-IBM834");
                        charsetAliases.SetItem("CP834", "x-IBM834");
                        charsetAliases.SetItem("IBM-834", "x-IBM834");
                        charsetAliases.SetItem("IBM856", "x-IBM856");
                        charsetAliases.SetItem("856", "x-IBM856");
                        charsetAliases.SetItem("CP856", "x-IBM856");
                        charsetAliases.SetItem("IBM-856", "x-IBM856");
                        charsetAliases.SetItem("IBM-874", "x-IBM874");
                        charsetAliases.SetItem("IBM874", "x-IBM874");
                        charsetAliases.SetItem("874", "x-IBM874");
                        charsetAliases.SetItem("CP874", "x-IBM874");
                        charsetAliases.SetItem("IBM-875", "x-IBM875");
                        charsetAliases.SetItem("IBM875", "x-IBM875");
                        charsetAliases.SetItem("875", "x-IBM875");
                        charsetAliases.SetItem("CP875", "x-IBM875");
                        charsetAliases.SetItem("IBM921", "x-IBM921");
                        charsetAliases.SetItem("921", "x-IBM921");
                        charsetAliases.SetItem("IBM-921", "x-IBM921");
                        charsetAliases.SetItem("CP921", "x-IBM921");
                        charsetAliases.SetItem("IBM922", "x-IBM922");
                        charsetAliases.SetItem("922", "x-IBM922");
                        charsetAliases.SetItem("CP922", "x-IBM922");
                        charsetAliases.SetItem("IBM-922", "x-IBM922");
                        charsetAliases.SetItem("IBM-930", "x-IBM930");
                        charsetAliases.SetItem("IBM930", "x-IBM930");
                        charsetAliases.SetItem("930", "x-IBM930");
                        charsetAliases.SetItem("CP930", "x-IBM930");
                        charsetAliases.SetItem("IBM933", "x-IBM933");
                        charsetAliases.SetItem("933", "x-IBM933");
                        charsetAliases.SetItem("CP933", "x-IBM933");
                        charsetAliases.SetItem("IBM-933", "x-IBM933");
                        charsetAliases.SetItem("CP935", "x-IBM935");
                        charsetAliases.SetItem("IBM935", "x-IBM935");
                        charsetAliases.SetItem("935", "x-IBM935");
                        charsetAliases.SetItem("IBM-935", "x-IBM935");
                        charsetAliases.SetItem("IBM-937", "x-IBM937");
                        charsetAliases.SetItem("IBM937", "x-IBM937");
                        charsetAliases.SetItem("937", "x-IBM937");
                        charsetAliases.SetItem("CP937", "x-IBM937");
                        charsetAliases.SetItem("IBM-939", "x-IBM939");
                        charsetAliases.SetItem("CP939", "x-IBM939");
                        charsetAliases.SetItem("IBM939", "x-IBM939");
                        charsetAliases.SetItem("939", "x-IBM939");
                        charsetAliases.SetItem("IBM-942", "x-IBM942");
                        charsetAliases.SetItem("CP942", "x-IBM942");
                        charsetAliases.SetItem("IBM942", "x-IBM942");
                        charsetAliases.SetItem("942", "x-IBM942");
                        charsetAliases.SetItem("IBM942C", "x-IBM942C");
                        charsetAliases.SetItem("CP942C", "x-IBM942C");
                        charsetAliases.SetItem("IBM-942C", "x-IBM942C");
                        charsetAliases.SetItem("942C", "x-IBM942C");
                        charsetAliases.SetItem("IBM943", "x-IBM943");
                        charsetAliases.SetItem("943", "x-IBM943");
                        charsetAliases.SetItem("IBM-943", "x-IBM943");
                        charsetAliases.SetItem("CP943", "x-IBM943");
                        charsetAliases.SetItem("943C", "x-IBM943C");
                        charsetAliases.SetItem("CP943C", "x-IBM943C");
                        charsetAliases.SetItem("IBM943C", "x-IBM943C");
                        charsetAliases.SetItem("IBM-943C", "x-IBM943C");
                        charsetAliases.SetItem("IBM-948", "x-IBM948");
                        charsetAliases.SetItem("IBM948", "x-IBM948");
                        charsetAliases.SetItem("948", "x-IBM948");
                        charsetAliases.SetItem("CP948", "x-IBM948");
                        charsetAliases.SetItem("IBM-949", "x-IBM949");
                        charsetAliases.SetItem("IBM949", "x-IBM949");
                        charsetAliases.SetItem("949", "x-IBM949");
                        charsetAliases.SetItem("CP949", "x-IBM949");
                        charsetAliases.SetItem("IBM949C", "x-IBM949C");
                        charsetAliases.SetItem("IBM-949C", "x-IBM949C");
                        charsetAliases.SetItem("CP949C", "x-IBM949C");
                        charsetAliases.SetItem("949C", "x-IBM949C");
                        charsetAliases.SetItem("CP950", "x-IBM950");
                        charsetAliases.SetItem("IBM950", "x-IBM950");
                        charsetAliases.SetItem("950", "x-IBM950");
                        charsetAliases.SetItem("IBM-950", "x-IBM950");
                        charsetAliases.SetItem("IBM-964", "x-IBM964");
                        charsetAliases.SetItem("CP964", "x-IBM964");
                        charsetAliases.SetItem("IBM964", "x-IBM964");
                        charsetAliases.SetItem("964", "x-IBM964");
                        charsetAliases.SetItem("IBM970", "x-IBM970");
                        charsetAliases.SetItem("IBM-EUCKR", "x-IBM970");
                        charsetAliases.SetItem("970", "x-IBM970");
                        charsetAliases.SetItem("CP970", "x-IBM970");
                        charsetAliases.SetItem("IBM-970", "x-IBM970");
                        charsetAliases.SetItem("ISCII91", "x-ISCII91");
                        charsetAliases.SetItem("ISO-IR-153", "x-ISCII91");
                        charsetAliases.SetItem("ISCII", "x-ISCII91");
                        charsetAliases.SetItem("ST_SEV_358-88", "x-ISCII91");
                        charsetAliases.SetItem("CSISO153GOST1976874", "x-ISCII91");
                        charsetAliases.SetItem("ISO2022CN_CNS", "x-ISO-2022-CN-CNS");
                        charsetAliases.SetItem("ISO-2022-CN-CNS", "x-ISO-2022-CN-CNS");
                        charsetAliases.SetItem("ISO2022CN_GB", "x-ISO-2022-CN-GB");
                        charsetAliases.SetItem("ISO-2022-CN-GB", "x-ISO-2022-CN-GB");
                        charsetAliases.SetItem("ISO-8859-11", "x-iso-8859-11");
                        charsetAliases.SetItem("ISO8859_11", "x-iso-8859-11");
                        charsetAliases.SetItem("JIS0208", "EUC-JP");
                        charsetAliases.SetItem("JIS_C6226-1983", "EUC-JP");
                        charsetAliases.SetItem("ISO-IR-87", "EUC-JP");
                        charsetAliases.SetItem("X0208", "EUC-JP");
                        charsetAliases.SetItem("JIS_X0208-1983", "EUC-JP");
                        charsetAliases.SetItem("CSISO87JISX0208", "EUC-JP");
                        charsetAliases.SetItem("JISAUTODETECT", "x-JISAutoDetect");
                        charsetAliases.SetItem("MS1361", "Johab");
                        charsetAliases.SetItem("KSC5601_1992", "Johab");
                        charsetAliases.SetItem("KSC5601-1992", "Johab");
                        charsetAliases.SetItem("MACARABIC", "x-mac-arabic");
                        charsetAliases.SetItem("MACCENTRALEUROPE", "x-mac-ce");
                        charsetAliases.SetItem("MACCROATIAN", "x-mac-croatian");
                        charsetAliases.SetItem("MACCYRILLIC", "x-mac-cyrillic");
                        charsetAliases.SetItem("MACDINGBAT", "x-mac-dingbat");
                        charsetAliases.SetItem("MACGREEK", "x-mac-greek");
                        charsetAliases.SetItem("MACHEBREW", "x-mac-hebrew");
                        charsetAliases.SetItem("MACICELAND", "x-mac-icelandic");
                        charsetAliases.SetItem("MACROMAN", "x-mac-roman");
                        charsetAliases.SetItem("MACROMANIA", "x-mac-romanian");
                        charsetAliases.SetItem("MACSYMBOL", "x-mac-symbol");
                        charsetAliases.SetItem("MACTHAI", "x-mac-thai");
                        charsetAliases.SetItem("MACTURKISH", "x-mac-turkish");
                        charsetAliases.SetItem("MACUKRAINE", "x-mac-ukrainian");
                        charsetAliases.SetItem("MS950_HKSCS", "x-MS950-HKSCS");
                        charsetAliases.SetItem("MS950_HKSCS_XP", "x-MS950-HKSCS-XP");
                        charsetAliases.SetItem("MS936", "x-mswin-936");
                        charsetAliases.SetItem("MS_936", "x-mswin-936");
                        charsetAliases.SetItem("PCK", "x-PCK");
                        charsetAliases.SetItem("UNICODELITTLE", "x-UTF-16LE-BOM");
                        charsetAliases.SetItem("UTF_32BE_BOM", "X-UTF-32BE-BOM");
                        charsetAliases.SetItem("UTF-32BE-BOM", "X-UTF-32BE-BOM");
                        charsetAliases.SetItem("UTF_32LE_BOM", "X-UTF-32LE-BOM");
                        charsetAliases.SetItem("UTF-32LE-BOM", "X-UTF-32LE-BOM");
                        charsetAliases.SetItem("CP50220", "iso-2022-jp");
                        charsetAliases.SetItem("MS50220", "iso-2022-jp");
                        charsetAliases.SetItem("CP50221", "csISO2022JP");
                        charsetAliases.SetItem("MS50221", "csISO2022JP");
                        charsetAliases.SetItem("MS-874", "windows-874");
                        charsetAliases.SetItem("MS874", "windows-874");
                        charsetAliases.SetItem("WINDOWS949", "ks_c_5601-1987");
                        charsetAliases.SetItem("MS949", "ks_c_5601-1987");
                        charsetAliases.SetItem("WINDOWS-949", "ks_c_5601-1987");
                        charsetAliases.SetItem("MS_949", "ks_c_5601-1987");
                        charsetAliases.SetItem("MS950", "big5");
                        charsetAliases.SetItem("WINDOWS-950", "big5");
                        charsetAliases.SetItem("WINDOWS-ISO2022JP", "x-windows-iso2022jp");
                        // The flag is set only after all entries are added. The unlocked check at
                        // the top of the method reads it.
                        Utilities.charsetAliasesLoaded = true;
                    }
                }
                finally
                {
                    if (l)
                        Monitor.Exit((Object)ab);
                }
            }
            // Map keys are upper case, so the lookup uses the upper-cased input while the fallback
            // returns d untouched.
            u=Utilities.ToUpperInvariantCulture(d);
            w = Utilities.charsetAliases.ContainsKey((Object)u) ? Utilities.charsetAliases.GetItem(u) : d;
            return w;
        }
        /// <summary>
        /// Expands ${name} placeholders from map l. The state w is 0 while copying text and 1 after
        /// '$'; '{' sets 3, which becomes 2 in the same step; 2 collects the name; and '}' sets 4,
        /// which performs the lookup at once. Names are lower-cased first, so map keys must be
        /// lower case. A missing key, a second '$' inside a placeholder, an unmatched '}' or an
        /// unfinished placeholder throws DetailedException. Example: "Hi ${Name}!" with name=Bob
        /// gives "Hi Bob!". Null or empty gives "".
        /// </summary>
        public static String ReplaceVariables(String d, PropertyMap l)
        {
            Char u;
            Int32 w;Boolean aa;
            TextBuilder ab, ac;Int32 ad;String ae;
            if (Utilities.IsNullOrEmpty(d))
                return "";
            u = '\0';
            w = 0;
            aa = false;
            ab = new TextBuilder();
            ac = new TextBuilder();
            for (ad = 0; ad < d.Length; ad++)
            {
                u = d[ad];
                switch (u)
                {
                    case '$':
                        if (w != 0)
                            throw new DetailedException("Utilities.ReplaceVariables", "Parsing error, Index:" + ad + ".");
                        w = 1;
                        break;
                    case '{':
                        if (w == 1)
                        {
                            aa = true;
                            w = 3;
                        }
                        break;
                    case '}':
                        if (!aa)
                            throw new DetailedException("Utilities.ReplaceVariables", "Parsing error, Index:" + ad + ".");
                        if (w == 2)
                        {
                            aa = false;
                            w = 4;
                        }
                        break;
                    case ' ':
                        if (w == 2 && !aa)
                            w = 3;
                        break;
                }
                // The '$', '{' and '}' of a placeholder are never copied, because w is not 0 when
                // the copy step runs for them.
                if (w == 0)
                    ac.uS(u);
                else if (w == 2)
                    ab.uS(u);
                else if (w == 3)
                    w = 2;
                else if (w == 4)
                {
                    ae = Utilities.ToLowerInvariant(ab.ToString());
                    if (!l.ContainsKey((Object)ae))
                        throw new DetailedException("Utilities.ReplaceVariables", "Parsing error. The '" + ae + "' variable is not found.");
                    // The value is inserted as is and not scanned again, so a value containing
                    // ${...} stays literal.
                    ac.uS(l.GetValue((Object)ae));
                    ab.U(0);
                    w = 0;
                }
            }
            if (w == 2 || w == 3)
                throw new DetailedException("Utilities.ReplaceVariables", "Parsing error.");
            if (aa)
                throw new DetailedException("Utilities.ReplaceVariables", "Parsing error.");
            return ac.ToString();
        }
        /// <summary>
        /// Returns the scheme of an absolute URI, such as "http" or "file". Relative or invalid
        /// text makes the Uri constructor throw, which is turned into null. A Windows drive path
        /// such as C:\x parses as a file URI and gives "file".
        /// </summary>
        public static String GetUriScheme(String d)
        {
            try
            {
                return (new Uri(d)).Scheme;
            }
            catch(Exception){}
            return null;
        }
        /// <summary>
        /// Resolves a name to a path by trying, in order: null, empty, rooted or http(s) input is
        /// returned unchanged; MapServerPath is tried next; then the name under the current
        /// directory, when l is set and that file exists, or when that location is a directory;
        /// otherwise the name next to the executing assembly. Any exception gives null.
        /// </summary>
        public static String ResolvePath(String d, Boolean l)
        {
            String u,w,aa;
            try
            {
                if (Utilities.IsNullOrEmpty(d))
                    return d;
                if (Utilities.IsPathRooted(d))
                    return d;
                u = Utilities.GetUriScheme(d);
                // StartsWithOption returns false for a null scheme, so text without a scheme falls
                // through, and "https" also starts with "http".
                if (Utilities.StartsWithOption(u, "http", true))
                    return d;
                w = Utilities.MapServerPath(d);
                if (w != null)
                    return w;
                aa = Utilities.CombinePath(Directory.GetCurrentDirectory(), d);
                if (l && Utilities.FileExists(aa))
                    return aa;
                if (IsDirectory(aa))
                    return aa;
                // The last fallback is the assembly's folder, returned whether or not the file
                // exists there.
                return (Path.Combine(
                        System.IO.Directory.GetParent(
                            System.Reflection.Assembly.GetExecutingAssembly().Location
                        ).ToString(), d)
                    );
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Calls the web host's Server.MapPath through reflection only. It finds a loaded assembly
        /// whose name starts with "System.Web", builds an assembly-qualified HttpContext name from
        /// that assembly's public key token and the runtime's major.minor version, and reads
        /// HttpContext.Current.Server. Returns null when no such assembly is loaded, when there is
        /// no current context, or when anything throws. Returns d itself when the type cannot be
        /// resolved.
        /// </summary>
        public static String MapServerPath(String d)
        {
            System.Reflection.Assembly l;System.Reflection.Assembly[] u;Int32 w;Byte[] aa;
            System.Text.StringBuilder ab;String ac;System.Type ad;
            System.Reflection.PropertyInfo ae;Object af;System.Type ag;System.Reflection.PropertyInfo ah;Object ai;
            System.Reflection.MethodInfo aj;Object ak;
            try
            {
                l = null;
                u = System.AppDomain.CurrentDomain.GetAssemblies();
                for(w = 0; w < u.Length; w++)
                {
                    // The loop does not break, so the last loaded assembly whose name starts with
                    // System.Web is the one used.
                    if(u[w].FullName.StartsWith("System.Web"))
                        l = u[w];
                }
                if(l == null)
                    return null;
                aa = l.GetName().GetPublicKeyToken();
                ab = new System.Text.StringBuilder();
                // Each token byte becomes two lower-case hex digits, the form the
                // assembly-qualified name uses.
                for(w = 0; w < aa.Length; w++)
                    ab.Append(aa[w].ToString("x2"));
                ac = "System.Web.HttpContext, System.Web, Version=" +
                Environment.Version.Major + "." + Environment.Version.Minor +
                ".0.0, Culture=neutral, PublicKeyToken=" +ab.ToString();
                ad = System.Type.GetType(ac);
                if(ad == null)
                    return d;
                ae = ad.GetProperty("Current");af = ae.GetValue(null, null);
                if(af == null)
                    return null;
                ag = af.GetType();
                if(ag == null)
                    return null;
                ah = ag.GetProperty("Server");
                if(ah == null)
                    return null;
                ai = ah.GetValue(af, null);
                if(ai == null)
                    return null;
                ag = ai.GetType();
                aj = ag.GetMethod("MapPath");
                // A bare name with no '/' or '\' is looked up under ~/app_data/.
                if(!d.Contains("/")&&!d.Contains("\\"))
                    d = "~/app_data/" + d;
                try
                {
                    ak = aj.Invoke(ai, new Object[] { d });
                    return ak as String;
                }catch(Exception am)
                {
                    // Invoke wraps the target's exception in TargetInvocationException, so the
                    // inner one is rethrown, and the outer catch then turns either into null.
                    if(am.InnerException!=null)
                        throw am.InnerException;
                    throw;
                }
            }
            catch(Exception)
            {
                return null;
            }
        }
        public static String NormalizePathSeparators(String d)
        {
            String l;Int32 u,w;
            TextBuilder aa;Char ab,ac;
            if(Utilities.IsNullOrEmpty(d))
                return d;
            if (!d.Contains("/") && !d.Contains("\\"))
                return d;
            // w > 0 requires at least one character before "://", so a string that begins with it
            // is treated as a plain path.
            l=null;u=0;w=d.IndexOf("://");
            if(w > 0)
            {
                u=w + 3;
                l=StringSlicer.g(d,0,u);
                if(!Utilities.EqualsIgnoreCase("file://",l))
                    return d;
            }
            aa=new TextBuilder(d.Length);
            if(l!=null)
                aa.uS(l);
            if(FileHandle.GetDirectorySeparator().Equals("\\"))
                ab='\\';
            else
                ab='/';
            for(; u<d.Length; u++)
            {
                ac = d[u];
                if((ac=='/'||ac=='\\')&&ac!=ab)
                    aa.uS(ab);
                else
                    aa.uS(ac);
            }
            return aa.ToString();
        }
        /// <summary>
        /// Resolves d through PathResolver.ResolvePath. When the result starts with '~', it is
        /// mapped with MapServerPath, and the resolved text is kept if mapping returns null. Null
        /// or empty input is returned as is.
        /// </summary>
        public static String ResolveVirtualPath(String d)
        {
            String l, u;
            if(d==null||d.Length <= 0)
                u=d;
            else
            {
                d=PathResolver.ResolvePath(d);
                if(d[0]=='~')
                {
                    l=Utilities.MapServerPath(d);
                    if(l!=null)
                        d=l;
                }
            u=d;
            }
            return u;
        }
        /// <summary>
        /// Activator.CreateInstance needs a public parameterless constructor and throws
        /// MissingMethodException without one.
        /// </summary>
        public static Object CreateInstance(System.Type d)
        {
            Object l=Activator.CreateInstance(d);return l;}
        /**
         * Returns a time-sensitive 64 bit number in the Snowflake ID layout.
         *
         * @param datacenter the data center ID (between 0 and 31).
         * @param worker the worker ID (between 0 and 31).
         * @return the time-sensitive 64 bit number.
         */
        public static Int64 NextSnowflakeId(Int32 d, Int32 l)
        {
            // Builds a 64-bit ID from, high to low: milliseconds since a fixed epoch shifted left
            // 22, the datacenter id d in 5 bits at shift 17, the worker id l in 5 bits at shift
            // 12, and a 12-bit sequence. Example: d = 1, l = 2 and sequence 3 give low bits 131072
            // + 8192 + 3 = 139267. The shared timestamp and sequence are read and written only
            // under snowflakeLock.
            Int64 u;Int64 aa;
            if (d< 0 || d > 31)
                throw new DetailedException("snowflake", "The datacenter id must between 0 and 31.");
            if (l< 0 || l > 31)
                throw new DetailedException("snowflake", "The worker id must between 0 and 31.");
            u=SystemUtil.GetUnixTimeMilliseconds();
            lock (Utilities.snowflakeLock)
            {
                // If the clock moved backwards, the last timestamp is reused. When its sequence is
                // already full, the time is moved one millisecond ahead instead.
                if (u< Utilities.lastTimestamp)
                {
                    u = Utilities.lastTimestamp;
                    if (Utilities.sequence >= 4095)
                        u++;
                }

                // Within one millisecond the sequence counts up to 4095. The next request resets
                // it and busy-waits until the clock shows a different millisecond.
                if (u == Utilities.lastTimestamp)
                {
                    Utilities.sequence++;
                    if (Utilities.sequence > 4095)
                    {
                        Utilities.sequence = 0;
                        while (u== Utilities.lastTimestamp)
                            u =SystemUtil.GetUnixTimeMilliseconds();
                    }
                }
                else
                    Utilities.sequence = 0;
                Utilities.lastTimestamp = u;
                // 1546214400000 is the fixed offset subtracted from Unix milliseconds. d and l
                // were range-checked above, so their shifted bits stay inside their 5-bit fields.
                aa = (u - 1546214400000L) << 22 | (Int64)d << 17 | (Int64)l << 12 | (Int64)Utilities.sequence;
            }
            return aa;}
        /// <summary>
        /// Parameterless constructor; every field and method is static, so an instance holds no
        /// state of its own.
        /// </summary>
        public Utilities(){}
        /// <summary>
        /// The process line terminator, used by the CSV helpers both to decide on quoting and to
        /// end rows; it is a writable public field.
        /// </summary>
        public static String NewLine = Environment.NewLine;
        /// <summary>
        /// Pattern text with a quoted literal T, three fraction digits and a zzzz offset.
        /// </summary>
        public static String IsoDateTimeFormat = "yyyy-MM-dd'T'HH:mm:ss.fffzzzz";
        /// <summary>
        /// Parallel to SizeMultipliers, which gives the factor at the same index, so the two arrays
        /// must keep the same length and order.
        /// </summary>
        private static String[] SizeSuffixes = new[] { "k", "kb", "m", "mb", "g", "gb" };
        /// <summary>
        /// The largest factor, 1024^3 = 1073741824, still fits in Int32.
        /// </summary>
        private static Int32[] SizeMultipliers = new[] { 1024, 1024, 1024 * 1024, 1024 * 1024, 1024 * 1024 *
                1024, 1024 * 1024 * 1024 };
        /// <summary>
        /// Culture used by ParseDoubleInvariant, EqualsInvariant, ToLowerInvariantCulture and
        /// ToUpperInvariantCulture. It is public and writable, so changing it affects all of them.
        /// </summary>
        public static CultureInfo Culture = CultureInfo.InvariantCulture;
        /// <summary>
        /// Filled once by NormalizeCharsetName, which also locks on this object.
        /// </summary>
        private static TypedHashtable<String, String> charsetAliases = new TypedHashtable<String, String>();
        private static Boolean charsetAliasesLoaded = false;
        /// <summary>
        /// Built by EncodeHtmlCore on first use.
        /// </summary>
        private static PropertyMap htmlEntities = null;
        /// <summary>
        /// Indexed by nibble value 0-15 in EncodeHexInto.
        /// </summary>
        private static readonly Char[] LowerHexDigits = new Char[]
        {
                '0', '1', '2', '3', '4', '5', '6', '7',
                '8', '9', 'a', 'b', 'c', 'd', 'e', 'f'
        };
        private static readonly Char[] UpperHexDigits = new Char[]
                {
                '0', '1', '2', '3', '4', '5', '6', '7',
                '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'
        };
        /// <summary>
        /// Guards lastTimestamp and sequence in NextSnowflakeId.
        /// </summary>
        private static Object snowflakeLock = new Object();
        /// <summary>
        /// Millisecond timestamp of the last ID issued.
        /// </summary>
        private static Int64 lastTimestamp = 0;
        /// <summary>
        /// Counter within one millisecond, from 0 to 4095.
        /// </summary>
        private static Int32 sequence = 0;
    }
}
