using log4net;
using System;
using System.Configuration;
using System.Linq;
using System.ServiceProcess;
using System.Threading;

namespace Monitoring
{
    public partial class MonitoringService : ServiceBase
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public MonitoringService()
        {
            // log4net is configured before anything logs. A failure is rethrown, so the service
            // fails to construct rather than running without logs.
            try
            {
                // Initialize log4net configuration
                log4net.Config.XmlConfigurator.Configure();
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception during log4net init: " + e.Message);
                throw e;
            }
            log.Info("Monitoring Service Initializing.");
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            log.Info("Monitoring Service starting.");
            // Make sure the database schema is up to date
            if (MonitoringUtilities.CheckDbSchemaChanges())
            {
                // This starts the infinite loop
                ScheduleService();
                // If the schema check fails, OnStart still returns normally, so the service shows
                // as running with no timers scheduled.
                log.Info("Monitoring Service started.");
            }
        }
        protected override void OnStop()
        {
            log.Info("Monitoring Service stopped.");
            // Both timers stay null when the schema check failed at start.
            if (ExtractionTimer != null)
            {
                ExtractionTimer.Dispose();
            }
            if (StatisticsTimer != null)
            {
                StatisticsTimer.Dispose();
            }
        }

        // Sets up the one-shot timers; each time a due time elapses the callback runs
        // and then schedules the next run.
        public void ScheduleService(string monitorDetails = null)
        {
            try
            {
                // A null argument schedules both timers at startup. Each callback passes its own
                // mode, so only its own timer is recreated.
                if (monitorDetails == null || monitorDetails == "extractAll")
                {
                    // Timers are one-shot (the period is Infinite), and the delay is measured from
                    // now. Runs never overlap, but they drift by the collection time: a 60-minute
                    // interval with a 2-minute run starts every 62 minutes.
                    int dueTime = calcDueTime(ConfigurationManager.AppSettings["ExtractionIntervalMinutes"]);
                    TimeSpan delay = TimeSpan.FromMilliseconds(dueTime);
                    log.DebugFormat("Monitoring Full Extraction Service to run again after: {0:D2}h:{1:D2}m:{2:D2}s:{3:D3}ms", delay.Hours, delay.Minutes, delay.Seconds, delay.Milliseconds);
                    // Start the infinite loop for the full statistics, scheduler details and web app details, false it's not a stats-only run
                    ExtractionTimer = new Timer(new TimerCallback(MonitoringTimerCallback), false, dueTime, System.Threading.Timeout.Infinite);
                }

                if (monitorDetails == null || monitorDetails == "statisticsOnly")
                {
                    int dueTime = calcDueTime(ConfigurationManager.AppSettings["StatisticsIntervalMinutes"]);
                    TimeSpan delay = TimeSpan.FromMilliseconds(dueTime);
                    log.DebugFormat("Monitoring Stats Only Service to run again after: {0:D2}h:{1:D2}m:{2:D2}s:{3:D3}ms", delay.Hours, delay.Minutes, delay.Seconds, delay.Milliseconds);
                    // A state of true marks a stats-only run. The callback unboxes it to decide
                    // whether web apps are polled.
                    StatisticsTimer = new Timer(new TimerCallback(MonitoringTimerCallback), true, dueTime, System.Threading.Timeout.Infinite);
                }
            }
            catch (Exception ex)
            {
                //Stop loop at exception and make a note in the logs and then attempt to stop the service.
                log.ErrorFormat("Monitoring Service Error on: {0}{1} ", ex.Message, ex.StackTrace);
                // The service stops itself, whatever name the installer registered it under. Any
                // exception here, such as a bad interval setting, ends the polling loop.
                Stop();
            }
        }

        private void MonitoringTimerCallback(object state)
        {
            // Retrieve Monitoring info from Scheduler and Web App hosts.
            bool statsOnly = (bool)state;
            try
            {
                MonitoringUtilities.GetSchedulerDetails( statsOnly );
                if (!statsOnly)
                {
                    // webAppUri is a comma-separated list. Entries are trimmed, and each must end with
                    // "/" as GetWebAppDetails expects.
                    foreach (string uri in ConfigurationManager.AppSettings["webAppUri"].Split(',').Select(s => s.Trim()).ToArray())
                    {
                        MonitoringUtilities.GetWebAppDetails(uri);
                    }
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("Monitoring Service Error on: {0}{1} ", ex.Message, ex.StackTrace);
            }

            // Once complete, schedule the next run after calculating the next due time (how long to wait before running to the next scheduled timeslot).
            ScheduleService(statsOnly ? "statisticsOnly" : "extractAll");
        }

        /// <summary>
        /// Turns an interval in minutes into a timer delay in milliseconds, so "15" gives about
        /// 900000. A null setting gives 0, and non-numeric text throws. Delays beyond Int32
        /// milliseconds (about 35791 minutes) overflow in the conversion below.
        /// </summary>
        private int calcDueTime(string intervalMinutes)
        {
            // First get the polling interval in minutes and determine the corresponding number of milliseconds.
            int pollingInterval = Convert.ToInt32(intervalMinutes);

            // Now calculate a due time for when the next polling activity will occur (should be in the future).
            DateTime nextRun = DateTime.Now.AddMinutes(pollingInterval);

            // Make sure the polling interval isn't in the past.  If it is, add the polling interval again.  This is
            // to compensate for when the app is started at the same time as it is supposed to run (it grabs info from
            // a remote resource, so it won't be ready to use yet and it will think it's too late).
            if (DateTime.Now > nextRun)
            {
                nextRun = nextRun.AddMinutes(pollingInterval);
            }

            // Finally subtract the current time from the whenever the next polling activity is scheduled in order to 
            // determine the number of milliseconds that the timer has to delay before running. 
            TimeSpan ts = nextRun.Subtract(DateTime.Now);
            return Convert.ToInt32(ts.TotalMilliseconds);
        }
    }
}
