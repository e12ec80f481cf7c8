/*
 * One search-and-replace rule: a regular expression, its replacement text, the semicolon-separated
 * file extensions it applies to, and three flags that Options folds into RegexOptions. Lists of
 * these are read from pattern XML through their public read-write properties.
 */
using System;
using System.Text.RegularExpressions;

namespace V10CodeUpg
{
    [Serializable]
    public class Pattern
    {
        /// <summary>
        /// Extensions are listed without the leading dot and compared case-sensitively by
        /// Processor.InspectFile, so 'cs' matches a.cs but not a.CS.
        /// </summary>
        private string appliesTo = "cls;bas;frm;ctl;vb;cs;xml";
        private bool ignoreCase = true;
        private bool multiline;
        private bool singleline;

        public string Search { get; set; }
        public string Replace { get; set; }

        public RegexOptions Options
        {
            get
            {
                // Starting from None, each flag is either set or cleared, so the defaults give
                // just IgnoreCase. Multiline makes ^ and $ match at line breaks, and Singleline
                // lets . match newlines.
                RegexOptions result = RegexOptions.None;
                result = multiline ? result | RegexOptions.Multiline : result & ~RegexOptions.Multiline;
                result = singleline ? result | RegexOptions.Singleline : result & ~RegexOptions.Singleline;
                result = ignoreCase ? result | RegexOptions.IgnoreCase : result & ~RegexOptions.IgnoreCase;
                return result;
            }
        }

        public string AppliesTo
        {
            get { return appliesTo; }
            set { appliesTo = value; }
        }

        public bool IgnoreCase
        {
            get { return ignoreCase; }
            set { ignoreCase = value; }
        }

        public bool Multiline
        {
            get { return multiline; }
            set { multiline = value; }
        }

        public bool Singleline
        {
            get { return singleline; }
            set { singleline = value; }
        }
    }
}
