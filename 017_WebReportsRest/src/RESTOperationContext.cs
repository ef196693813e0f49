using System.Collections.Generic;

namespace WebReports.Rest
{
    using System.ServiceModel;
    using System.Web;

    /// <summary>
    /// This class is used to maintain the current sid within the controllerContext
    /// for multithreaded access.  HttpContext.Current.Session contains an IDictionary
    /// of the current session variables as a static member, and since this is used in
    /// a multithreaded environment, race conditions exist when setting the value across
    /// multiple threads simultaneously.
    /// </summary>
    public class RESTOperationContext : IExtension<OperationContext>
    {
        public string SID { get; set; }

        /// <summary>
        /// Instances come only from Current, which keeps one per OperationContext.
        /// </summary>
        private RESTOperationContext()
        {
        }

        public void Attach(OperationContext owner)
        {
            // Do nothing.
        }

        public void Detach(OperationContext owner)
        {
            // Do nothing.
        }

        public static RESTOperationContext Current
        {
            get
            {
                // This requires a running WCF operation. OperationContext.Current is null outside
                // one, and this line would throw.
                RESTOperationContext extension = OperationContext.Current.Extensions.Find<RESTOperationContext>();
                if (extension == null)
                {
                    extension = new RESTOperationContext();
                    // The extension is added on first access, so later reads within the same
                    // operation get the same SID.
                    OperationContext.Current.Extensions.Add(extension);
                }
                return extension;
            }
        }
    }
}
