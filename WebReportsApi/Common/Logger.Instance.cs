namespace WebReports.Api.Common
{
    // The form user code (004) gets a logger in.
    public partial class Logger
    {
        public static Logger Instance(string name)
        {
            return Log.GetLogger(name);
        }
    }
}
