/*
 * Lazily creates one shared Resources object. It loads the embedded .resources stream for the
 * installed UI language, or a fixed English resource when none exists, and looks strings up by
 * key. Each lookup scans the table from the start, and an unknown key gives an empty string, which
 * string.Format callers then use as the format.
 */
using System;
using System.Resources;
using System.Reflection;
using System.Globalization;
using System.Collections;

namespace V10CodeUpg
{
    class Resources
    {
        private static Resources instance = null;

        /// <summary>
        /// The enumerator is kept for the object's lifetime and rewound before every lookup.
        /// </summary>
        private IDictionaryEnumerator resEnumerator;

        internal Resources()
        {           
            System.IO.Stream assemblyStream;

            string languageCode = GetLanguageCode();        // Get system language

            assemblyStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("V10CodeUpg.Resources_" + languageCode + ".resources");
            if (assemblyStream == null)             // Default
                assemblyStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("V10CodeUpg.Resources.en.resources");

            ResourceReader reader = new ResourceReader(assemblyStream);
            resEnumerator = reader.GetEnumerator();
        }

        /// <summary>
        /// Gets de System Language
        /// </summary>
        internal static string GetLanguageCode()
        {
            // InstalledUICulture is the operating system's install language, not the current
            // thread's culture; a Portuguese install, for example, gives 'pt'.
            return CultureInfo.InstalledUICulture.TwoLetterISOLanguageName;
        }

        /// <summary>
        /// Returns a String value in string Resource table
        /// </summary>
        internal string GetString(string key)
        {
            // Reset is needed because an earlier lookup may have left the enumerator partway
            // through the table or past its end.
            resEnumerator.Reset();
            while (resEnumerator.MoveNext()) 
                if (resEnumerator.Key.Equals(key))                
                    return resEnumerator.Value.ToString();            

            return string.Empty;
        }

        /// <summary>
        /// Returns a Singleton instance of Resources object
        /// </summary>
        internal static Resources Instance
        {
            get
            {
                // There is no locking; the calls in this program all come from one thread.
                if (instance == null)
                    instance = new Resources();

                return instance;
            }
        }
    }
}
