using System;
using System.Web;
using System.Text;
using System.IO;
using WebReports.Api.Common;
using WebReports.Api.CloudStorage;
using System.Threading;

namespace WebReports.HttpResource
{
	
	/// <summary>
	/// Image resource HTTP Handler.
	/// Retrieves image file contents.
	/// </summary>
	public class ImageResourceHttpHandler : IHttpHandler
	{
        private static readonly Logger logger = Log.GetLogger("Lanvalin Logger");
		
		#region Public Methods

		/// <summary>
		/// Process the request.  Retrieves an image from the file system.
		/// </summary>
		/// <param name='context'>
		/// The current context.
		/// </param>
		public void ProcessRequest( HttpContext context )
		{
			var response = context.Response;
			string imagePath = string.Empty;

			try
			{
                // The folder and the file name arrive encrypted in "t" and "f" and are decrypted
                // here before use.
                string tempFilePath = SymmetricCryptography.DecryptData(context.Request.QueryString["t"]);
                string filenameWithExt = SymmetricCryptography.DecryptData(context.Request.QueryString["f"]);
                imagePath = Utilities.CombinePath(tempFilePath, filenameWithExt);

                // "c" carries the encrypted cloud service; without it the image has to exist
                // locally already.
                if (!string.IsNullOrEmpty(context.Request.QueryString["c"]))
                {
                    DownloadImageFromCloudIfNeeded(imagePath, context.Request.QueryString["c"], tempFilePath);
                }

				// The MIME subtype is the file extension without its dot, for example "chart.png"
				// gives "image/png". A name with no extension makes Substring(1) throw, and the
				// request falls to the error path.
				response.ContentType = string.Format( "image/{0}", Path.GetExtension( filenameWithExt ).Substring( 1 ) );

                response.Cache.SetCacheability(HttpCacheability.Public);
                // Browsers and proxies may cache each image for 365 days.
                response.Cache.SetMaxAge(new TimeSpan(365, 0, 0, 0));  // only store an image for some size of time

				// Return the file
				response.TransmitFile(imagePath);
			}
			catch(Exception ex)
			{
                try
                {
				    logger.ErrorFormat("Error loading image; {0}\n{1}\n{2}", imagePath, ex.Message, ex.StackTrace);
                }
                catch { }

				response.ContentType = "text/plain";
				response.ContentEncoding = Encoding.UTF8;
				response.Write( "Error loading image; unable to continue properly" );
			}
			finally
			{
				response.Flush();
			}	
		}

        private static void DownloadImageFromCloudIfNeeded(string fullImageFilepath, string cloudTempServiceEncryptedString, string tempPath)
        {
            string imageFilename = Path.GetFileName(fullImageFilepath);

            // A named system mutex keyed by the file name stops concurrent requests for the same
            // image from downloading it twice; requests for different images do not block each
            // other.
            using (Mutex imageDownloadMutex = new Mutex(false, imageFilename))
            {
                // Need to wait a lot longer than the 1000ms default timeout because in my testing I found that if you 
                //  request 75 images at a time, that the javascript seems to fire 12 times a second and each time
                //  actually makes an HTTP request for more images even before all of the previous ones are fully loaded.
                //  This causes the last few images to sit in the queue waiting for a cloud download for like 2 or 3 seconds.
                if (!imageDownloadMutex.WaitOne(10000))
                {
                    throw new Exception("Could not aquire image file cloud download mutex");
                }

                try
                {
                    // This existence check runs while the mutex is held, so a request that waited
                    // finds the file already fetched and skips the download.
                    if (File.Exists(fullImageFilepath) == false)
                    {
                        string decryptedCloudService = SymmetricCryptography.DecryptData(cloudTempServiceEncryptedString);
                        if (string.IsNullOrWhiteSpace(decryptedCloudService))
                        {
                            // An empty cloud service with no local file means the image cannot be
                            // produced.
                            throw new Exception("File does not exist");
                        }

                        PageInfo pageInfo = new PageInfo(true, true, false) { SetupData = new SetupData() };
                        pageInfo.SetupData.SetTempPath(tempPath);
                        pageInfo.SetupData.General.TempCloudService = decryptedCloudService;
                        CloudStorageBase.RetrieveTempFile(pageInfo, fullImageFilepath, CloudStoragePathType.Temp, false);
                    }
                }
                finally
                {
                    // The mutex is released only after WaitOne succeeded, because a timeout throws
                    // before this try block is entered.
                    imageDownloadMutex.ReleaseMutex();
                }
            }
        }

		#region IHttpHandler Implementation

		/// <summary>
		/// Gets a value indicating whether another request can use the <see
		/// cref="T:System.Web.IHttpHandler"/> instance.
		/// </summary>
		public bool IsReusable
		{
			get 
			{ 
				return false; 
			}
		}
		#endregion

		#endregion

	}
}
