/*
 * Implements the file-system interface over the S3 HTTP API. Locations are URLs whose "s3" or
 * "s3s" scheme becomes http or https, and whose query must carry an AccessKey and a SecretKey.
 * S3Path parses a location into host, bucket, path and credentials, and rebuilds a request URI
 * without the credential query. S3Request wraps one HttpWebRequest: each public call sets the
 * method, adds x-amz-date, signs with HMAC-SHA1 and sends. Reads return the GET response stream.
 * Writes return an S3WriteStream whose PUT body is sent only when the stream is disposed, so a
 * caller must close it to store the object.
 */
namespace SqlFunctions
{
    using SqlFunctions;
    
    internal sealed class S3FileService : IFileSystem
    {
        public System.IO.Stream OpenRead(string a, string b, bool c)
        {
            // Rejects modes that combine 'r' and 'w' or that contain '+' before any request is
            // made.
            CheckMode(b);
            S3FileService.S3Path d = ParseLocation(a);
            // With 'f', bucket creation is tried against the location's root first, and any
            // failure is ignored.
            bool m = b.IndexOf('f') < 0;
            if (!m)
            {
                TryCreateBucket(d.CloneForRoot());
            }
            // 'r' gives a GET response stream. Any mode without 'r' returns an upload stream, so
            // even OpenRead writes when the mode lacks 'r'.
            m = b.IndexOf('r') < 0;
            if (!m)
            {
                S3FileService.S3Request g = new S3FileService.S3Request(d);
                return g.OpenResponseStream();
            }
            System.IO.Stream l;
            l = new S3FileService.S3WriteStream(d);
            return l;
        }
        public System.IO.Stream OpenWrite(string a, string b, bool c)
        {
            // Adding "w" makes a mode containing 'r' fail CheckMode. For example, "f" becomes
            // "fw", which tries bucket creation and then returns an upload stream.
            System.IO.Stream d = OpenRead(a, b+"w", c);
            return d;
        }
        /// <summary>
        /// Streams the source GET body into a destination PUT in 4096-byte chunks, then deletes the
        /// source. The PUT completes only when m is disposed after the whole source was read.
        /// </summary>
        public void MoveFile(string a, string b)
        {
            S3FileService.S3Path c = ParseLocation(a);
            S3FileService.S3Path d = ParseLocation(b);
            S3FileService.S3Request g = new S3FileService.S3Request(c);
            // Disposing this GET response stream in the outer finally releases the connection even
            // when the upload fails.
            System.IO.Stream l = g.OpenResponseStream();
            try
            {
                System.IO.Stream m;
                m = new S3FileService.S3WriteStream(d);
                bool q = false;
                try
                {
                    byte[] n = new byte[4096];
                    int o = 0;
                    while ((o = l.Read(n, 0, n.Length)) > 0)
                    {
                        m.Write(n, 0, o);
                    }
                    // q becomes true only after the whole source was copied. If Read or Write
                    // throws, the upload stream is not disposed, so its PUT is never sent.
                    q = true;
                }
                finally
                {
                    bool p = m != null && q;
                    if (p)
                    {
                        ((System.IDisposable)(m)).Dispose();
                    }
                }
            }
            finally
            {
                bool p = l != null;
                if (p)
                {
                    ((System.IDisposable)(l)).Dispose();
                }
            }
            // The delete runs only after both streams closed without an exception, so a failed
            // copy leaves the source in place.
            DeleteFile(a);
        }
        public void DeleteFile(string a)
        {
            S3FileService.S3Path b = ParseLocation(a);
            S3FileService.S3Request c = new S3FileService.S3Request(b);
            c.SendDelete();
        }
        public void CreateDirectory(string a)
        {
            S3FileService.S3Path b = ParseLocation(a);
            S3FileService.S3Request c = new S3FileService.S3Request(b);
            // Sends the bucket-creation PUT, with its public-read ACL header, to the URI built
            // from this location.
            c.SendCreateBucket();
        }
        public string ReadAllText(string a)
        {
            System.Uri b = new System.Uri(a);
            string c = System.IO.Path.GetFileName(b.AbsolutePath);
            return c;
        }
        public long GetFileSize(string a)
        {
            S3FileService.S3Path b = ParseLocation(a);
            S3FileService.S3Request c = new S3FileService.S3Request(b);
            // The return value is derived from the HEAD response's Last-Modified time, converted
            // to local ticks and passed to EpochTime.ToUtcMillis. It is not derived from a content
            // length.
            System.Net.HttpWebResponse d = c.SendHead();
            System.DateTime e = d.LastModified;
            d.Close();
            return EpochTime.ToUtcMillis(e.ToLocalTime().Ticks);
        }
        private void TryCreateBucket(S3FileService.S3Path a)
        {
            // Every exception is swallowed, so an existing bucket or a refused creation does not
            // stop the open that follows.
            try
            {
                S3FileService.S3Request b = new S3FileService.S3Request(a);
                b.SendCreateBucket();
            }
            catch (System.Exception )
            {
                
            }
        }
        private S3FileService.S3Path ParseLocation(string a)
        {
            System.UriBuilder b = new System.UriBuilder(a);
            // Only "s3" and "s3s" are rewritten, to http and https. Other schemes pass through
            // unchanged.
            bool d = !(b.Scheme == "s3");
            if (!d)
            {
                b.Scheme = System.Uri.UriSchemeHttp;
            }
            else
            {
                d = !(b.Scheme == "s3s");
                if (!d)
                {
                    b.Scheme = System.Uri.UriSchemeHttps;
                }
            }
            S3FileService.S3Path c = new S3FileService.S3Path(b.ToString());
            return c;
        }
        private void CheckMode(string a)
        {
            // b stays true unless the mode has both 'r' and 'w'. For example, "rw" throws here,
            // while "fw" passes.
            bool b = a.IndexOf('r') < 0 || a.IndexOf('w') < 0;
            if (!b)
            {
                throw new DetailedException("s3:FileService", "Opening a file in Read/Write mode is not supported");
            }
            b = a.IndexOf('+') < 0;
            if (!b)
            {
                throw new DetailedException("s3:FileService", "Append mode not supported at this time");
            }
        }
        public S3FileService()
        {
        }
        /// <summary>
        /// Parsed form of an S3 location. The credential query values are kept in fields and not
        /// put back into the request URI.
        /// </summary>
        internal sealed class S3Path
        {
            string host;
            string scheme;
            string path = "";
            int port;
            string bucket;
            string secretKey;
            string accessKey;
            string subResource;
            string contentType;
            bool isVirtualHost;
            public S3Path(string a)
            {
                // SetPath must run after host is set, because it first checks the host for a
                // virtual-host bucket. ParseQuery throws when either key is missing.
                System.Uri b = new System.Uri(a);
                scheme = b.Scheme;
                host = b.Host;
                port = b.Port;
                this.SetPath(b.AbsolutePath);
                this.ParseQuery(b);
            }
            public S3Path()
            {
                
            }
            public string GetBucket()
            {
                return bucket;
            }
            public string GetSecretKey()
            {
                return this.secretKey;
            }
            public string GetAccessKey()
            {
                return this.accessKey;
            }
            public string GetPath()
            {
                return path;
            }
            public string GetSubResource()
            {
                return subResource;
            }
            public string GetContentType()
            {
                return contentType;
            }
            /// <summary>
            /// An empty sub-resource adds nothing. A value such as "acl" gives "?comp=acl", which
            /// goes both into the request URI and into the signed resource.
            /// </summary>
            public string BuildSubResourceQuery()
            {
                string a;
                bool b = string.IsNullOrEmpty(subResource);
                if (!b)
                {
                    a = "?comp="+GetSubResource();
                }
                else
                {
                    a = "";
                }
                return a;
            }
            /// <summary>
            /// The copy keeps the host, port, scheme, bucket and keys but sets the path to "/". The
            /// content type and the virtual-host flag are not copied.
            /// </summary>
            public S3FileService.S3Path CloneForRoot()
            {
                S3FileService.S3Path a = new S3FileService.S3Path();
                a.bucket = bucket;
                a.port = port;
                a.secretKey = this.secretKey;
                a.accessKey = GetAccessKey();
                a.host = host;
                a.scheme = scheme;
                a.path = "/";
                S3FileService.S3Path b = a;
                return b;
            }
            /// <summary>
            /// The query is only the sub-resource part, so AccessKey and SecretKey never appear in
            /// the request URL.
            /// </summary>
            public System.Uri BuildUri()
            {
                System.UriBuilder a = new System.UriBuilder();
                a.Scheme = scheme;
                a.Host = host;
                a.Port = port;
                a.Path = path;
                a.Query = BuildSubResourceQuery();
                System.Uri b = a.Uri;
                return b;
            }
            private void SetPath(string a)
            {
                // path keeps the full absolute path in both styles. Only the bucket field depends
                // on the style.
                isVirtualHost = this.ParseBucketFromHost();
                path = a;
                bool c = isVirtualHost;
                if (!c)
                {
                    c = !a.StartsWith("/");
                    if (!c)
                    {
                        a = a.Substring(1);
                    }
                    // In path style, "/logs/a.txt" becomes "logs/a.txt" and the bucket is "logs".
                    // A path with no second slash, such as "/logs", leaves the bucket null.
                    int b = a.IndexOf('/');
                    c = b <= 0;
                    if (!c)
                    {
                        bucket = a.Substring(0, b);
                    }
                }
            }
            private bool ParseBucketFromHost()
            {
                bool c = !host.EndsWith(".s3.amazonaws.com", System.StringComparison.CurrentCultureIgnoreCase);
                if (!c)
                {
                    string a = "";
                    // For the host "logs.s3.amazonaws.com", the bucket is "logs". The suffix test
                    // ignores case.
                    a = host.Substring(0, host.Length-".s3.amazonaws.com".Length);
                    bucket = a;
                    bool b = true;
                    return b;
                }
                return false;
            }
            private void ParseQuery(System.Uri a)
            {
                // Later pairs overwrite earlier ones. SharedKey and SecretKey fill the same field,
                // and unrecognised names are ignored.
                ObjectList b = NameValueToken.Parse(a.Query, '&');
                foreach (NameValueToken c in b)
                {
                    bool l = !c.MatchesKey("ContentType");
                    if (!l)
                    {
                        contentType = c.GetValue();
                    }
                    else
                    {
                        l = !c.MatchesKey("SharedKey") && !c.MatchesKey("SecretKey");
                        if (!l)
                        {
                            this.secretKey = c.GetValue();
                        }
                        else
                        {
                            l = !c.MatchesKey("AccessKey");
                            if (!l)
                            {
                                this.accessKey = c.GetValue();
                            }
                        }
                    }
                }
                bool m = !string.IsNullOrEmpty(this.secretKey);
                if (!m)
                {
                    throw new DetailedException("s3:FileService", "The AWS SecretKey is required on the query string");
                }
                m = !string.IsNullOrEmpty(this.accessKey);
                if (!m)
                {
                    throw new DetailedException("s3:FileService", "The AWS AccessKey is required on the query string");
                }
                // Every space in the secret key becomes '+' before the key is used for signing.
                m = string.IsNullOrEmpty(this.secretKey);
                if (!m)
                {
                    this.secretKey = this.secretKey.Replace(' ', '+');
                }
            }
        }
        /// <summary>
        /// Each instance builds one request, and exactly one of the Send or Open methods should be
        /// used on it.
        /// </summary>
        private sealed class S3Request
        {
            System.Net.HttpWebRequest request;
            System.Net.HttpWebResponse response;
            S3FileService.S3Path target;
            public S3Request(S3FileService.S3Path a)
            {
                target = a;
                CreateRequest();
            }
            private void CreateRequest()
            {
                this.request = (System.Net.HttpWebRequest)(System.Net.WebRequest.Create(target.BuildUri()));
                // The timeout is in milliseconds, so 500000 allows 500 seconds per request.
                this.request.Timeout = 500000;
            }
            public System.IO.Stream OpenResponseStream()
            {
                this.request.Method = "GET";
                Send();
                System.IO.Stream a = response.GetResponseStream();
                return a;
            }
            public System.Net.HttpWebResponse SendHead()
            {
                this.request.Method = "HEAD";
                Send();
                return response;
            }
            public System.IO.Stream OpenUploadStream()
            {
                this.request.Method = "PUT";
                bool b = string.IsNullOrEmpty(target.GetContentType());
                if (!b)
                {
                    this.request.ContentType = target.GetContentType();
                }
                // The content type is set before the body stream is opened, and it also feeds into
                // the string signed later.
                System.IO.Stream a = this.request.GetRequestStream();
                return a;
            }
            public void SendDelete()
            {
                this.request.Method = "DELETE";
                Send();
                response.Close();
            }
            public void SendCreateBucket()
            {
                // A zero-length PUT. Its x-amz-acl header starts with "x-amz-", so GetAmzHeaders
                // includes it in the signed string.
                this.request.Method = "PUT";
                ((System.Collections.Specialized.NameValueCollection)this.request.Headers)["x-amz-acl"] = "public-read";
                this.request.ContentLength = 0;
                Send();
                response.Close();
            }
            /// <summary>
            /// Sends the PUT whose body S3WriteStream wrote and closes its response.
            /// </summary>
            public void SendUpload()
            {
                Send();
                response.Close();
            }
            /// <summary>
            /// The date is sent as x-amz-date in RFC 1123 UTC form before signing, so it is covered
            /// by the signature through GetAmzHeaders.
            /// </summary>
            public void Send()
            {
                ((System.Collections.Specialized.NameValueCollection)this.request.Headers)["x-amz-date"] = System.DateTime.UtcNow.ToString("R");
                Sign();
                try
                {
                    response = (System.Net.HttpWebResponse)(this.request.GetResponse());
                }
                catch (System.Net.WebException a)
                {
                    // A failure with no HTTP response, such as a connection error, is rethrown
                    // unchanged. A failure that has a response is turned into a DetailedException
                    // using the S3 error XML.
                    if (a.Response == null)
                    {
                        throw;
                    }
                    throw this.CreateError(a.Response);
                }
            }
            private void Sign()
            {
                bool b = string.IsNullOrEmpty(target.GetSecretKey());
                if (!b)
                {
                    System.Text.StringBuilder a = new System.Text.StringBuilder();
                    // The signed string is method, an empty line, content type, another empty
                    // line, the amz headers and the resource. A GET with no content type gives
                    // "GET\n\n\n\nx-amz-date:…\n/logs/a.txt".
                    a.Append(this.request.Method).Append('\n').Append('\n').Append(this.request.ContentType).Append('\n').Append('\n').Append(this.GetAmzHeaders()).Append(this.GetResource());
                    ((System.Collections.Specialized.NameValueCollection)this.request.Headers)["Authorization"] = "AWS "+target.GetAccessKey()+":"+ComputeSignature(a.ToString());
                }
            }
            private string GetAmzHeaders()
            {
                System.Collections.Generic.List<string> a = new System.Collections.Generic.List<string>();
                // Only header names that start with lower-case "x-amz-" are collected.
                foreach (string b in this.request.Headers.Keys)
                {
                    bool s = b.StartsWith("x-amz-");
                    if (s)
                    {
                        a.Add(b);
                    }
                }
                // Each header becomes "name:value\n", with the name lower-cased, the value's
                // leading spaces trimmed and any line breaks replaced by spaces. For example, acl
                // and date give "x-amz-acl:public-read\nx-amz-date:…\n".
                a.Sort();
                System.Text.StringBuilder c = new System.Text.StringBuilder();
                for (int d = 0; d < a.Count; d++)
                {
                    string n = (string)(this.request.Headers[a[d]]);
                    c.Append((a[d]).ToLower()).Append(':');
                    n = n.TrimStart();
                    n = n.Replace("\r\n", " ");
                    n = n.Replace("\r", " ");
                    n = n.Replace("\n", " ");
                    c.Append(n).Append('\n');
                }
                string o = c.ToString();
                return o;
            }
            private string GetResource()
            {
                // In virtual-host style the bucket goes in front: with bucket "logs" an empty path
                // yields "/logs", and "a.txt" gets a slash inserted and becomes "/logs/a.txt". In path
                // style the path already starts with the bucket segment, so no bucket is put in front.
                string a = "/"+target.GetBucket();
                bool v = this.request.RequestUri.Host.EndsWith(".s3.amazonaws.com", System.StringComparison.CurrentCultureIgnoreCase);
                if (!v)
                {
                    a = "";
                }
                string b = target.GetPath();
                bool c = string.IsNullOrEmpty(b);
                if (!c)
                {
                    c = b.StartsWith("/");
                    if (!c)
                    {
                        a = a+'/';
                    }
                    a += b;
                }
                string d = a+target.BuildSubResourceQuery();
                return d;
            }
            private string ComputeSignature(string a)
            {
                System.Console.WriteLine(a);
                // The HMAC key is the UTF-8 bytes of the secret key, and the signature is the
                // Base64 form of the 20-byte SHA-1 MAC.
                byte[] b = System.Text.Encoding.UTF8.GetBytes(target.GetSecretKey());
                System.Security.Cryptography.HMACSHA1 c = new System.Security.Cryptography.HMACSHA1(b);
                try
                {
                    byte[] d = System.Text.Encoding.UTF8.GetBytes(a);
                    return System.Convert.ToBase64String(c.ComputeHash(d));
                }
                finally
                {
                    bool o = c != null;
                    if (o)
                    {
                        ((System.IDisposable)(c)).Dispose();
                    }
                }
            }
            private System.Exception CreateError(System.Net.WebResponse a)
            {
                string b = null;
                string c = null;
                // The stream is scanned for an element named Code or code, and the Message text
                // that follows it is taken.
                using (System.IO.Stream d = a.GetResponseStream())
                {
                    System.Xml.XmlTextReader n;
                    n = new System.Xml.XmlTextReader(d);
                    n.DtdProcessing = System.Xml.DtdProcessing.Ignore;
                    n.XmlResolver = null;
                    try
                    {
                        while (n.Read())
                        {
                            bool q = !(n.NodeType == System.Xml.XmlNodeType.Element);
                            if (!q)
                            {
                                string s = n.LocalName;
                                if (s != null)
                                {
                                    switch (s)
                                    {
                                        case "code":
                                        case "Code":
                                        {
                                            b = n.ReadElementContentAsString();
                                            // After ReadElementContentAsString, the reader is past
                                            // the Code end tag. If it is not on an element, it
                                            // moves forward to the Message sibling. If another
                                            // element directly follows, that element's text
                                            // becomes the message.
                                            q = n.NodeType == System.Xml.XmlNodeType.Element;
                                            if (!q)
                                            {
                                                n.ReadToNextSibling("Message");
                                            }
                                            c = n.ReadElementContentAsString();
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        bool q = n != null;
                        if (q)
                        {
                            ((System.IDisposable)(n)).Dispose();
                        }
                    }
                }
                // With no Code element found, both parts are null and the text is "() ".
                System.Exception o = new DetailedException("s3:FileService", string.Format("({0}) {1}", b, c));
                return o;
            }
        }
        /// <summary>
        /// Wraps the PUT request body. All I/O members forward to it, and only Dispose adds
        /// behaviour.
        /// </summary>
        private sealed class S3WriteStream : System.IO.Stream
        {
            S3FileService.S3Request request;
            System.IO.Stream inner;
            public S3WriteStream(S3FileService.S3Path a)
            {
                this.request = new S3FileService.S3Request(a);
                // Opening the request stream here means the PUT headers are fixed when the stream
                // is created.
                inner = this.request.OpenUploadStream();
            }
            protected override void Dispose(bool a)
            {
                // Stream.Close calls Dispose(true), so closing also sends the upload. Nulling
                // inner makes a second dispose do nothing.
                bool b = a && inner != null;
                if (b)
                {
                    inner.Close();
                    this.request.SendUpload();
                    inner = null;
                }
            }
            public override System.IAsyncResult BeginRead(byte[] a, int b, int c, System.AsyncCallback d, object e)
            {
                return inner.BeginRead(a, b, c, d, e);
            }
            public override System.IAsyncResult BeginWrite(byte[] a, int b, int c, System.AsyncCallback d, object e)
            {
                return inner.BeginWrite(a, b, c, d, e);
            }
            public override int EndRead(System.IAsyncResult a)
            {
                int b = inner.EndRead(a);
                return b;
            }
            public override void EndWrite(System.IAsyncResult a)
            {
                inner.EndWrite(a);
            }
            public override void Flush()
            {
                inner.Flush();
            }
            public override int Read(byte[] a, int b, int c)
            {
                int d = inner.Read(a, b, c);
                return d;
            }
            public override int ReadByte()
            {
                int a = inner.ReadByte();
                return a;
            }
            public override long Seek(long a, System.IO.SeekOrigin b)
            {
                long c = inner.Seek(a, b);
                return c;
            }
            public override void SetLength(long a)
            {
                inner.SetLength(a);
            }
            public override void Write(byte[] a, int b, int c)
            {
                inner.Write(a, b, c);
            }
            public override void WriteByte(byte a)
            {
                inner.WriteByte(a);
            }
            public override bool CanRead
            {
                get
                {
                    bool a = inner.CanRead;
                    return a;
                }
            }
            public override bool CanSeek
            {
                get
                {
                    bool a = inner.CanSeek;
                    return a;
                }
            }
            public override bool CanWrite
            {
                get
                {
                    bool a = inner.CanWrite;
                    return a;
                }
            }
            public override long Length
            {
                get
                {
                    long a = inner.Length;
                    return a;
                }
            }
            public override long Position
            {
                get
                {
                    long a = inner.Position;
                    return a;
                }
                set
                {
                    inner.Position = value;
                }
            }
        }
    }
}
