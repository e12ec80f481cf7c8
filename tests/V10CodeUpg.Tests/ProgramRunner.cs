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

        /// <summary>
        /// Runs the program in a tmux terminal, since the folder spinner moves the cursor and fails
        /// when the output is redirected.
        /// </summary>
        public static void RunInTerminal(string folder, params string[] args)
        {
            string session = Path.GetFileName(folder);
            string command = "cd '" + folder + "' && LANG=en_US.UTF-8 dotnet '" + programPath + "' " + string.Join(" ", args)
                + "; tmux -L v10tests wait-for -S " + session;
            Tmux("new-session", "-d", "-s", session, "-x", "120", "-y", "30", command);
            Tmux("wait-for", session);
        }

        private static void Tmux(params string[] args)
        {
            ProcessStartInfo start = new ProcessStartInfo("tmux");
            start.ArgumentList.Add("-L");
            start.ArgumentList.Add("v10tests");
            foreach (string arg in args)
                start.ArgumentList.Add(arg);

            using (Process process = Process.Start(start))
                process.WaitForExit();
        }
    }
}
