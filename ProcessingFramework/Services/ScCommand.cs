using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace ProcessingFramework.Services
{
    /// <summary>
    /// Runs the service control command "sc" (found on PATH) without a window and collects its
    /// output.
    /// </summary>
    internal static class ScCommand
    {
        /// <summary>
        /// Runs "sc" with the arguments, each quoted as needed. Returns sc's exit code, or -1 when
        /// it could not be started or did not end within timeoutMs (it is then killed). output
        /// holds what sc wrote (standard output, then standard error) or the reason of the failure.
        /// </summary>
        internal static int Run(int timeoutMs, out string output, params string[] args)
        {
            StringBuilder line = new StringBuilder();
            foreach (string arg in args)
            {
                if (line.Length > 0)
                    line.Append(' ');
                line.Append(Quote(arg));
            }

            ProcessStartInfo info = new ProcessStartInfo("sc", line.ToString());
            info.UseShellExecute = false;
            info.CreateNoWindow = true;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            try
            {
                using (Process process = Process.Start(info))
                {
                    var stdout = process.StandardOutput.ReadToEndAsync();
                    var stderr = process.StandardError.ReadToEndAsync();
                    if (!process.WaitForExit(timeoutMs))
                    {
                        try { process.Kill(); } catch { }
                        output = "sc did not end within " + timeoutMs / 1000 + " seconds.";
                        return -1;
                    }
                    process.WaitForExit();
                    output = (stdout.Result + stderr.Result).Trim();
                    return process.ExitCode;
                }
            }
            catch (Exception ex)
            {
                output = ex.Message;
                return -1;
            }
        }

        /// <summary>
        /// Quotes one argument so that it is split back unchanged: with the Windows command line
        /// rules on Windows, and in single quotes where Mono splits the line like a POSIX shell.
        /// </summary>
        private static string Quote(string arg)
        {
            if (arg == null)
                arg = "";
            if (Path.DirectorySeparatorChar == '/')
                return "'" + arg.Replace("'", "'\\''") + "'";
            if (arg.Length > 0 && arg.IndexOfAny(new[] { ' ', '\t', '"' }) < 0)
                return arg;

            StringBuilder sb = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in arg)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                // Backslashes before a quote are doubled and the quote is escaped.
                sb.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes);
                backslashes = 0;
                sb.Append(c);
            }
            // Backslashes before the closing quote are doubled.
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }
    }
}
