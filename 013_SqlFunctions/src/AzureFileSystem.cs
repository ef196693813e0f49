/*
 * Maps mscs and mscss URLs onto Azure blob storage, reached over HTTP or HTTPS, behind the
 * IFileSystem operations. Each operation parses its path into an AzureLocation, which splits out
 * the host, account and path and the SharedKey and ContentType query values. It then builds a
 * fresh AzureRequest that sets the verb, stamps x-ms-date, adds a SharedKey Authorization header
 * signed with HMAC-SHA256 and sends. Writes go through AzureWriteStream, which holds the PUT body
 * open and sends it only when disposed. HTTP error replies become DetailedException, using the
 * Code and Message read from the XML error body.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Design;
using System.Security.Permissions;
using System.Text;
using SqlFunctions;
using System.Net;
using System.Xml;
using System.Security.Cryptography;

namespace SqlFunctions
{
    /// <summary>
    /// Nothing is cached between operations: each method parses its path again and builds its own
    /// AzureRequest, which is used for that one call and then dropped.
    /// </summary>
    internal sealed class AzureFileSystem : IFileSystem
    {
#region MBM methods
        /// <summary>
        /// Despite the name, a mode without 'r' returns an upload stream. Mode "wf" first tries to
        /// create the parent container and then returns an AzureWriteStream, while "r" returns the
        /// GET response body. ValidateMode runs before any network call, so "rw" or "r+" throws
        /// without reaching the server.
        /// </summary>
        public Stream OpenRead(string path, string mode, bool flag)
        {
            this.ValidateMode(mode);
            AzureFileSystem.AzureLocation location = this.ParseLocation(path);
            if ((mode.IndexOf('f') < 0))
            {
            }
            else
            {
                // The clone drops the last path segment, so for /c/blob the container /c is
                // created. EnsureContainer swallows any failure, so the open continues either way.
                this.EnsureContainer(location.Clone());
            }
            if ((mode.IndexOf('r') < 0))
            {
                // The PUT body is opened here, but nothing is signed or sent until the caller
                // disposes the returned stream.
                Stream writeStream = new AzureFileSystem.AzureWriteStream(location);
                return writeStream;
            }
            else
            {
                AzureFileSystem.AzureRequest request = new AzureFileSystem.AzureRequest(location);
                // The caller owns the returned response stream and must dispose it.
                Stream readStream = request.GetStream();
                return readStream;
            }
        }

        public Stream OpenWrite(string path, string mode, bool flag)
        {
            // Appending 'w' forces the upload branch. A mode that already holds 'r' becomes, for
            // example, "rw" and is rejected by ValidateMode.
            Stream stream = this.OpenRead(path, (mode + "w"), flag);
            return stream;
        }

        /// <summary>
        /// Done as a copy through 4 KB buffers, then the source blob is deleted. The upload is only
        /// sent when output is disposed after the whole source was read.
        /// </summary>
        public void MoveFile(string source, string target)
        {
            // Both paths are parsed before any I/O, so a malformed target fails before the source
            // is opened.
            AzureFileSystem.AzureLocation sourceLocation = this.ParseLocation(source);
            AzureFileSystem.AzureLocation targetLocation = this.ParseLocation(target);
            AzureFileSystem.AzureRequest request = new AzureFileSystem.AzureRequest(sourceLocation);
            Stream input = request.GetStream();
            try
            {
                Stream output = new AzureFileSystem.AzureWriteStream(targetLocation);
                bool completed = false;
                try
                {
                    byte[] buffer = new byte[4096];
                    int count;
                    // Read returns 0 only at the end of the source, so the loop copies the whole
                    // blob. Each pass writes only the count bytes actually read.
                    while (((count = input.Read(buffer, 0, buffer.Length)) > 0))
                    {
                        output.Write(buffer, 0, count);
                    }
                    completed = true;
                }
                finally
                {
                    // When a read or write throws, completed stays false and output is not
                    // disposed. No upload is then sent, and the DeleteFile below is never reached.
                    if (((output != null) && completed))
                    {
                        output.Dispose();
                    }
                }
            }
            finally
            {
                if ((input != null))
                {
                    input.Dispose();
                }
            }
            // This runs only after output.Dispose has sent the upload and closed its response.
            // DeleteFile parses source again and issues its own DELETE.
            this.DeleteFile(source);
        }

        public void DeleteFile(string path)
        {
            AzureFileSystem.AzureLocation location = this.ParseLocation(path);
            AzureFileSystem.AzureRequest request = new AzureFileSystem.AzureRequest(location);
            // SendDelete closes the response itself. A server error arrives as a DetailedException
            // raised in Send.
            request.SendDelete();
        }

        public void CreateDirectory(string path)
        {
            AzureFileSystem.AzureLocation location = this.ParseLocation(path);
            AzureFileSystem.AzureRequest request = new AzureFileSystem.AzureRequest(location);
            // Unlike EnsureContainer, this uses the full path rather than its parent, and failures
            // propagate to the caller.
            request.CreateContainer();
        }

        /// <summary>
        /// Returns only the last segment of the URL path, never blob content: for .../c/report.txt
        /// it yields report.txt. No request is sent.
        /// </summary>
        public string ReadAllText(string path)
        {
            System.Uri uri = new System.Uri(path);
            string fileName = System.IO.Path.GetFileName(uri.AbsolutePath);
            return fileName;
        }

        /// <summary>
        /// Returns a time value, not a size. A HEAD request reads Last-Modified, and the response
        /// is closed before conversion. The value is then turned to local time and its ticks are
        /// passed to EpochTime.ToUtcMillis.
        /// </summary>
        public long GetFileSize(string path)
        {
            AzureFileSystem.AzureLocation location = this.ParseLocation(path);
            AzureFileSystem.AzureRequest request = new AzureFileSystem.AzureRequest(location);
            HttpWebResponse response = request.GetPropertiesResponse();
            long result;
            System.DateTime modified = response.LastModified;
            response.Close();
            modified = modified.ToLocalTime();
            result = EpochTime.ToUtcMillis(modified.Ticks);
            return result;
        }

        /// <summary>
        /// Every exception is caught, so the caller proceeds whether or not the container PUT
        /// succeeded.
        /// </summary>
        private void EnsureContainer(AzureFileSystem.AzureLocation location)
        {
            try
            {
                AzureFileSystem.AzureRequest request = new AzureFileSystem.AzureRequest(location);
                request.CreateContainer();
            }
            catch (System.Exception)
            {
            }
        }

        private AzureFileSystem.AzureLocation ParseLocation(string path)
        {
            System.UriBuilder builder = new System.UriBuilder(path);
            if ((builder.Scheme == "mscs"))
            {
                builder.Scheme = System.Uri.UriSchemeHttp;
            }
            else
            {
                if ((builder.Scheme == "mscss"))
                {
                    builder.Scheme = System.Uri.UriSchemeHttps;
                }
            }
            AzureFileSystem.AzureLocation location = new AzureFileSystem.AzureLocation(builder.ToString());
            return location;
        }

        /// <summary>
        /// Only 'r', 'w' and '+' are checked here; other letters such as 'f' are ignored.
        /// </summary>
        private void ValidateMode(string mode)
        {
            if (((mode.IndexOf('r') < 0)
                        || (mode.IndexOf('w') < 0)))
            {
            }
            else
            {
                throw new SqlFunctions.DetailedException("mscs:FileService", "Opening a file in Read/Write mode is not supported.");
            }
            if ((mode.IndexOf('+') < 0))
            {
            }
            else
            {
                throw new SqlFunctions.DetailedException("mscs:FileService", "Append mode is not supported at this time.");
            }
        }
#endregion
#region inner classes
        /// <summary>
        /// The account comes from the host when the host ends in .core.windows.net, and otherwise
        /// from the first path segment. In both cases path keeps the full absolute path.
        /// </summary>
        internal sealed class AzureLocation
        {
            private const string HostSuffix = ".core.windows.net";
            private string host;
            private int port;
            private string account;
            private string sharedKey;
            private string path = "";
            private string scheme;
            private string component;
            private string contentType;
            private bool isHostAccount;
    #region inner class methods
            /// <summary>
            /// ParseQuery runs last and throws when SharedKey is missing, so no location built from
            /// a URL lacks a key.
            /// </summary>
            public AzureLocation(string url)
            {
                System.Uri uri = new System.Uri(url);
                scheme = uri.Scheme;
                host = uri.Host;
                port = uri.Port;
                this.ParsePath(uri.AbsolutePath);
                this.ParseQuery(uri);
            }

            /// <summary>
            /// Leaves every field unset except path, which stays ""; Clone fills the others
            /// directly.
            /// </summary>
            public AzureLocation()
            {
            }

            public string GetAccount()
            {
                string result = account;
                return result;
            }

            public string GetSharedKey()
            {
                string result = sharedKey;
                return result;
            }

            public string GetPath()
            {
                string result = path;
                return result;
            }

            public string GetComponent()
            {
                string result = component;
                return result;
            }

            public string GetContentType()
            {
                string result = contentType;
                return result;
            }

            /// <summary>
            /// Gives "?comp=" plus the component when one is set, and "" otherwise. The same text
            /// ends both the request URI and the signed resource, which keeps the two in step.
            /// </summary>
            public string BuildComponentQuery()
            {
                string query;
                if ((string.IsNullOrEmpty(component) == false))
                {
                    query = "?comp=" + this.GetComponent();
                }
                else
                {
                    query = "";
                }
                return query;
            }

            /// <summary>
            /// Copies account, port, key, host and scheme, but not contentType or component. The
            /// path is kept up to its last '/': /c/blob gives /c, while /blob or an empty path
            /// gives "".
            /// </summary>
            public AzureFileSystem.AzureLocation Clone()
            {
                AzureFileSystem.AzureLocation clone = new AzureFileSystem.AzureLocation();
                clone.account = account;
                clone.port = port;
                clone.sharedKey = sharedKey;
                clone.host = host;
                clone.scheme = scheme;
                int index = path.LastIndexOf('/');
                if ((index > 0))
                {
                    clone.path = path.Substring(0, index);
                }
                else
                {
                    clone.path = "";
                }
                return clone;
            }

            /// <summary>
            /// The SharedKey and ContentType query values are not carried over. The request URI
            /// holds only the path and the optional comp query.
            /// </summary>
            public System.Uri ToUri()
            {
                System.UriBuilder builder = new System.UriBuilder();
                builder.Scheme = scheme;
                builder.Host = host;
                builder.Port = port;
                builder.Path = path;
                builder.Query = this.BuildComponentQuery();
                System.Uri uri = builder.Uri;
                return uri;
            }

            /// <summary>
            /// isHostAccount is computed first because the path only needs splitting when the host
            /// did not supply the account.
            /// </summary>
            private void ParsePath(string absolutePath)
            {
                isHostAccount = this.ParseAccountFromHost();
                path = absolutePath;
                if ((isHostAccount == false))
                {
                    if ((absolutePath.StartsWith("/") == true))
                    {
                        absolutePath = absolutePath.Substring(1);
                    }
                    // Once the leading slash is dropped, /acct/c/blob yields acct. A single
                    // segment such as /acct has no further '/', so account stays null.
                    int index = absolutePath.IndexOf('/');
                    if ((index > 0))
                    {
                        account = absolutePath.Substring(0, index);
                    }
                }
            }

            /// <summary>
            /// For myacct.blob.core.windows.net the case-insensitive suffix match leaves the prefix
            /// myacct.blob, and the text before its first '.' gives myacct. A host that is only
            /// name.core.windows.net has no '.' in its prefix and returns false.
            /// </summary>
            private bool ParseAccountFromHost()
            {
                if ((host.EndsWith(HostSuffix, System.StringComparison.CurrentCultureIgnoreCase) == true))
                {
                    string prefix = host.Substring(0, (host.Length - HostSuffix.Length));
                    int index = prefix.IndexOf('.');
                    if ((index > 0))
                    {
                        account = prefix.Substring(0, index);
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// If a key appears twice, the later token wins, because each match overwrites the
            /// field.
            /// </summary>
            private void ParseQuery(System.Uri uri)
            {
                SqlFunctions.ObjectList tokens = SqlFunctions.NameValueToken.Parse(uri.Query, '&');
                foreach (NameValueToken token in tokens)
                {
                    if ((token.MatchesKey("ContentType") == true))
                    {
                        contentType = token.GetValue();
                    }
                    else
                    {
                        if ((token.MatchesKey("SharedKey") == true))
                        {
                            sharedKey = token.GetValue();
                        }
                    }
                }
                if ((string.IsNullOrEmpty(sharedKey) == false))
                {
                    // Spaces are turned back into '+', a valid Base64 character, because
                    // ComputeSignature decodes this key as Base64.
                    sharedKey = sharedKey.Replace(' ', '+');
                }
                else
                {
                    throw new SqlFunctions.DetailedException("mscs:FileService", "The Azure SharedKey is required on the query string");
                }
            }
    #endregion
        }
        /// <summary>
        /// Each public call sets the verb on the one wrapped HttpWebRequest and sends it. The
        /// response field holds the reply from the last Send.
        /// </summary>
        sealed class AzureRequest
        {
            private HttpWebRequest request;
            private HttpWebResponse response;
            private AzureFileSystem.AzureLocation location;
    #region inner class methods
            public AzureRequest(AzureFileSystem.AzureLocation target)
            {
                location = target;
                this.Initialize();
            }

            private void Initialize()
            {
                request = ((HttpWebRequest)(WebRequest.Create(location.ToUri())));
                // Timeout is in milliseconds, so 500000 allows 500 seconds.
                request.Timeout = 500000;
            }

            public Stream GetStream()
            {
                request.Method = "GET";
                this.Send();
                // The response object stays in the field, while the returned body stream belongs
                // to the caller.
                Stream stream = this.response.GetResponseStream();
                return stream;
            }

            /// <summary>
            /// Only opens the body. Signing and sending happen later, in SendUpload, when
            /// AzureWriteStream is disposed.
            /// </summary>
            public Stream GetUploadStream()
            {
                request.Method = "PUT";
                if ((string.IsNullOrEmpty(location.GetContentType()) == false))
                {
                    request.ContentType = location.GetContentType();
                }
                Stream stream = request.GetRequestStream();
                return stream;
            }

            /// <summary>
            /// The caller must close the returned response; GetFileSize does so.
            /// </summary>
            public HttpWebResponse GetPropertiesResponse()
            {
                request.Method = "HEAD";
                this.Send();
                HttpWebResponse result = this.response;
                return result;
            }

            public void SendDelete()
            {
                request.Method = "DELETE";
                this.Send();
                this.response.Close();
            }

            public void CreateContainer()
            {
                request.Method = "PUT";
                // ContentLength 0 sends the PUT with an empty body.
                request.Headers["x-ms-prop-publicaccess"] = "false";
                request.ContentLength = 0;
                this.Send();
                this.response.Close();
            }

            /// <summary>
            /// Sends the PUT whose body AzureWriteStream wrote and closes its response.
            /// </summary>
            public void SendUpload()
            {
                this.Send();
                this.response.Close();
            }

            public void Send()
            {
                // x-ms-date must be set before Sign, because CanonicalizeHeaders puts every x-ms-
                // header into the signed text. The "R" format gives the RFC 1123 date form.
                request.Headers["x-ms-date"] = System.DateTime.UtcNow.ToString("R");
                this.Sign();
                try
                {
                    this.response = ((HttpWebResponse)(request.GetResponse()));
                }
                catch (System.Net.WebException e)
                {
                    // A transport failure carries no response and is rethrown as is. An HTTP error
                    // status comes with a body, and that body is turned into a DetailedException.
                    if ((e.Response == null))
                    {
                        throw;
                    }
                    throw this.CreateException(e.Response);
                }
            }

            /// <summary>
            /// The signed text is the verb, an empty field, the content type and another empty
            /// field, each ended by '\n', followed by the canonical headers and then the canonical
            /// resource. A DELETE with no content type therefore starts "DELETE\n\n\n\n".
            /// </summary>
            private void Sign()
            {
                if ((string.IsNullOrEmpty(location.GetSharedKey()) == false))
                {
                    System.Text.StringBuilder builder = new System.Text.StringBuilder();
                    builder.Append(request.Method).Append('\n').Append('\n').Append(request.ContentType).Append('\n').Append('\n').Append(this.CanonicalizeHeaders()).Append(this.CanonicalizeResource());
                    request.Headers["Authorization"] = ("SharedKey " + (location.GetAccount()
                                    + (":" + this.ComputeSignature(builder.ToString()))));
                }
            }

            /// <summary>
            /// Only names starting with lowercase x-ms- are taken. They are sorted, lowercased and
            /// written as name:value lines, with leading whitespace trimmed and line breaks
            /// replaced by spaces; x-ms-date gives "x-ms-date:" plus the date and a '\n'.
            /// </summary>
            private string CanonicalizeHeaders()
            {
                System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();
                foreach (string name in request.Headers.Keys)
                {
                    if ((name.StartsWith("x-ms-") == true))
                    {
                        names.Add(name);
                    }
                }
                names.Sort();
                System.Text.StringBuilder builder = new System.Text.StringBuilder();
                for (int index = 0; (index < names.Count); index++)
                {
                    string value = request.Headers[names[index]];
                    builder.Append(names[index].ToLower()).Append(':');
                    // TrimStart with an empty array trims leading whitespace.
                    value = value.TrimStart(new char[0]);
                    value = value.Replace("\r\n", " ");
                    value = value.Replace("\r", " ");
                    value = value.Replace("\n", " ");
                    builder.Append(value).Append('\n');
                }
                string result = builder.ToString();
                return result;
            }

            /// <summary>
            /// Account myacct with path /c/blob gives /myacct/c/blob. A path without a leading '/'
            /// gets one inserted, and an empty path leaves just /myacct; the comp query, if any, is
            /// appended last.
            /// </summary>
            private string CanonicalizeResource()
            {
                string resource = "/" + location.GetAccount();
                string path = location.GetPath();
                if ((string.IsNullOrEmpty(path) == false))
                {
                    if ((path.StartsWith("/") == false))
                    {
                        resource = resource + '/';
                    }
                    resource = resource + path;
                }
                string result = resource + location.BuildComponentQuery();
                return result;
            }

            private string ComputeSignature(string text)
            {
                // The HMAC key is the Base64-decoded shared key. A key that is not valid Base64
                // makes FromBase64String throw here, before anything is sent.
                System.Security.Cryptography.HMACSHA256 hmac = new System.Security.Cryptography.HMACSHA256(Convert.FromBase64String(location.GetSharedKey()));
                try
                {
                    byte[] data = System.Text.Encoding.UTF8.GetBytes(text);
                    return Convert.ToBase64String(hmac.ComputeHash(data));
                }
                finally
                {
                    if ((hmac != null))
                    {
                        hmac.Dispose();
                    }
                }
            }

            /// <summary>
            /// Scans the XML error body for a Code or code element and then its Message sibling.
            /// When neither is found, the resulting text reads "() ".
            /// </summary>
            private System.Exception CreateException(WebResponse errorResponse)
            {
                string code = null;
                string message = null;
                Stream stream = errorResponse.GetResponseStream();
                try
                {
                    System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(stream);
                    // DTDs are ignored and no resolver is set, so parsing fetches no external
                    // entities.
                    reader.DtdProcessing = System.Xml.DtdProcessing.Ignore;
                    reader.XmlResolver = null;
                    try
                    {
                        while (reader.Read())
                        {
                            if ((reader.NodeType == System.Xml.XmlNodeType.Element))
                            {
                                switch (reader.LocalName)
                                {
                                    case "code":
                                    case "Code":
                                    {
                                        code = reader.ReadElementContentAsString();
                                        // ReadElementContentAsString leaves the reader on the
                                        // following node. When that node is not an element, such
                                        // as whitespace, the reader moves ahead to the Message
                                        // sibling before reading it.
                                        if ((reader.NodeType != System.Xml.XmlNodeType.Element))
                                        {
                                            reader.ReadToNextSibling("Message");
                                        }
                                        message = reader.ReadElementContentAsString();
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        if ((reader != null))
                        {
                            reader.Dispose();
                        }
                    }
                }
                finally
                {
                    if ((stream != null))
                    {
                        stream.Dispose();
                    }
                }
                // A Code of BlobNotFound with its message gives "(BlobNotFound) " followed by that
                // message.
                System.Exception error = new SqlFunctions.DetailedException("rd:FileService", string.Format("({0}) {1}", code, message));
                return error;
            }
    #endregion
        }
        /// <summary>
        /// Every Stream member forwards to the PUT body stream from GetUploadStream; disposing the
        /// wrapper is what sends the upload.
        /// </summary>
        sealed class AzureWriteStream : Stream
        {
            private AzureFileSystem.AzureRequest request;
            private Stream stream;
    #region inner class methods
            /// <summary>
            /// The body stream is opened in the constructor, so the PUT is started as soon as the
            /// wrapper exists.
            /// </summary>
            public AzureWriteStream(AzureFileSystem.AzureLocation location)
            {
                request = new AzureFileSystem.AzureRequest(location);
                stream = request.GetUploadStream();
            }

            protected override void Dispose(bool disposing)
            {
                if (((disposing == true)
                            && (stream != null)))
                {
                    // The body is closed before SendUpload, which signs and completes the PUT. Setting
                    // stream to null stops a second Dispose from sending it again.
                    stream.Close();
                    request.SendUpload();
                    stream = null;
                }
            }

            public override IAsyncResult BeginRead(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
            {
                return stream.BeginRead(buffer, offset, count, callback, state);
            }

            public override IAsyncResult BeginWrite(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
            {
                return stream.BeginWrite(buffer, offset, count, callback, state);
            }

            public override int EndRead(IAsyncResult asyncResult)
            {
                int count = stream.EndRead(asyncResult);
                return count;
            }

            public override void EndWrite(IAsyncResult asyncResult)
            {
                stream.EndWrite(asyncResult);
            }

            public override void Flush()
            {
                stream.Flush();
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                int read = stream.Read(buffer, offset, count);
                return read;
            }

            public override int ReadByte()
            {
                int value = stream.ReadByte();
                return value;
            }

            /// <summary>
            /// Seek, SetLength, Length and the read members work only as far as the request body
            /// stream supports them, which CanSeek and CanRead report.
            /// </summary>
            public override long Seek(long offset, SeekOrigin origin)
            {
                long position = stream.Seek(offset, origin);
                return position;
            }

            public override void SetLength(long value)
            {
                stream.SetLength(value);
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                stream.Write(buffer, offset, count);
            }

            public override void WriteByte(byte value)
            {
                stream.WriteByte(value);
            }

            public override bool CanRead
            {
                get
                {
                    bool result = stream.CanRead;
                    return result;
                }
            }

            public override bool CanSeek
            {
                get
                {
                    bool result = stream.CanSeek;
                    return result;
                }
            }

            public override bool CanWrite
            {
                get
                {
                    bool result = stream.CanWrite;
                    return result;
                }
            }

            public override long Length
            {
                get
                {
                    long result = stream.Length;
                    return result;
                }
            }

            public override long Position
            {
                get
                {
                    long result = stream.Position;
                    return result;
                }
                set
                {
                    stream.Position = value;
                }
            }
    #endregion
        }
#endregion
    }
}
