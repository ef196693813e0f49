/*
 * Exposes plain HTTP URLs through IFileSystem, supporting only streaming reads and writes; move,
 * delete, directory creation and GetFileSize throw NotSupportedException. Reads send a GET with
 * default credentials and return the response body. Writes return an HttpUploadStream that posts
 * whatever is written and completes the request when disposed.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Drawing.Design;
using System.Security.Permissions;
using SqlFunctions;
using System.Net;
using Microsoft.Win32.SafeHandles;

namespace SqlFunctions
{
    internal sealed class HttpFileSystem : IFileSystem
    {
#region MBM methods
        /// <summary>
        /// Unlike the Azure version, a mode without 'w' reads: "" or "r" does a GET, while "w"
        /// posts. Both 'r' and 'w' together, or any '+', throw before a request is created.
        /// </summary>
        public Stream OpenRead(string path, string mode, bool flag)
        {
            if (((mode.IndexOf('w') < 0)
                        || (mode.IndexOf('r') < 0)))
            {
            }
            else
            {
                throw new System.NotSupportedException("Can\'t read and write to HTTP files at the same time");
            }
            if ((mode.IndexOf('+') < 0))
            {
            }
            else
            {
                throw new System.NotSupportedException("Appending to HTTP files not supported at this time");
            }
            HttpWebRequest request = ((HttpWebRequest)(WebRequest.Create(path)));
            // The process's default credentials are sent with both reads and uploads.
            request.UseDefaultCredentials = true;
            if ((mode.IndexOf('w') < 0))
            {
                // Only the body stream is returned; the caller must dispose it to release the
                // response.
                HttpWebResponse response = ((HttpWebResponse)(request.GetResponse()));
                Stream responseStream = response.GetResponseStream();
                return responseStream;
            }
            else
            {
                Stream uploadStream = new HttpUploadStream(request);
                return uploadStream;
            }
        }

        public void MoveFile(string source, string target)
        {
            throw new System.NotSupportedException("Move() not supported for HTTP access");
        }

        public void DeleteFile(string path)
        {
            throw new System.NotSupportedException("Delete() not supported for HTTP access");
        }

        public void CreateDirectory(string path)
        {
            throw new System.NotSupportedException("CreateDir() not supported for HTTP access");
        }

        public string ReadAllText(string path)
        {
            System.Uri uri = new System.Uri(path);
            string fileName = System.IO.Path.GetFileName(uri.AbsolutePath);
            return fileName;
        }

        /// <summary>
        /// Always throws; the message names GetLastModified.
        /// </summary>
        public long GetFileSize(string path)
        {
            throw new System.NotSupportedException("GetLastModified() not supported for HTTP access");
        }

        public Stream OpenWrite(string path, string mode, bool flag)
        {
            // Adding 'w' turns any mode without 'r' into an upload, and a mode that holds 'r'
            // throws.
            Stream stream = this.OpenRead(path, (mode + "w"), flag);
            return stream;
        }
#endregion
#region inner classes
        /// <summary>
        /// Every Stream member forwards to the request body, and the POST is completed only when
        /// the wrapper is disposed.
        /// </summary>
        class HttpUploadStream : Stream
        {
            private HttpWebRequest request;
            private Stream stream;
    #region inner class methods
            public HttpUploadStream(HttpWebRequest webRequest)
            {
                request = webRequest;
                // The method must be set before GetRequestStream, because HttpWebRequest does not
                // allow it to change afterwards.
                request.Method = "POST";
                stream = webRequest.GetRequestStream();
            }

            protected override void Dispose(bool disposing)
            {
                // The body is disposed before GetResponse, so the request is complete when the
                // reply is read. The reply is closed at once without reading it, and setting
                // stream to null stops a second Dispose from posting again. An error status
                // surfaces here as a WebException from GetResponse.
                if (((disposing == true)
                            && (stream != null)))
                {
                    stream.Dispose();
                    request.GetResponse().Close();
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
