/*
 * Calls the argument parser and the processing methods directly, in the test process, on files in
 * fresh temporary folders. The expected values show how switches are read, how rules chain and
 * ignore case, and which file names are processed at all.
 */
using System.IO;
using Xunit;

namespace V10CodeUpg.Tests
{
    /// <summary>
    /// The rules the jobs rest on, in-process: argument parsing, rule application and file selection.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void SearchArgFindsTargetSwitchesAndValues()
        {
            // Without a switch name, the first argument is returned as the target only when it is
            // not a switch itself.
            Assert.Equal("a.bas", Utilities.SearchArg(new[] { "a.bas", "/n" }));
            Assert.Equal(string.Empty, Utilities.SearchArg(new[] { "/k=v", "a.bas" }));
            // Switch names match regardless of case; a bare switch yields "true", "/k=v" yields
            // "v", and a value holding a second "=" also falls back to "true".
            Assert.Equal("true", Utilities.SearchArg(new[] { "a.bas", "/N" }, "/n"));
            Assert.Equal("v", Utilities.SearchArg(new[] { "a.bas", "/K=v" }, "/k"));
            Assert.Equal("true", Utilities.SearchArg(new[] { "a.bas", "/k=v=w" }, "/k"));
            Assert.Equal(string.Empty, Utilities.SearchArg(new[] { "a.bas" }, "/s"));
        }

        [Fact]
        public void ProcessFileChainsRulesAndLeavesUnmatchedFilesAlone()
        {
            string folder = ProgramRunner.NewFolder();
            // The second rule searches for what the first writes, so "ONE" becomes "two" and then
            // "three", showing rules apply in order, each to the previous result.
            Pattern[] patterns =
            {
                new Pattern { Search = "one", Replace = "two" },
                new Pattern { Search = "two", Replace = "three" }
            };

            string matched = Path.Combine(folder, "a.bas");
            // Upper-case "ONE" is expected to match the lower-case search, so matching ignores
            // case.
            File.WriteAllText(matched, "ONE");
            Processor.ProcessFile(matched, patterns, false);
            Assert.Equal("three", File.ReadAllText(matched));

            string unmatched = Path.Combine(folder, "b.bas");
            File.WriteAllText(unmatched, "zero");
            Processor.ProcessFile(unmatched, patterns, false);
            Assert.Equal("zero", File.ReadAllText(unmatched));
            // A file no rule changes is expected to get no backup.
            Assert.False(File.Exists(unmatched + ".original"));
        }

        [Fact]
        public void InspectFileSkipsFilesWithoutExtensionOrWithOtherCase()
        {
            string folder = ProgramRunner.NewFolder();
            Pattern[] patterns = { new Pattern { Search = "BE900", Replace = "BE100" } };

            // Only "a.bas" is expected to change: a file without extension is skipped, and "a.BAS"
            // shows the extension check is case-sensitive.
            foreach (string name in new[] { "noext", "a.BAS", "a.bas" })
            {
                File.WriteAllText(Path.Combine(folder, name), "BE900");
                Processor.InspectFile(Path.Combine(folder, name), patterns, CommandLineFlags.None);
            }

            Assert.Equal("BE900", File.ReadAllText(Path.Combine(folder, "noext")));
            Assert.Equal("BE900", File.ReadAllText(Path.Combine(folder, "a.BAS")));
            Assert.Equal("BE100", File.ReadAllText(Path.Combine(folder, "a.bas")));
        }
    }
}
