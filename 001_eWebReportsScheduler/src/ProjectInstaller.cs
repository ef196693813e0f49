/*
 * Installs the program as a Windows service running under the LocalService account. The service
 * name starts as a fixed default and can be extended by an optional tag read from an XML file in
 * the current directory. The XML lookup runs in the constructor after InitializeComponent, so the
 * tag-based name replaces the default set there.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.ServiceProcess;
using System.Xml;

namespace eWebReportsScheduler {
    [RunInstaller(true)]
    public class ProjectInstaller : Installer {
        private IContainer components;
        private ServiceProcessInstaller serviceProcessInstaller;
        private ServiceInstaller serviceInstaller;

        public ProjectInstaller() {
            InitializeComponent();
            string serviceName = "eWebReportsScheduler";
            // The file is looked for in the process's current directory at install time, not next
            // to the assembly.
            string configFn = Path.Combine(Environment.CurrentDirectory, "eWebReportsScheduler.xml");

            // read the service name tag from the XML config file
            try {
                // If the file or the node is absent, the default name stays.
                if (File.Exists(configFn)) {
                    XmlDocument xdoc = new XmlDocument();
                    xdoc.Load(configFn);
                    var eln = xdoc.SelectSingleNode("/eWebReportScheduler/service_name_tag");
                    if (eln != null) {
                        Console.WriteLine("found service_name_tag: " + eln.InnerText);
                        // The tag is appended, not substituted; e.g. tag "Test" gives
                        // "eWebReportsSchedulerTest".
                        serviceName += eln.InnerText;
                    }
                }
            } catch (Exception ex) {
                // A load or parse failure is only printed, and installation continues with the
                // name built so far.
                Console.WriteLine("Error reading configFn: " + configFn + Environment.NewLine + ex.Message);
            }
            serviceInstaller.DisplayName = serviceName;
            serviceInstaller.ServiceName = serviceName;
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            serviceProcessInstaller = new ServiceProcessInstaller();
            serviceInstaller = new ServiceInstaller();

            serviceProcessInstaller.Account = ServiceAccount.LocalService;
            serviceProcessInstaller.Password = null;
            serviceProcessInstaller.Username = null;

            serviceInstaller.Description = "eWebReports scheduling and remote execution service";
            serviceInstaller.DisplayName = "eWebReportsScheduler";
            serviceInstaller.ServiceName = "eWebReportsScheduler";

            Installers.AddRange(new Installer[] {
                serviceProcessInstaller,
                serviceInstaller });
        }
    }
}
