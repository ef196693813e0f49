using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

using WebReports.Api.Common;

namespace WebReports.HttpResource
{
	/// <summary>
	/// Script resource HTTP Handler.
	/// Retrieves script contents.
	/// </summary>
	internal class ScriptResourceHttpHandler : IHttpHandler
	{
        /// <summary>
        /// ETags are keyed by ES level plus the raw "s" value and are computed once per process, so
        /// a script changed on disk keeps its old ETag until the application restarts.
        /// </summary>
        private static readonly Dictionary<string, string> responseBodyHashCache = new Dictionary<string,string>();
        private static readonly HashSet<string> ETagScripts = new HashSet<string>() 
        { 
            "LanvalinApi"
        };

        /// <summary>
        /// Called for processing scripts passed in through context.
        /// </summary>
        /// <param name="context">
        /// Context.
        /// </param>
        public void ProcessRequest(HttpContext context)
        {
            HttpResponse response = context.Response;

            try
            {
                StringBuilder jsScripts = new StringBuilder("");
                // A missing "s" throws here and yields the alert script.
                string[] scriptsToLoad = context.Request.QueryString["s"].Split(',');


                // The pattern matches any IE version (an IE or MSIE token, or Trident 7 with an rv
                // token, as IE 11 sends); every match is served ES5.
                bool isIE = new Regex(@"(?:\b(MS)?IE\s+|\bTrident\/7\.0;.*\s+rv:)(\d+)").IsMatch(context.Request.UserAgent);
                string cacheKey = ((isIE) ? "es5" : "es6") + "~" + context.Request.QueryString["s"];

                string eTagHeader = null;
                foreach (string scriptToLoad in scriptsToLoad)
                {
                    // fd is never assigned, so the dispose below never runs.
                    Stream fd = null;
                    try
                    {
                        LoadScript(scriptToLoad, jsScripts, fd, isIE);

                        //  Script load ordering is not guaranteed, but will result in application errors
                        //  if the LanvalinApi.js is loaded before the settings.
                        //  As such, the JS API scripts are loaded together with the API script.
                        if (scriptToLoad == "LanvalinApi")
                        {   
                            LoadJsApiScripts(jsScripts, fd, isIE);
                        }
                    }
                    finally
                    {
                        if (fd != null)
                        {
                            fd.Dispose();
                        }
                    }
                }

                string js = jsScripts.ToString();
                byte[] data = Encoding.UTF8.GetBytes(js);

                //  We are only going to ETag on individual scripts (e.g contains a single script
                //  to load)
                if (scriptsToLoad.Length == 1 && ETagScripts.Contains(scriptsToLoad[0]))
                {
                    // The lock guards the shared dictionary, since handlers run concurrently.
                    lock (responseBodyHashCache)
                    {
                        if (responseBodyHashCache.ContainsKey(cacheKey))
                        {
                            eTagHeader = responseBodyHashCache[cacheKey];
                        }
                        else
                        {
                            // The hash is taken over the uncompressed bytes, so gzip and plain
                            // responses share one ETag.
                            byte[] checksum = SHA256.Create().ComputeHash(data);
                            StringBuilder hash = new StringBuilder();
                            foreach (byte x in checksum)
                            {
                                hash.Append(String.Format("{0:x2}", x));
                            }
                            eTagHeader = hash.ToString();

                            responseBodyHashCache.Add(cacheKey, eTagHeader);
                        }
                    }
                }

                if (CanGZip(context.Request))
                {
                    data = Compress(data);
                    response.AppendHeader("Content-Encoding", "gzip");
                }
                else
                {
                    response.AppendHeader("Content-Encoding", "utf-8");
                }

                response.AppendHeader("Content-Length", data.Length.ToString());
                response.ContentType = "application/x-javascript";
                response.ContentEncoding = Encoding.UTF8;

                if (String.IsNullOrEmpty(eTagHeader))
                {
                    //  The browser caches the file permanently.
                    //  Requests to load the script file with the same content will load it from the cache without going
                    //  to server
                    response.Cache.SetCacheability(System.Web.HttpCacheability.Public);
                    response.Cache.SetExpires(DateTime.MaxValue);
                    response.Cache.SetValidUntilExpires(true);
                }
                else
                {
                    //  The content may still be cached on client machine
                    //   If cached, the browser will send a request with If-None-Match set to cached ETag.
                    //   If its the same as the one we are giving, the server should be returning 304.
                    string requestETag = context.Request.Headers["If-None-Match"];
                    if (!String.IsNullOrEmpty(requestETag) && requestETag == eTagHeader)
                    {
                        // The 304 return skips the body; the headers already added are still sent,
                        // and the finally block still flushes.
                        response.StatusCode = 304;
                        return;
                    }

                    //  The ETag header is set to the generated checksum value
                    response.Headers.Add("ETag", eTagHeader);
                }

                response.OutputStream.Write(data, 0, data.Length);
            }
            catch
            {
                response.ContentType = "text/plain";
                response.ContentEncoding = Encoding.UTF8;
                // The error text is valid JavaScript, so a script tag that loads it shows an alert
                // instead of failing silently.
                response.Write("alert('Error loading script; unable to continue properly');");
            }
            finally
            {
                response.Flush();
            }
        }

        /// <summary>
        /// Gets a value indicating whether another request can use the <see
        /// cref="T:System.Web.IHttpHandler"/> instance.
        /// </summary>
        public bool IsReusable {
			get {
			return false;
			}
		}

        public static bool CanGZip(HttpRequest request)
		{
			string acceptEncoding = request.Headers["Accept-Encoding"];
			return !String.IsNullOrEmpty( acceptEncoding ) &&
				 ( acceptEncoding.Contains( "gzip" ) || 
				 acceptEncoding.Contains( "deflate" ) );
		}

        public static byte[] Compress(byte[] uncompressedBuffer)
		{
			using ( MemoryStream compressStream = new MemoryStream() )
			using ( GZipStream zipStream = new GZipStream( compressStream, CompressionMode.Compress, true ) )
			{
				zipStream.Write( uncompressedBuffer, 0, uncompressedBuffer.Length );
				// Close writes the gzip footer and must come before ToArray; leaveOpen keeps the
				// memory stream readable.
				zipStream.Close();
				return compressStream.ToArray();
			}
		}

        private void LoadScript(string scriptName, StringBuilder allScripts, Stream srcStream, bool isIE)
        {
            string script = Utilities.GetClientScript(scriptName + ".js", ((isIE) ? SupportedECMAScriptVersion.ES5 : SupportedECMAScriptVersion.ES6));

            // Append the scripts in the matching order
            allScripts.AppendLine(script);
        }

        private void LoadJsApiScripts(StringBuilder allScripts, Stream srcStream, bool isIE)
        {
            string[] jsApiScriptsToLoad = 
            {
                //  These used to be served up the server as part of window.settings, but that's
                //   no longer the case.  Longer operations causing slow responses to load
                //   the page was causing a DOS of sorts to the server, so we are now
                //   loading these in later as we need the info available.
                "FiltersParametersJsApiValues"
            };
            foreach (string scriptToLoad in jsApiScriptsToLoad)
            {
                LoadScript(scriptToLoad, allScripts, srcStream, isIE);
            }
        }

    }
}
