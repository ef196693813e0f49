/*
 * Success reply built by ProcessRequest: the return value in value, with isError left false.
 */
namespace WebReports.Ajax
{
    internal class AjaxResponse
    {
        public object value;
        public bool isError;
    }
}
