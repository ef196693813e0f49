using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Text;
using System.Text.RegularExpressions;

using WebReports.Api.Common;

namespace WebReports.HttpResource
{
    /// <summary>
    /// Language resource HTTP Handler.
    /// Retrieves language contents.
    /// </summary>
    public class LanguageResourceHttpHandler : IHttpHandler
    {
        /// <summary>
        /// Language text is served as JSON with an ETag taken from the dictionary's LanguageGuid,
        /// so unchanged text is answered with 304.
        /// </summary>
        private static readonly Logger logger = Log.GetLogger("Lanvalin Logger");


        /// <summary>
        /// Static constructor
        /// </summary>
        static LanguageResourceHttpHandler()
        {
            string folder = Path.Combine(Utilities.GetApplicationDir(""), "Config", "Languages");

            // Initialize the List of language files
            DirectoryInfo di = new DirectoryInfo(folder);
            // The result is discarded; the call only fails early if the Languages folder is
            // missing, which makes the type initializer throw.
            di.GetFiles("*.xml");

            // The watcher's Changed handler does nothing, so edits to the language files trigger
            // no action here.
            CreateFileWatcher(folder);
        }

        /// <summary>
        /// The method that actually reads in and return the language file.
        /// </summary>
        /// <param name="context">
        /// Context.
        /// </param>
        public void ProcessRequest(HttpContext context)
        {
            HttpResponse response = context.Response;

            try
            {
                string language;

                // max-age=0 makes the browser revalidate on every use, which is what lets the ETag
                // check below take effect.
                response.AppendHeader("Cache-Control", "public,max-age=0");

                language = context.Request.QueryString.Get("language");

                // This constructor sets up the dictionary correctly
                LanguageDictionary languageDictionary = new LanguageDictionary(language, null);

                // The comparison is exact, so a quoted or weak ETag sent by a proxy never matches
                // and the full body is sent again.
                if (context.Request.Headers["If-None-Match"] == languageDictionary.LanguageGuid.ToString())
                {
                    if (logger.IsDebugEnabled) logger.Debug("Client has the latest language info for " + language);
                    response.StatusCode = 304;
                }
                else
                {
                    if (logger.IsDebugEnabled) logger.Debug("Client does not have a current version of " + language + ". Browser:" + context.Request.Headers["If-None-Match"] + " Latest:" + languageDictionary.LanguageGuid);

                    response.AppendHeader("ETag", languageDictionary.LanguageGuid.ToString());

                    string json = Json.Serialize(languageDictionary.Dict);
                    // Empty Tooltip, Image and Html members are stripped to shrink the payload.
                    // Only entries preceded by a comma are removed, so an empty one in the first
                    // position of an object stays.
                    json = Regex.Replace(json, ",\"(Tooltip|Image|Html)\":\"\"", "");

                    byte[] data = Encoding.UTF8.GetBytes(json);

                    if (ScriptResourceHttpHandler.CanGZip(context.Request))
                    {
                        data = ScriptResourceHttpHandler.Compress(data);
                        response.AppendHeader("Content-Encoding", "gzip");
                    }
                    else
                    {
                        response.AppendHeader("Content-Encoding", "utf-8");
                    }

                    response.AppendHeader("Content-Length", data.Length.ToString());
                    context.Response.ContentType = "application/json";
                    response.OutputStream.Write(data, 0, data.Length);
                }
            }
            catch (Exception ex)
            {
                try
                {
                    logger.ErrorFormat("Error loading language file; {0}\n{1}", ex.Message, ex.StackTrace);
                }
                catch { }
                response.ContentType = "text/plain";
                response.ContentEncoding = Encoding.UTF8;
                response.Write("Error loading language file; unable to continue properly");
            }
            finally
            {
                response.Flush();
            }
        }


        /// <summary>
        /// Creates the file watcher for language file change notifications.
        /// </summary>
        /// <param name="path">
        /// Path.
        /// </param>
        public static void CreateFileWatcher(string path)
        {
            // Create a new FileSystemWatcher and set its properties.
            FileSystemWatcher watcher = new FileSystemWatcher();
            watcher.Path = path;

            // Watch for changes in LastWrite times, file names and security settings.
            watcher.NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.FileName | NotifyFilters.Security;

            // Only watch xml files.
            watcher.Filter = "*.xml";

            // Add event handlers.
            watcher.Changed += new FileSystemEventHandler(OnChanged);

            // Begin watching.
            watcher.EnableRaisingEvents = true;
        }


        /// <summary>
        /// Handles the Changed event of the watcher control.
        /// </summary>
        /// <param name='source'>
        /// Source.
        /// </param>
        /// <param name='e'>
        /// File System Event Arguments.
        /// </param>
        private static void OnChanged(object source, FileSystemEventArgs e)
        {
            // Nothing to do here anymore
        }

        public bool IsReusable
        {
            get
            {
                return false;
            }
        }

    }
}
