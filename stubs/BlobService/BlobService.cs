// Stand-in for an Azure storage account's blob service (the cloud store that General.TempCloudService names), for the
// requests the storage client package sends: create a container (PUT ?restype=container), list its blobs
// (GET ?restype=container&comp=list), put, get (whole or a range), look up (HEAD) and delete a blob.
// `BlobService.exe <port> <folder>` serves http://127.0.0.1:<port>/ and keeps each container as a folder and each blob as
// a file under <folder>, by the request's path (/<account>/<container>/<blob> when the connection string's BlobEndpoint
// is http://127.0.0.1:<port>/<account>). Requests are not checked for their signature.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace Stubs
{
    public static class BlobService
    {
        static string root;

        public static void Main(string[] args)
        {
            root = Path.GetFullPath(args[1]);
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + int.Parse(args[0]) + "/");
            listener.Start();
            Console.WriteLine("listening");
            while (true)
            {
                var context = listener.GetContext();
                try
                {
                    Answer(context.Request, context.Response);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                    Error(context.Response, 500, "InternalError");
                }
                context.Response.Close();
            }
        }

        static void Answer(HttpListenerRequest request, HttpListenerResponse response)
        {
            string path = Path.Combine(root, Uri.UnescapeDataString(request.Url.AbsolutePath).Trim('/'));
            response.Headers["x-ms-version"] = request.Headers["x-ms-version"] ?? "2019-07-07";
            response.Headers["x-ms-request-id"] = Guid.NewGuid().ToString();
            if (request.QueryString["restype"] == "container")
            {
                if (request.HttpMethod == "PUT")
                {
                    if (Directory.Exists(path))
                    {
                        Error(response, 409, "ContainerAlreadyExists");
                        return;
                    }
                    Directory.CreateDirectory(path);
                    Stamp(response, path, 201);
                }
                else if (!Directory.Exists(path))
                {
                    Error(response, 404, "ContainerNotFound");
                }
                else if (request.QueryString["comp"] == "list")
                {
                    List(response, path, request.Url.GetLeftPart(UriPartial.Path).TrimEnd('/'));
                }
                else
                {
                    Stamp(response, path, 200);
                }
                return;
            }
            if (request.HttpMethod == "PUT")
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                using (var file = File.Create(path))
                {
                    request.InputStream.CopyTo(file);
                }
                Stamp(response, path, 201);
                return;
            }
            if (!File.Exists(path))
            {
                Error(response, 404, "BlobNotFound");
                return;
            }
            if (request.HttpMethod == "DELETE")
            {
                File.Delete(path);
                response.StatusCode = 202;
                return;
            }
            Send(request, response, path);
        }

        /// <summary>A blob's content (GET) or only its headers (HEAD), whole or the range asked for (x-ms-range or Range).</summary>
        static void Send(HttpListenerRequest request, HttpListenerResponse response, string path)
        {
            byte[] data = File.ReadAllBytes(path);
            long start = 0;
            long end = data.Length - 1;
            string range = request.Headers["x-ms-range"] ?? request.Headers["Range"];
            Stamp(response, path, 200);
            if (range != null && range.StartsWith("bytes=") && data.Length > 0)
            {
                string[] bounds = range.Substring(6).Split('-');
                start = long.Parse(bounds[0]);
                end = bounds.Length > 1 && bounds[1] != "" ? Math.Min(long.Parse(bounds[1]), end) : end;
                response.StatusCode = 206;
                response.Headers["Content-Range"] = "bytes " + start + "-" + end + "/" + data.Length;
            }
            response.Headers["x-ms-blob-type"] = "BlockBlob";
            response.ContentType = "application/octet-stream";
            response.ContentLength64 = end - start + 1;
            if (request.HttpMethod == "GET")
            {
                response.OutputStream.Write(data, (int)start, (int)(end - start + 1));
            }
        }

        /// <summary>The container's blobs (names relative to its folder, '/' between folders) as the service's XML listing.</summary>
        static void List(HttpListenerResponse response, string folder, string url)
        {
            int slash = url.LastIndexOf('/');
            var blobs = Directory.GetFiles(folder, "*", SearchOption.AllDirectories).Select(f => new FileInfo(f)).OrderBy(f => f.FullName, StringComparer.Ordinal);
            var xml = new XElement("EnumerationResults", new XAttribute("ServiceEndpoint", url.Substring(0, slash + 1)),
                new XAttribute("ContainerName", Uri.UnescapeDataString(url.Substring(slash + 1))), new XElement("Blobs",
                blobs.Select(f => new XElement("Blob",
                    new XElement("Name", f.FullName.Substring(folder.Length + 1).Replace(Path.DirectorySeparatorChar, '/')),
                    new XElement("Properties",
                        new XElement("Last-Modified", f.LastWriteTimeUtc.ToString("R")),
                        new XElement("Etag", ETag(f.FullName)),
                        new XElement("Content-Length", f.Length),
                        new XElement("BlobType", "BlockBlob"))))),
                new XElement("NextMarker"));
            Write(response, 200, "application/xml", "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + xml);
        }

        static void Stamp(HttpListenerResponse response, string path, int status)
        {
            response.StatusCode = status;
            response.Headers["ETag"] = ETag(path);
            response.Headers["Last-Modified"] = (File.Exists(path) ? File.GetLastWriteTimeUtc(path) : Directory.GetLastWriteTimeUtc(path)).ToString("R");
        }

        static string ETag(string path)
        {
            return "\"0x" + (File.Exists(path) ? File.GetLastWriteTimeUtc(path) : Directory.GetLastWriteTimeUtc(path)).Ticks.ToString("X") + "\"";
        }

        static void Error(HttpListenerResponse response, int status, string code)
        {
            response.Headers["x-ms-error-code"] = code;
            Write(response, status, "application/xml", "<?xml version=\"1.0\" encoding=\"utf-8\"?><Error><Code>" + code + "</Code><Message>" + code + "</Message></Error>");
        }

        static void Write(HttpListenerResponse response, int status, string contentType, string text)
        {
            byte[] body = Encoding.UTF8.GetBytes(text);
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
        }
    }
}
