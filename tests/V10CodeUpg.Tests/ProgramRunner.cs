using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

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

        /// <summary>
        /// Runs the program in a tmux terminal, since the folder spinner moves the cursor and fails
        /// when the output is redirected. Each run has a tmux server of its own, as a shared one may
        /// still be shutting down after the previous run, and the run ends when the terminal's
        /// command has written a marker file.
        /// </summary>
        public static void RunInTerminal(string folder, params string[] args)
        {
            string done = Path.Combine(folder, "done");
            string command = "cd '" + folder + "' && LANG=en_US.UTF-8 dotnet '" + programPath + "' " + string.Join(" ", args)
                + "; touch '" + done + "'";
            ProcessStartInfo start = new ProcessStartInfo("tmux");
            foreach (string arg in new[] { "-L", Path.GetFileName(folder), "new-session", "-d", "-x", "120", "-y", "30", command })
                start.ArgumentList.Add(arg);

            using (Process process = Process.Start(start))
                process.WaitForExit();
            for (int waited = 0; !File.Exists(done) && waited < 60000; waited += 100)
                Thread.Sleep(100);
        }
    }
}
