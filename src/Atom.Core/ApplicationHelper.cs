using System.Diagnostics;

namespace Atom.Core
{
    /// <summary>
    /// Instances of the running application on this machine.
    /// </summary>
    public static class ApplicationHelper
    {
        /// <summary>
        /// Number of processes of the current program, this one included.
        /// </summary>
        public static int GetApplicationInstancesStarted()
        {
            using var current = Process.GetCurrentProcess();
            return Process.GetProcessesByName(current.ProcessName).Length;
        }

        /// <summary>
        /// Stops every other process of the current program; false when one could not be stopped.
        /// </summary>
        public static bool KillApplicationInstancesStarted()
        {
            using var current = Process.GetCurrentProcess();
            bool ok = true;
            foreach (var p in Process.GetProcessesByName(current.ProcessName))
            {
                if (p.Id == current.Id)
                    continue;
                try
                {
                    p.Kill();
                    p.WaitForExit(5000);
                }
                catch (Exception)
                {
                    ok = false;
                }
            }
            return ok;
        }
    }
}
