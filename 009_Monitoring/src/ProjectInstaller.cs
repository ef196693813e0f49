/*
 * Marked for installer tools, which run the process and service installers set up in
 * InitializeComponent.
 */
using System.Configuration.Install;
using System.ServiceProcess;

namespace Monitoring
{
    [System.ComponentModel.RunInstaller(true)]
    public partial class ProjectInstaller : System.Configuration.Install.Installer {
        public ProjectInstaller() {
            InitializeComponent();
        }
    }
}
