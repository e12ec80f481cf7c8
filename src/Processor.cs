/*
 * Walks a folder tree or a single file, selects the patterns whose extension list includes the
 * file's extension, and rewrites the file in place when they match. InspectFolder steps the
 * console spinner once per file and recurses unless NonRecursive is set. InspectFile decides how
 * read-only files are handled and which patterns apply. ProcessFile reads and writes with one ANSI
 * code page, keeps a one-time .original copy and applies the replacements. Each level catches its
 * own exceptions and prints a localized message, so one failing file or folder does not end the
 * walk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace V10CodeUpg
{
    public class Processor
    {
        internal static void InspectFile(string filePath, IEnumerable<Pattern> patterns, CommandLineFlags options)
        {
            try
            {
                bool skip = false;
                bool forceReadOnly = false;
                
                // Read-only files are still processed unless SkipReadOnly is set; in that case
                // forceReadOnly tells ProcessFile to clear the attribute before writing.
                if (!skip && (File.GetAttributes(filePath) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    if ((options & CommandLineFlags.SkipReadOnly) == 0)
                        forceReadOnly = true;
                    else
                        skip = true;
                }

                IEnumerable<Pattern> filePatterns = null;
                if (!skip)
                {
                    string fileExt = Path.GetExtension(filePath).TrimStart('.');
                    // The extension comparison is exact; for example 'Form1.frm' gives 'frm',
                    // which the default AppliesTo list contains.
                    filePatterns = patterns.Where(p => p.AppliesTo.Split(new char[] { ';' }).Contains(fileExt));
                    // A file is skipped when it has no extension or when no pattern applies to it.
                    skip = string.IsNullOrEmpty(fileExt) || !(filePatterns.Any());
                }
                
                if (!skip)
                    ProcessFile(filePath, filePatterns, forceReadOnly);
            }
            catch (Exception)
            {
                Console.WriteLine(string.Format(Resources.Instance.GetString("RES_ErrorInspectingFile"), filePath));
            }
        }

        internal static void ProcessFile(string filePath, IEnumerable<Pattern> patterns, bool ForceReadOnly)
        {
            try
            {
                Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
                // The same encoding, the pt-PT culture's ANSI code page, is used both to read the
                // file and to write it back. The code pages provider registered above is what
                // makes this code page available.
                Encoding encoding = Encoding.GetEncoding(CultureInfo.GetCultureInfo("pt-PT").TextInfo.ANSICodePage);
                
                string content = File.ReadAllText(filePath, encoding);

                bool doNow = false;
                foreach (Pattern pattern in patterns)
                {
                    // Once any pattern matches, doNow stays true, and that pattern and every later
                    // one are applied in list order. Later patterns that don't match leave the
                    // content unchanged. Patterns before the first match are not rerun.
                    if (!doNow && Regex.Match(content, pattern.Search, pattern.Options).Success)
                        doNow = true;
                    
                    if (doNow)
                        content = Regex.Replace(content, pattern.Search, pattern.Replace, pattern.Options);
                }

                if (doNow)
                {
                    // The backup is made only when none exists, so a rerun keeps the content from
                    // before the first change.
                    if (!File.Exists(filePath + ".original"))
                        File.Copy(filePath, filePath + ".original");

                    // The ReadOnly bit is cleared before writing and all other attributes are
                    // kept.
                    if (ForceReadOnly)
                    {
                        FileAttributes attributes = File.GetAttributes(filePath);
                        File.SetAttributes(filePath, attributes & ~FileAttributes.ReadOnly);
                    }

                    File.WriteAllText(filePath, content, encoding);
                }
            }
            catch (Exception)
            {
                Console.WriteLine(string.Format(Resources.Instance.GetString("RES_ErrorProcessingFile"), filePath));
            }
        }

        internal static void InspectFolder(string folderPath, IEnumerable<Pattern> patterns, CommandLineFlags options)
        {
            try
            {
                ConsoleAnimator consoleAnimator = new ConsoleAnimator();

                // Only files directly in this folder are listed here. The spinner is created per
                // folder and redraws at most every 250 ms.
                foreach (string filePath in Directory.GetFiles(folderPath))
                {
                    consoleAnimator.Animate();
                    InspectFile(filePath, patterns, options);
                }

                // Subfolders are visited after this folder's own files, depth first, and each one
                // catches its own errors.
                if ((options & CommandLineFlags.NonRecursive) == 0)
                {
                    foreach (string entryPath in Directory.GetDirectories(folderPath))
                        InspectFolder(entryPath, patterns, options);
                }
            }
            catch (Exception)
            {
                Console.WriteLine(string.Format(Resources.Instance.GetString("RES_ErrorProcessingFolder"), folderPath));
            }
        }
    }
}
