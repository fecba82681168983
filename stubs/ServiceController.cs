// Stand-in for System.ServiceProcess.ServiceController, which Mono does not implement on Linux:
// the updates Windows service is not here, so this keeps the named service's state, Running or
// Stopped, in a small file in the temp folder (missing: Stopped). Compiled in off Windows only.
using System;
using System.ComponentModel;
using System.IO;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4,
        ContinuePending = 5,
        PausePending = 6,
        Paused = 7
    }

    public class ServiceController : Component
    {
        public string ServiceName { get; set; } = "";

        string StateFile => Path.Combine(Path.GetTempPath(), ServiceName + ".service-state");

        public ServiceControllerStatus Status
        {
            get
            {
                return File.Exists(StateFile) && File.ReadAllText(StateFile).Trim() == "Running"
                    ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped;
            }
        }

        public void Refresh()
        {
        }

        public void Start()
        {
            File.WriteAllText(StateFile, "Running");
        }

        public void Stop()
        {
            File.WriteAllText(StateFile, "Stopped");
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus)
        {
            while (Status != desiredStatus)
            {
                System.Threading.Thread.Sleep(100);
            }
        }
    }
}
