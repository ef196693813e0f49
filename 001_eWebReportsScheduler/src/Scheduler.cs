/*
 * Starts a single shared SchedulerService either under the Windows service control manager or as a
 * console app. The mode depends on whether the session is interactive, and an optional first
 * argument can override it. In service mode, the Scheduler ServiceBase forwards its OnStart and
 * OnStop callbacks to that static SchedulerService. RunAsService is called first, then
 * ServiceBase.Run blocks until the service stops. Logging is shut down after either mode returns.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.ServiceProcess;
using log4net;
using WebReports.Api.Common;
using WebReports.Api.Scheduler;

namespace eWebReportsScheduler {
    class Scheduler : ServiceBase {
        private static log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Static so that Main and the service callbacks reach the same instance; it must be
        /// created before ServiceBase.Run triggers OnStart.
        /// </summary>
        private static SchedulerService schedulerService;

        private System.ComponentModel.IContainer components;

        static void Main(string[] args) {
            schedulerService = new SchedulerService();
            ServiceBase serviceBase = new Scheduler();

            Utilities.InitializeSyncfusionLicense();

            // determine if running interactively or as a service
            bool asService = !Environment.UserInteractive;
            // Only the first argument is checked, without regard to case; an unknown option is
            // logged and the mode detected above is kept.
            if (args.Length > 0) {
                switch (args[0].ToLower()) {
                    case "-forcenotservice":
                        asService = false;
                        break;
                    case "-forceservice":
                        asService = true;
                        break;
                    default:
                        log.Error("Unknown command line option:" + args[0]);
                        break;
                }
            }
            if (asService) {
                // Points relative file paths at the executable's folder rather than at whatever
                // directory the service was started in.
                Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);

                schedulerService.RunAsService();
                try {
                    ServiceBase.Run(serviceBase);
                } catch (Exception ex) {
                    // The failure is recorded in the Windows event log and then rethrown, which
                    // ends Main without the termination log line.
                    EventLogger.WriteToEventLog("Caught a general exception:" + ex.Message, EventLogEntryType.Error);
                    throw ex;
                }
            } else {
                schedulerService.RunAsConsoleApp();
            }

            log.Info("******** System Termination *********");
            log4net.LogManager.Shutdown();
        }

        public Scheduler() {
            InitializeComponent();
        }

        protected override void OnStart(string[] args) {
            EventLogger.WriteToEventLog("OnStart Was Seen", EventLogEntryType.Information);
            base.OnStart(args);
            schedulerService.OnStart();
        }

        protected override void OnStop() {
            EventLogger.WriteToEventLog("OnStop Was Seen", EventLogEntryType.Information);
            // Any exception from the base or scheduler stop is written to the event log and
            // swallowed, so the stop request itself does not fail.
            try {
                log.Info("Processing OnStop Request");
                base.OnStop();

                schedulerService.OnStop();
            } catch (Exception ex) {
                EventLogger.WriteToEventLog("Processing Service Stop Request Exception:" + ex.Message, EventLogEntryType.Error);
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.ServiceName = "Scheduler";
        }
    }
}
