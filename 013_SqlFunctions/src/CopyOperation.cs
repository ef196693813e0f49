/*
 * Copies a single file, a whole directory, or the files in a directory that match a wildcard mask,
 * through a file store taken from the request context. Build reads the inputs, checks them and
 * stores them in instance fields. It then picks one of two paths. A source that exists as a file
 * goes to CopySingleFile. A directory or a wildcard source goes to CopyDirectoryTree, which walks
 * the entries and calls CopySingleFile for every file that matches the mask. Both helpers read the
 * fields that Build set, and they publish "source"/"destination" aliases and feed entries through
 * the stored editor.
 */
namespace SqlFunctions
{
    using SqlFunctions;
    
    internal class CopyOperation : IQueryBuilder
    {
        public string GetName()
        {
            // Returns an XML descriptor of the operation's inputs and outputs, not a bare name.
            string a = "<mirorel:info desc=\'Copies a file or directory to the path specified.\'><ns prefix=\'file\' name=\'http://www.fileops.example/ns?FileOps/2.0\'/><input name=force desc=\'If force is set to true, the operation will create missing directories.\' values=\'true,false\' def=\'true\'/><input name=source desc=\'The name of the file to be copied.\' required=true/><input name=destination desc=\'The name of the file after copying.\' required=true/><input name=mask desc=\'The pattern that will be used to select the entries to be copied.\' default=\'*\'/><input name=recurse desc=\'Recursively copy files and directories. In this case the destination is assumed to be a directory.\' values=\'false,true\' defaul=\'false\'/><output name=source desc=\'The full path of the source file.\'/><output name=destination desc=\'The full path of the destination file.\'/></mirorel:info>";
            return a;
        }
        public void Build(ISchemaEditor a)
        {
            // Kept because the copy helpers publish aliases and feed entries through this editor,
            // not through a parameter.
            context = a;
            // Reset on every call, because the fields outlive a Build call and a directory copy
            // must not inherit true from an earlier single-file copy.
            this.sourceIsFile = false;
            forceDirectories = ValueParser.ParseBool(a.GetMetadataValue("force"));
            this.recurse = ValueParser.ParseBool(a.GetMetadataValue("recurse"));
            string b;
            string e;
            try
            {
                // Both paths are resolved as templates and then encoded and decoded as UTF-8. Any
                // failure in either step becomes a "file:copy" DetailedException carrying the
                // original message.
                b = FileOpsHelper.RoundTripEncoding(a.ResolveTemplate(a.GetMetadataValue("source")), "utf-8");
                e = FileOpsHelper.RoundTripEncoding(a.ResolveTemplate(a.GetMetadataValue("destination")), "utf-8");
            }
            catch (System.Exception f)
            {
                throw new DetailedException("file:copy", FileOpsHelper.GetErrorMessage(f));
            }
            this.sourceMask = a.GetMetadataValue("mask");
            // Stored in fileService so that CopySingleFile and CopyDirectoryTree use the same
            // store as the checks below.
            IFileStore g = (FileStreamOpener)(a.GetContextValue("file.service"));
            fileService = g;
            bool q = !b.Equals(e);
            if (!q)
            {
                FileOpsHelper.ThrowError("The source path must be different from the destination.");
            }
            // A source containing '*' or '?' is a wildcard source. Its mask comes from the path,
            // so a separate mask input must be absent or "*".
            q = (b.IndexOf('*') == -1 && b.IndexOf('?') == -1);
            if (!q)
            {
                q = this.sourceMask != null && !this.sourceMask.Equals("*");
                if (!q)
                {
                    sourcePath = b;
                    string l = sourcePath;
                    int m = l.LastIndexOf(FileHandle.GetDirectorySeparator());
                    q = m == -1;
                    if (!q)
                    {
                        sourcePath = StringSlicer.Slice(l, 0, m);
                    }
                    try
                    {
                        // The mask used for matching becomes whatever the file store's ReadAllText
                        // returns for the full wildcard path.
                        this.sourceMask = g.ReadAllText(b);
                    }
                    catch (System.IO.IOException n)
                    {
                        throw new DetailedException("file:copy", "Could not get source mask");
                    }
                }
                else
                {
                    FileOpsHelper.ThrowError("Mask cannot be repeated both as part of the source path and as an input attribute.");
                }
            }
            else
            {
                sourcePath = b;
                try
                {
                    // A missing source throws an IOException so that the catch below reports it in
                    // the same way as a lookup failure.
                    q = !g.Exists(sourcePath, "");
                    if (!q)
                    {
                        // Only entry type "file" marks a single-file copy. Any other existing
                        // entry is treated as a directory.
                        q = !g.GetEntryType(sourcePath, "").Equals("file");
                        if (!q)
                        {
                            this.sourceIsFile = true;
                        }
                    }
                    else
                    {
                        throw new System.IO.IOException();
                    }
                }
                catch (System.IO.IOException aa)
                {
                    FileOpsHelper.ThrowError("The source \""+(sourcePath)+"\" specified in file copy does not exist.");
                }
            }
            q = !this.sourceIsFile;
            if (!q)
            {
                // The destination's parent must exist or be creatable. "out/a.txt" checks "out",
                // while a destination with no separator checks itself.
                string o = e;
                int m = o.LastIndexOf(FileHandle.GetDirectorySeparator());
                q = m == -1;
                if (!q)
                {
                    o = StringSlicer.Slice(o, 0, m);
                }
                try
                {
                    q = g.Exists(o, "");
                    if (!q)
                    {
                        q = !forceDirectories;
                        if (!q)
                        {
                            g.MakeDirectory(o, "f");
                        }
                        else
                        {
                            FileOpsHelper.ThrowError("The destination directory \""+(o)+"\" does not exist.");
                        }
                    }
                    CopySingleFile(sourcePath, e);
                }
                catch (System.IO.IOException ab)
                {
                    // ThrowError rethrows a DetailedException unchanged. Any other IOException is
                    // replaced by the message built here.
                    System.IO.IOException ac = ab;
                    FileOpsHelper.ThrowError(ac, "Unable to copy file \""+(sourcePath)+"\" to \""+(e)+"\". Error: "+FileOpsHelper.GetErrorMessage(ab)+".");
                }
            }
            else
            {
                try
                {
                    // Stops a directory or wildcard copy whose destination is an existing file.
                    // The entry type is queried before existence, and the check fails only when
                    // both say file.
                    q = !g.GetEntryType(e, "").Equals("file") || !g.Exists(e, "");
                    if (!q)
                    {
                        FileOpsHelper.ThrowError("The source specfied can be one or more files which cannot be copied to a single file.");
                    }
                    // The destination is treated as a directory. When it is missing, it is created
                    // only if force is set.
                    q = g.Exists(e, "");
                    if (!q)
                    {
                        q = !forceDirectories;
                        if (!q)
                        {
                            g.MakeDirectory(e, "f");
                        }
                        else
                        {
                            FileOpsHelper.ThrowError("The destination directory \""+(e)+"\" does not exist.");
                        }
                    }
                    CopyDirectoryTree(sourcePath, e);
                }
                catch (System.IO.IOException ae)
                {
                    System.IO.IOException af = ae;
                    FileOpsHelper.ThrowError(af, "Unable to copy directory \""+(sourcePath)+"\" to \""+(e)+"\". Error: "+FileOpsHelper.GetErrorMessage(ae)+".");
                }
            }
        }
        private void CopySingleFile(string a, string b)
        {
            // force also allows overwriting. An existing destination file with force=false raises
            // an IOException, while a missing destination or one that is not a file is always
            // written.
            bool e = !fileService.Exists(b, "") || !fileService.GetEntryType(b, "").Equals("file") || forceDirectories;
            if (!e)
            {
                throw new System.IO.IOException("Cannot overwrite existing file "+(b));
            }
            fileService.CopyFile(a, b, "f");
            // The aliases are overwritten on every copied entry, so after a tree copy they hold
            // the last file or directory handled.
            context.SetAlias("source", a);
            context.SetAlias("destination", b);
            context.PushFeed(a, "File \""+(a)+"\" was copied to \""+(b)+"\" on "+FileOpsHelper.GetTimestamp()+".");
        }
        private void CopyDirectoryTree(string a, string b)
        {
            // Every entry is listed. The mask is applied below, and only to files, so directories
            // are never filtered.
            DirectoryEntry[] e = fileService.Query(a, "*", "all");
            for (int f = 0; f < e.Length; f++)
            {
                DirectoryEntry g = e[f];
                // Each entry keeps its own name under the destination, for example "a.txt" under
                // "out" maps through ResolveRelativePath("out", "a.txt").
                string l = MelmeTroUtils.ResolveRelativePath(b, g.Name);
                bool m = !g.Kind.Equals("dir");
                if (!m)
                {
                    // An existing target directory is reused silently, with no alias update or
                    // feed entry.
                    m = fileService.Exists(l, "");
                    if (!m)
                    {
                        fileService.MakeDirectory(l, "f");
                        context.SetAlias("source", g.FullPath);
                        context.SetAlias("destination", l);
                        context.PushFeed(g.FullPath, "Directory \""+(g.FullPath)+"\" was copied to \""+(l)+"\" on "+FileOpsHelper.GetTimestamp()+".");
                    }
                    // With recurse=false, a subdirectory "x" is still created as an empty "out/x",
                    // but its contents are not copied.
                    m = !this.recurse;
                    if (!m)
                    {
                        CopyDirectoryTree(g.FullPath, l);
                    }
                }
                else
                {
                    // Entries whose kind is neither "dir" nor "file" are skipped.
                    m = !g.Kind.Equals("file");
                    if (!m)
                    {
                        // A null mask copies every file. Otherwise the name must match the mask,
                        // ignoring case.
                        m = this.sourceMask != null && !WildcardMatcher.IsMatchIgnoreCase(g.Name, this.sourceMask);
                        if (!m)
                        {
                            CopySingleFile(g.FullPath, l);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// All of these fields are written by Build before either helper runs. Each Build call
        /// overwrites them.
        /// </summary>
        internal string sourcePath = null;
        internal string sourceMask = null;
        internal bool sourceIsFile = false;
        internal bool forceDirectories = false;
        internal bool recurse = false;
        internal ISchemaEditor context = null;
        internal IFileStore fileService = null;
        public CopyOperation()
        {
        }
    }
}
