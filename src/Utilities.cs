/*
 * Helpers for the console front end. They print the localized help text, export the two embedded
 * pattern XML files to the current directory, and load patterns either from those resources or
 * from every *.xml file in the current directory. They also parse name=value and bare switch
 * arguments. Pattern loading is all or nothing per source: one Search expression that fails to
 * compile discards that source's whole list. Each method catches its own errors, prints a
 * localized message and returns an empty result or nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;

namespace V10CodeUpg
{
    class Utilities
    {
        public static void DumpHelp()
        {
            try
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                string texto;

                string languageCode = Resources.GetLanguageCode();
                // The help file is chosen by the two-letter installed UI language, e.g. 'pt' gives
                // Help_pt.txt. A missing resource yields a null stream, the StreamReader
                // constructor then throws, and the catch prints a localized error.
                using (Stream stream = assembly.GetManifestResourceStream("V10CodeUpg.Help_" + languageCode + ".txt"))
                using (StreamReader reader = new StreamReader(stream))
                texto = reader.ReadToEnd();                

                Console.Write(texto);
            }
            catch (Exception)
            {
                Console.WriteLine(Resources.Instance.GetString("RES_ErrorDumpingHelpFile"));                
            }
        }

        public static void ExportPatterns()
        {
            try
            {
                // Each export has its own try, so a failure on the first file does not stop the
                // second.
                ExportPatterns("PatternsBE.xml");
                ExportPatterns("PatternsBS.xml");                
            }
            catch (Exception)
            {
                Console.WriteLine(Resources.Instance.GetString("RES_ErrorExportingPatternFiles"));
            }
        }

        public static void ExportPatterns(string resourceName)
        {
            try
            {
                string patterns;

                using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("V10CodeUpg." + resourceName))
                using (StreamReader reader = new StreamReader(stream))
                    patterns = reader.ReadToEnd();

                // An existing file with the same name in the current directory is overwritten,
                // written with WriteAllText's default UTF-8 encoding.
                File.WriteAllText(Path.Combine(Environment.CurrentDirectory, resourceName), patterns);
                Console.WriteLine(string.Format(Resources.Instance.GetString("RES_PatternsFileCreatedSuccesfully"), resourceName));
            }
            catch (Exception)
            {
                Console.WriteLine(string.Format(Resources.Instance.GetString("RES_ErrorExportingPatternFile"), resourceName));
            }
        }

        public static Patterns LoadPatterns(CommandLineFlags options)
        {
            try
            {
                Patterns patterns = new Patterns();

                // With /x the embedded sets are not used; every .xml file in the current directory
                // is read. A file that fails to load adds nothing, and the other files still load.
                if ((options & CommandLineFlags.ExternalPatterns) == CommandLineFlags.ExternalPatterns)
                {
                    foreach (string file in Directory.GetFiles(Environment.CurrentDirectory, "*.xml"))
                        patterns.AddRange(LoadPatternsFromFile(file));
                }
                else
                {
                    // Both embedded sets are joined in this order. Processor keeps list order when
                    // filtering, so BE rules run before BS rules.
                    patterns.AddRange(LoadPatternsFromResource("V10CodeUpg.PatternsBE.xml"));
                    patterns.AddRange(LoadPatternsFromResource("V10CodeUpg.PatternsBS.xml"));
                }

                return patterns;
            }
            catch (Exception)
            {
                Console.WriteLine(Resources.Instance.GetString("RES_ErrorLoadingPatternFiles"));
                return new Patterns();
            }
        }

        public static bool IsPatternValid(Pattern pattern)
        {
            try 
            { 
                // Constructing the Regex compiles the expression, so a syntax error or a null
                // Search throws, and the empty catch turns that into false.
                new System.Text.RegularExpressions.Regex(pattern.Search, pattern.Options);
                return true; 
            }
            catch 
            {
            }

            return false;
        }

        public static Patterns LoadPatternsFromFile(string filePath)
        {
            try
            {
                Patterns patterns;

                string content = File.ReadAllText(filePath);

                XmlSerializer deserializer = new XmlSerializer(typeof(Patterns));
                // DTDs are prohibited and no resolver is set, so a pattern file cannot pull in
                // DTDs or external entities.
                XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                using (TextReader reader = new StringReader(content))
                using (XmlReader xmlReader = XmlReader.Create(reader, settings))
                    patterns = (Patterns)deserializer.Deserialize(xmlReader);

                foreach (Pattern p in patterns)
                {
                    // The first invalid pattern rejects the whole file, including the valid
                    // patterns before it.
                    if (!IsPatternValid(p))
                    {
                        Console.WriteLine(string.Format(Resources.Instance.GetString("RES_ErrorReadingPatternsFile"), Path.GetFileName(filePath)));
                        Console.WriteLine(string.Format(Resources.Instance.GetString("RES_PatternIsInvalid"), p.Search));
                        return new Patterns();
                    }
                }

                return patterns;
            }
            catch (Exception)
            {
                Console.WriteLine(string.Format(Resources.Instance.GetString("RES_ErrorReadingPatternsFile"), Path.GetFileName(filePath)));
                return new Patterns();
            }
        }

        public static Patterns LoadPatternsFromResource(string resourceName)
        {
            try
            {
                Patterns patterns;

                string content;
                // A wrong resource name yields a null stream, so the reader throws and the catch
                // returns an empty list.
                using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
                using (StreamReader reader = new StreamReader(stream))
                    content = reader.ReadToEnd();

                XmlSerializer deserializer = new XmlSerializer(typeof(Patterns));
                using (TextReader reader = new StringReader(content))
                    patterns = (Patterns)deserializer.Deserialize(reader);

                foreach (Pattern p in patterns)
                {
                    if (!IsPatternValid(p))
                    {
                        Console.WriteLine(string.Format(Resources.Instance.GetString("RES_ErrorValidatingPatternsFile"), resourceName));
                        Console.WriteLine(string.Format(Resources.Instance.GetString("RES_PatternIsInvalid"), p.Search));
                        return new Patterns();
                    }
                }

                return patterns;
            }
            catch (Exception)
            {
                Console.WriteLine(string.Format(Resources.Instance.GetString("RES_ErrorLoadingPatternsFile"), resourceName));
                return new Patterns();
            }
        }

        /// <summary>
        /// With a search term, 'name=value' returns value and a bare argument equal to the term
        /// returns "true", both compared case-insensitively. With no term, the first argument is
        /// returned when it has no '='. For args {"C:\src", "/n"}: SearchArg(args) gives "C:\src",
        /// SearchArg(args, "/n") gives "true", and SearchArg(args, "/s") gives an empty string.
        /// </summary>
        public static string SearchArg(string[] args, string search = "")
        {
            try
            {                
                int count = 0;
                foreach (string arg in args)
                {
                    // Only an argument with exactly one '=' counts as name=value; 'a=b=c' splits
                    // into three parts and is compared by its first part, like a bare switch.
                    string[] parts = arg.Split(new char[] { '=' });

                    if (parts.Count() == 2)
                    {
                        if (parts[0].ToLower() == search.ToLower())
                            return parts[1];
                    }
                    else if (string.IsNullOrEmpty(search) && count == 0)
                        return parts[0]; // Assume first arg as target
                    else if (parts[0].ToLower() == search.ToLower())
                        return "true";

                    // count goes up for every argument that did not return, so the no-term branch
                    // can only return the first argument.
                    count++;
                }

                return string.Empty;
            }
            catch (Exception)
            {
                Console.WriteLine(string.Format(Resources.Instance.GetString("RES_ErrorParsingArgs"), search));
                return string.Empty;
            }
        }
    }
}
