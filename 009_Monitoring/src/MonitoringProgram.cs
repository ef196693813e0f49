using System.ServiceProcess;

namespace Monitoring
{
    /// <summary>
    /// Entry point. ServiceBase.Run blocks until the Service Control Manager stops the hosted
    /// service.
    /// </summary>
    static class MonitoringProgram
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[] 
            { 
                new MonitoringService() 
            };
            ServiceBase.Run(ServicesToRun);
        }
    }
}
