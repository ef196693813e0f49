/*
 * An MVC action result that writes Data to the response as XML. It sets the response content type
 * and encoding from its own properties, which default to application/xml and UTF-8, and hands
 * serialization to Serializer in XML mode. When Data is null only those headers are set and no
 * body is written. ControllerHelper chooses it only when the selected type is exactly
 * application/xml.
 */
namespace WebReports.Rest
{
    using System;
    using System.Text;
    using System.Web;
    using System.Web.Mvc;
    using System.Xml.Serialization;

    public class XmlResult : ActionResult
    {
        public XmlResult()
        {
            ContentType = "application/xml";
            ContentEncoding = Encoding.UTF8;
            Data = null;
        }

        public string ContentType { get; set; }

        public Encoding ContentEncoding { get; set; }

        public object Data { get; set; }

        public override void ExecuteResult(ControllerContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            HttpResponseBase response = context.HttpContext.Response;

            response.ContentType = ContentType;
            response.ContentEncoding = ContentEncoding;
            if (Data != null)
            {
                HttpRequestBase request = context.HttpContext.Request;                
                response.Write(Serializer.Serialize(Data, Serializer.SerializationType.XML));
            }
        }
    }
}
