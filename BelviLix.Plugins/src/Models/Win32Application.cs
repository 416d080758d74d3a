/*
 * Wraps an executable path and runs it with the given arguments in a normal window, blocking until
 * the process exits and returning its exit code, or -1 when no path was given.
 */
using System.Diagnostics;

namespace BelviLix.Plugins.Models
{
    public class Win32Application
    {
        string executable;

        public Win32Application(string executableFileWithPath)
        {
            executable = executableFileWithPath;
        }

        public int Run(string arguments)
        {
            if (string.IsNullOrEmpty(executable)) return -1;

            var startInformation = new ProcessStartInfo();
            startInformation.Arguments = arguments;
            startInformation.FileName = executable;
            startInformation.WindowStyle = ProcessWindowStyle.Normal;

            var exitCode = -1;

            using (var process = Process.Start(startInformation))
            {
                process.WaitForExit();
                exitCode = process.ExitCode;
            }

            return exitCode;
        }
    }
}
