using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace WebReports.Tests
{
    /// <summary>The scheduler service in console mode on a free loopback port, in a folder of its own (jobs/, output/).</summary>
    public sealed class SchedulerProcess : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "scheduler" + Guid.NewGuid().ToString("N"));
        public readonly int Port;
        private readonly Process process;

        public SchedulerProcess()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            Port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            Directory.CreateDirectory(Dir);
            File.WriteAllText(Path.Combine(Dir, "eWebReportsScheduler.xml"), $"<eWebReportScheduler><host>127.0.0.1</host><port>{Port}</port><poll_seconds>1</poll_seconds></eWebReportScheduler>");
            string exe = Path.Combine(SiteHost.Repo, "001_eWebReportsScheduler/bin/Debug/eWebReportsScheduler.exe");
            process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" -forcenotservice") { WorkingDirectory = Dir, UseShellExecute = false, RedirectStandardOutput = true });
            process.OutputDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            for (int i = 0; ; i++, Thread.Sleep(200))
                try { new TcpClient("127.0.0.1", Port).Close(); break; } catch (SocketException) when (i < 100) { }
        }

        public void Stop()
        {
            if (!process.HasExited) process.Kill();
            process.WaitForExit();
        }

        public void Dispose()
        {
            Stop();
            Directory.Delete(Dir, true);
        }
    }
}
