/*
 * Parses the command line, loads the patterns and runs the processor on the given folder or file.
 * The target path comes from SearchArg with no switch. The switches /?, /e, /n, /s and /x count as
 * set when SearchArg returns "true" for them, and are mapped onto CommandLineFlags. Export (/e)
 * writes the pattern files and exits before anything is processed. An empty pattern set also ends
 * the run.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;

namespace V10CodeUpg
{
    class Program
    {
        static void Main(string[] args)
        {
            CommandLineFlags options = CommandLineFlags.None;

            // With no switch given, SearchArg returns the first argument, and only if it contains
            // no '='. The target path must therefore come first, e.g. 'C:\src /n'.
            string workingPath = Utilities.SearchArg(args);

            if (string.IsNullOrWhiteSpace(workingPath))
            {
                Utilities.DumpHelp();
                return;
            }

            // /? is checked only once a target is present; with no arguments at all, help has
            // already been shown above.
            if (string.Compare(Utilities.SearchArg(args, "/?"), "true", true) == 0)
            {
                Utilities.DumpHelp();
                return;
            }

            if (string.Compare(Utilities.SearchArg(args, "/e"), "true", true) == 0)
                options |= CommandLineFlags.ExportPatterns;

            if (string.Compare(Utilities.SearchArg(args, "/n"), "true", true) == 0)
                options |= CommandLineFlags.NonRecursive;

            if (string.Compare(Utilities.SearchArg(args, "/s"), "true", true) == 0)
                options |= CommandLineFlags.SkipReadOnly;

            if (string.Compare(Utilities.SearchArg(args, "/x"), "true", true) == 0)
                options |= CommandLineFlags.ExternalPatterns;			

            if ((options & CommandLineFlags.ExportPatterns) == CommandLineFlags.ExportPatterns)
            {
                Utilities.ExportPatterns();
                return;
            }
            
            Patterns patterns = Utilities.LoadPatterns(options);

            if (patterns.Count() == 0)
            {
                Console.WriteLine(Resources.Instance.GetString("RES_NoPatterns"));
                return;
            }

            // The cursor is hidden while the spinner draws and is shown again once processing
            // ends.
            Console.CursorVisible = false;

            if (Directory.Exists(workingPath))
            {
                Console.WriteLine(Resources.Instance.GetString("RES_Working"));

                Processor.InspectFolder(workingPath, patterns, options);

                Console.WriteLine(Resources.Instance.GetString("RES_FinishedProcessing"));
            }
            else if (File.Exists(workingPath))
            {
                Processor.InspectFile(workingPath, patterns, options);

                Console.WriteLine(Resources.Instance.GetString("RES_FinishedProcessing"));
            }
            else
                Utilities.DumpHelp();

            Console.CursorVisible = true;
        }
    }

    /// <summary>
    /// Bit flags that are combined with |. Each value is a distinct power of two, so each switch
    /// can be tested on its own with &amp;.
    /// </summary>
    public enum CommandLineFlags
    {
        None = 0,
        NonRecursive = 1,
        SkipReadOnly = 2,
        ExternalPatterns = 8,
        ExportPatterns = 4
    }
}
