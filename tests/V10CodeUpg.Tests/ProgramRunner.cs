using System;
using System.Diagnostics;
using System.IO;

namespace V10CodeUpg.Tests
{
    /// <summary>
    /// Starts the built program as a user does: a child process with an English UI language, in a
    /// folder of its own as current directory.
    /// </summary>
    static class ProgramRunner
    {
        private static readonly string programPath = Path.Combine(AppContext.BaseDirectory, "V10CodeUpg.dll");

        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "v10test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static string Run(string folder, params string[] args)
        {
            ProcessStartInfo start = new ProcessStartInfo("dotnet") { WorkingDirectory = folder, RedirectStandardOutput = true };
            start.ArgumentList.Add(programPath);
            foreach (string arg in args)
                start.ArgumentList.Add(arg);
            start.Environment["LANG"] = "en_US.UTF-8";

            using (Process process = Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }
    }
}
