/*
 * Starts built executables under mono with all three standard streams redirected and gathers what
 * they print. Start returns the running process, and Run builds on it to wait with a timeout and
 * return the exit code.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Lornevia.Tests
{
    /// <summary>Runs one of the built programs in out/ as a child process under Mono.</summary>
    internal static class MonoProcess
    {
        /// <summary>
        /// The directory holding the test assembly, where the built programs sit; it is also the
        /// default working directory.
        /// </summary>
        public static readonly string Out = Path.GetDirectoryName(typeof(MonoProcess).Assembly.Location);

        public static Process Start(string exe, string arguments, string workingDirectory = null,
            IDictionary<string, string> environment = null)
        {
            ProcessStartInfo info = new ProcessStartInfo("mono", "--debug \"" + Path.Combine(Out, exe) + "\" " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = workingDirectory ?? Out,
            };
            // MONO_IOMAP=all lets Mono resolve paths case-insensitively and with backslashes.
            // Caller entries are applied afterwards and can override it.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            if (environment != null)
            {
                foreach (KeyValuePair<string, string> e in environment)
                {
                    info.EnvironmentVariables[e.Key] = e.Value;
                }
            }
            Process process = Process.Start(info);
            // Closing stdin at once gives the child end of input, so a program reading it cannot
            // wait forever.
            process.StandardInput.Close();
            return process;
        }

        /// <summary>Runs to the end (or kills after the timeout) and gives the exit code and all it printed.</summary>
        public static int Run(string exe, string arguments, out string output, string workingDirectory = null,
            IDictionary<string, string> environment = null, int timeoutMs = 60000)
        {
            using (Process process = Start(exe, arguments, workingDirectory, environment))
            {
                // Both streams are drained concurrently, so a full pipe cannot stall the child
                // while the timeout runs.
                System.Threading.Tasks.Task<string> stdout = process.StandardOutput.ReadToEndAsync();
                System.Threading.Tasks.Task<string> stderr = process.StandardError.ReadToEndAsync();
                if (!process.WaitForExit(timeoutMs))
                {
                    process.Kill();
                    // After Kill, waiting again lets the process finish exiting so ExitCode can be
                    // read and the output tasks can complete.
                    process.WaitForExit();
                }
                output = stdout.Result + stderr.Result;
                return process.ExitCode;
            }
        }
    }
}
