/*
 * Creates or rewrites one text file with the "data" input, encoded in the requested encoding. The
 * path comes from a resolved template, and the file service comes from the request context. The
 * mode input selects truncate or append, force adds directory creation, and on success the
 * operation publishes "file" and "cdate" aliases plus a feed entry.
 */
namespace SqlFunctions
{
    using SqlFunctions;
    
    internal class CreateFileOperation : IQueryBuilder
    {
        /// <summary>
        /// Set from the "force" input on each Build. It only adds "f" to the open mode.
        /// </summary>
        bool force = false;
        public string GetName()
        {
            string a = "<mirorel:info desc=\'Creates a text file, and optionally writes to it.\'><ns prefix=\'file\' name=\'http://www.fileops.example/ns?FileOps/2.0\'/><input name=force desc=\'If force is set to true, the operation will create missing directories.\' values=\'true,false\' def=\'true\'/><input name=file desc=\'The name of the file to be created.\' required=true/><input name=data desc=\'The data to be written in the file.\' default=\'\'/><input name=mode desc=\'The mode of writing.\' values=\'truncate,append\' default=\'truncate\'/><input name=encoding desc=\'The encoding of the file.\' default=\'UTF-8\' /><output name=file desc=\'The full path of the file created.\'/><output name=cdate desc=\'The creation date of the file.\'/></mirorel:info>";
            return a;
        }
        public void Build(ISchemaEditor a)
        {
            string b;
            try
            {
                // Template resolution and the UTF-8 round trip can both fail, and either failure
                // is reported as a "file:create" error.
                b = FileOpsHelper.RoundTripEncoding(a.ResolveTemplate(a.GetMetadataValue("file")), "utf-8");
            }
            catch (System.Exception c)
            {
                throw new DetailedException("file:create", FileOpsHelper.GetErrorMessage(c));
            }
            IFileSystem d = (FileStreamOpener)(a.GetContextValue("file.service"));
            string e;
            try
            {
                // The validity check below tests the value ReadAllText returns for the path, not
                // the path itself.
                e = d.ReadAllText(b);
            }
            catch (System.IO.IOException f)
            {
                throw new DetailedException("file:create", FileOpsHelper.GetErrorMessage(f));
            }
            force = ValueParser.ParseBool(a.GetMetadataValue("force"));
            // Null, "" and "." are rejected. For example, a value of "." stops the build before
            // anything is opened.
            bool w = e != null && !e.Equals("") && !e.Equals(".");
            if (!w)
            {
                FileOpsHelper.ThrowError("The file name specified \""+(e)+"\" is not a valid file name.");
            }
            string g = a.GetMetadataValue("data");
            string l = a.GetMetadataValue("mode");
            // Upper-casing does not affect the lookup, because Encoding.GetEncoding matches names
            // without regard to case.
            string m = a.GetMetadataValue("encoding").ToUpper();
            w = !(l == null);
            if (!w)
            {
                l = "";
            }
            bool n = false;
            // The truncate flag passed to OpenWrite is true only for the exact value "truncate".
            // Any other mode, including empty, leaves it false.
            w = !l.Equals("truncate");
            if (!w)
            {
                n = true;
            }
            // The mode string starts as "w". Append adds "+" and force adds "f", so append with
            // force gives "w+f" and truncate without force gives "w".
            bool o = (l.Equals("append") ? 1 : 0) != 0;
            string p = "w";
            w = !o;
            if (!w)
            {
                p += "+";
            }
            w = !force;
            if (!w)
            {
                p += "f";
            }
            try
            {
                byte[] s = System.Text.Encoding.GetEncoding(m).GetBytes(g);
                StreamWrapper t = (StreamWrapper)(d.OpenWrite(b, p, n));
                t.Write(s);
                t.Close();
            }
            catch (System.IO.IOException u)
            {
                string v = FileOpsHelper.GetErrorMessage(u);
                FileOpsHelper.ThrowError("Unable to write data to \""+(b)+"\". Error: "+(v)+".");
            }
            a.SetAlias("file", b);
            // cdate and the feed text each call GetTimestamp separately, so the two values can
            // differ.
            a.SetAlias("cdate", FileOpsHelper.GetTimestamp());
            a.PushFeed("File creation.", "File \""+(b)+"\" was created on "+FileOpsHelper.GetTimestamp()+".");
        }
        public CreateFileOperation()
        {
        }
    }
}
