using System.IO;
using System.Reflection;
using Xunit;

namespace V10CodeUpg.Tests
{
    /// <summary>
    /// One test a job of shared/JOBS.md, each through the built program.
    /// </summary>
    public class JobTests
    {
        private static string Message(string key, object value = null)
        {
            return string.Format(Resources.Instance.GetString(key), value);
        }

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

            Assert.Equal(Embedded("Help_en.txt"), ProgramRunner.Run(folder));
            Assert.Equal(Embedded("Help_en.txt"), ProgramRunner.Run(folder, "missing.bas"));
        }

        [Fact]
        public void ExportWritesBothBuiltInRuleFilesAndTouchesNoTarget()
        {
            string folder = ProgramRunner.NewFolder();
            File.WriteAllText(Path.Combine(folder, "x.bas"), "SalesBE900");

            string output = ProgramRunner.Run(folder, "x.bas", "/e");

            foreach (string name in new[] { "PatternsBE.xml", "PatternsBS.xml" })
            {
                Assert.Equal(Embedded(name), File.ReadAllText(Path.Combine(folder, name)));
                Assert.Contains(Message("RES_PatternsFileCreatedSuccesfully", name), output);
            }
            Assert.Equal("SalesBE900", File.ReadAllText(Path.Combine(folder, "x.bas")));
            Assert.False(File.Exists(Path.Combine(folder, "x.bas.original")));
        }
    }
}
