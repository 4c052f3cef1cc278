/*
 * Starts a built program with dotnet from the test output folder, passing each argument as a
 * separate ArgumentList entry. Returns its exit code along with everything it wrote to standard
 * output.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace tests
{
    /// <summary>
    /// Runs one of the project's programs as a user does: dotnet NAME.dll ARGS.
    /// </summary>
    static class Programs
    {
        public static int Run(string name, out string output, params string[] args)
        {
            ProcessStartInfo info = new ProcessStartInfo("dotnet");
            info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, name + ".dll"));
            foreach (string arg in args)
            {
                info.ArgumentList.Add(arg);
            }
            info.RedirectStandardOutput = true;
            using (Process process = Process.Start(info))
            {
                // Reading all output before WaitForExit keeps a full pipe from blocking the child
                // while the test waits on it.
                output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }
    }
}
