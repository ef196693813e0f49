using log4net;

namespace WebReports.Api.Common
{
    // Plug-in's share of Logger until the owner's files land: a named log4net logger.
    public partial class Logger
    {
        public static ILog Instance(string name)
        {
            return LogManager.GetLogger(name);
        }
    }
}
