// Stand-in for the I2 localisation plug-in: terms and languages read from the game's CSV terms file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace I2.Loc
{
    /// <summary>One table of terms: a column per language, a row per term.</summary>
    public class LanguageSourceData
    {
        internal readonly List<string> Languages = new List<string>();
        internal readonly Dictionary<string, string[]> Terms = new Dictionary<string, string[]>();

        public List<string> GetLanguages(bool skipDisabled = true) => new List<string>(Languages);

        /// <summary>The text of a term in a language, falling back to the first language; null for an unknown term.</summary>
        internal string Translate(string term, string language)
        {
            if (term == null || !Terms.TryGetValue(term, out var row)) return null;
            int index = Languages.FindIndex(l => string.Equals(l, language, StringComparison.OrdinalIgnoreCase));
            if (index >= 0 && !string.IsNullOrEmpty(row[index])) return row[index];
            return row.Length > 0 ? row[0] : null;
        }

        /// <summary>Reads `Key,Language1,Language2,...` then one row per term (RFC 4180 quoting).</summary>
        internal static LanguageSourceData FromCsv(string text)
        {
            var source = new LanguageSourceData();
            var rows = ParseCsv(text);
            if (rows.Count == 0) return source;
            for (int i = 1; i < rows[0].Count; i++) source.Languages.Add(rows[0][i].Trim());
            for (int r = 1; r < rows.Count; r++)
            {
                var row = rows[r];
                if (row.Count == 0 || string.IsNullOrWhiteSpace(row[0])) continue;
                var texts = new string[source.Languages.Count];
                for (int i = 0; i < texts.Length; i++) texts[i] = i + 1 < row.Count ? row[i + 1] : "";
                source.Terms[row[0].Trim()] = texts;
            }
            return source;
        }

        static List<List<string>> ParseCsv(string text)
        {
            var rows = new List<List<string>>();
            var row = new List<string>();
            var field = new StringBuilder();
            bool quoted = false, fieldStarted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c != '"') field.Append(c);
                    else if (i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
                    else quoted = false;
                }
                else if (c == '"') { quoted = true; fieldStarted = true; }
                else if (c == ',') { row.Add(field.ToString()); field.Clear(); fieldStarted = true; }
                else if (c == '\r' || c == '\n')
                {
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                    if (fieldStarted || field.Length > 0) { row.Add(field.ToString()); rows.Add(row); }
                    row = new List<string>(); field.Clear(); fieldStarted = false;
                }
                else { field.Append(c); fieldStarted = true; }
            }
            if (fieldStarted || field.Length > 0) { row.Add(field.ToString()); rows.Add(row); }
            return rows;
        }
    }

    public static class LocalizationManager
    {
        static List<LanguageSourceData> sources;
        static string currentLanguage;

        /// <summary>The loaded term tables (one, from the terms file), read on first use.</summary>
        public static List<LanguageSourceData> Sources
        {
            get { EnsureLoaded(); return sources; }
        }

        /// <summary>Defaults to the first language; setting a language that no source has is ignored.</summary>
        public static string CurrentLanguage
        {
            get { EnsureLoaded(); return currentLanguage; }
            set
            {
                EnsureLoaded();
                foreach (var source in sources)
                {
                    string match = source.Languages.Find(l => string.Equals(l, value, StringComparison.OrdinalIgnoreCase));
                    if (match != null) { currentLanguage = match; return; }
                }
                Debug.LogWarning("Language not found in the terms: " + value);
            }
        }

        /// <summary>The term's text in the current (or override) language; null when no source has the term.</summary>
        public static string GetTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0,
            bool ignoreRTLnumbers = true, bool applyParameters = false, GameObject localParametersRoot = null,
            string overrideLanguage = null, bool allowLocalizedParameters = true)
        {
            EnsureLoaded();
            string language = overrideLanguage ?? currentLanguage;
            foreach (var source in sources)
            {
                string text = source.Translate(Term, language);
                if (text != null) return text;
            }
            return null;
        }

        static void EnsureLoaded()
        {
            if (sources != null) return;
            Stubs.I2Host.HookReset();
            sources = new List<LanguageSourceData>();
            string path = Stubs.I2Host.TermsPath;
            if (File.Exists(path)) sources.Add(LanguageSourceData.FromCsv(File.ReadAllText(path)));
            else Debug.LogError("Localisation terms file not found: " + path);
            currentLanguage = sources.Count > 0 && sources[0].Languages.Count > 0 ? sources[0].Languages[0] : "";
        }

        /// <summary>Forgets the loaded terms and the current language; the next use reads the file again.</summary>
        internal static void Unload() { sources = null; currentLanguage = null; }
    }
}

namespace Stubs
{
    /// <summary>Host side of the localisation stand-in: where the terms file is.</summary>
    public static class I2Host
    {
        static string termsPath = Path.Combine(AppContext.BaseDirectory, "Data", "Localization.csv");
        static bool hooked;

        /// <summary>The CSV terms file (default: Data/Localization.csv beside the program). Setting it reloads the terms.</summary>
        public static string TermsPath
        {
            get => termsPath;
            set { termsPath = value; I2.Loc.LocalizationManager.Unload(); }
        }

        internal static void HookReset()
        {
            if (hooked) return;
            hooked = true;
            Engine.OnReset(I2.Loc.LocalizationManager.Unload);
        }
    }
}
