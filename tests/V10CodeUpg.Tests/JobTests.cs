/*
 * Runs each job of the built program end to end: every test makes a fresh temporary folder through
 * ProgramRunner, starts the program there with the job's arguments, and then checks the files it
 * left and, where the run was redirected, its standard output. Expected messages come from the
 * Resources strings and expected texts from resources embedded in the Processor assembly, so
 * assertions compare against the program's own texts rather than copies. Folder jobs go through
 * RunInTerminal, which returns no output, so their checks rest on file contents and attributes
 * alone.
 */
using System.IO;
using System.Text;
using Xunit;

namespace V10CodeUpg.Tests
{
    /// <summary>
    /// One test a job of shared/JOBS.md, each through the built program.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// Fills the one placeholder of a resource string; with the default null value a {0}
        /// placeholder formats as empty.
        /// </summary>
        private static string Message(string key, object value = null)
        {
            return string.Format(Resources.Instance.GetString(key), value);
        }

        /// <summary>
        /// Reads a resource of the Processor assembly as text; names are prefixed with the root
        /// namespace, so "Help_en.txt" is looked up as "V10CodeUpg.Help_en.txt".
        /// </summary>
        private static string Embedded(string name)
        {
            using (Stream stream = typeof(Processor).Assembly.GetManifestResourceStream("V10CodeUpg." + name))
            using (StreamReader reader = new StreamReader(stream))
                return reader.ReadToEnd();
        }

        [Fact]
        public void HelpIsPrintedWithoutArgumentAndForAMissingTarget()
        {
            string folder = ProgramRunner.NewFolder();

            // Exact equality means the help is the whole output, both with no argument and when
            // the target does not exist.
            Assert.Equal(Embedded("Help_en.txt"), ProgramRunner.Run(folder));
            Assert.Equal(Embedded("Help_en.txt"), ProgramRunner.Run(folder, "missing.bas"));
        }

        [Fact]
        public void ExportWritesBothBuiltInRuleFilesAndTouchesNoTarget()
        {
            string folder = ProgramRunner.NewFolder();
            // The target holds text a built-in rule would change, so unchanged content afterwards
            // shows that /e only exports.
            File.WriteAllText(Path.Combine(folder, "x.bas"), "SalesBE900");

            string output = ProgramRunner.Run(folder, "x.bas", "/e");

            foreach (string name in new[] { "PatternsBE.xml", "PatternsBS.xml" })
            {
                Assert.Equal(Embedded(name), File.ReadAllText(Path.Combine(folder, name)));
                // Each exported file is expected to report its own success message.
                Assert.Contains(Message("RES_PatternsFileCreatedSuccesfully", name), output);
            }
            Assert.Equal("SalesBE900", File.ReadAllText(Path.Combine(folder, "x.bas")));
            Assert.False(File.Exists(Path.Combine(folder, "x.bas.original")));
        }

        [Fact]
        public void OneFileIsUpgradedKeepingItsBytesAndItsFirstBackup()
        {
            string folder = ProgramRunner.NewFolder();
            string file = Path.Combine(folder, "a.bas");
            // The Latin-1 "ç" and the CRLF line ends check that the upgrade keeps the file's
            // encoding and line breaks byte for byte.
            string first = "Dim a As SalesBE900 ' ç\r\nDim b As SalesBS900\r\n";
            File.WriteAllText(file, first, Encoding.Latin1);

            string output = ProgramRunner.Run(folder, "a.bas");

            // A single-file run is expected to print nothing but the finished message and a "\n"
            // line end.
            Assert.Equal(Message("RES_FinishedProcessing") + "\n", output);
            Assert.Equal(Encoding.Latin1.GetBytes("Dim a As SalesBE100 ' ç\r\nDim b As SalesBS100\r\n"), File.ReadAllBytes(file));
            Assert.Equal(Encoding.Latin1.GetBytes(first), File.ReadAllBytes(file + ".original"));

            // A second run over changed content must leave the first backup in place, so the
            // original file stays recoverable.
            File.WriteAllText(file, "SalesBE900");
            ProgramRunner.Run(folder, "a.bas");

            Assert.Equal("SalesBE100", File.ReadAllText(file));
            Assert.Equal(Encoding.Latin1.GetBytes(first), File.ReadAllBytes(file + ".original"));
        }

        /// <summary>
        /// Builds a tree with a subfolder and a read-only file, each holding text one built-in rule
        /// changes.
        /// </summary>
        private static string NewTree()
        {
            string folder = ProgramRunner.NewFolder();
            Directory.CreateDirectory(Path.Combine(folder, "tree", "sub"));
            File.WriteAllText(Path.Combine(folder, "tree", "a.bas"), "SalesBE900");
            File.WriteAllText(Path.Combine(folder, "tree", "sub", "b.cls"), "SalesBS900");
            File.WriteAllText(Path.Combine(folder, "tree", "r.vb"), "SalesBE900");
            File.SetAttributes(Path.Combine(folder, "tree", "r.vb"), FileAttributes.ReadOnly);
            return folder;
        }

        [Fact]
        public void FolderIsUpgradedWithSubfoldersAndReadOnlyFilesUnlessSwitchedOff()
        {
            string folder = NewTree();
            // The terminal is needed because the folder run moves the cursor.
            ProgramRunner.RunInTerminal(folder, "tree");

            Assert.Equal("SalesBE100", File.ReadAllText(Path.Combine(folder, "tree", "a.bas")));
            Assert.Equal("SalesBS100", File.ReadAllText(Path.Combine(folder, "tree", "sub", "b.cls")));
            Assert.Equal("SalesBE100", File.ReadAllText(Path.Combine(folder, "tree", "r.vb")));
            // The backup of a read-only file is expected to keep the read-only attribute.
            Assert.True(File.GetAttributes(Path.Combine(folder, "tree", "r.vb.original")).HasFlag(FileAttributes.ReadOnly));

            folder = NewTree();
            // With /n and /s together, only the writable top-level file is expected to change, and
            // the read-only file gets no backup.
            ProgramRunner.RunInTerminal(folder, "tree", "/n", "/s");

            Assert.Equal("SalesBE100", File.ReadAllText(Path.Combine(folder, "tree", "a.bas")));
            Assert.Equal("SalesBS900", File.ReadAllText(Path.Combine(folder, "tree", "sub", "b.cls")));
            Assert.Equal("SalesBE900", File.ReadAllText(Path.Combine(folder, "tree", "r.vb")));
            Assert.False(File.Exists(Path.Combine(folder, "tree", "r.vb.original")));
        }

        [Fact]
        public void OwnRuleFilesReplaceTheBuiltInOnesAndInvalidOnesAddNoRule()
        {
            // "(BE" opens a group it never closes, so the search cannot be used as a pattern and
            // must be reported.
            const string invalid = "<ArrayOfPattern><Pattern><Search>(BE</Search><Replace>x</Replace></Pattern></ArrayOfPattern>";
            string folder = ProgramRunner.NewFolder();
            // The own rule applies only to txt files; the untouched "SalesBE900" afterwards shows
            // built-in rules are not loaded with /x.
            File.WriteAllText(Path.Combine(folder, "own.xml"),
                "<ArrayOfPattern><Pattern><Search>Old</Search><Replace>New</Replace><AppliesTo>txt</AppliesTo></Pattern></ArrayOfPattern>");
            File.WriteAllText(Path.Combine(folder, "bad.xml"), invalid);
            File.WriteAllText(Path.Combine(folder, "t.txt"), "Old SalesBE900");

            string output = ProgramRunner.Run(folder, "t.txt", "/x");

            Assert.Equal("New SalesBE900", File.ReadAllText(Path.Combine(folder, "t.txt")));
            Assert.Contains(Message("RES_ErrorReadingPatternsFile", "bad.xml"), output);
            Assert.Contains(Message("RES_PatternIsInvalid", "(BE"), output);

            // When the only rule file is invalid, no rule remains, so the program is expected to
            // report that and leave the target as it was.
            folder = ProgramRunner.NewFolder();
            File.WriteAllText(Path.Combine(folder, "bad.xml"), invalid);
            File.WriteAllText(Path.Combine(folder, "a.bas"), "SalesBE900");

            output = ProgramRunner.Run(folder, "a.bas", "/x");

            Assert.Contains(Message("RES_NoPatterns"), output);
            Assert.Equal("SalesBE900", File.ReadAllText(Path.Combine(folder, "a.bas")));
        }
    }
}
