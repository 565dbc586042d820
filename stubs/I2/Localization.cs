// Stand-in for the I2 Localization package: a small working replacement that reads the language
// source Resources/I2Languages.csv (Key,English,Dutch,...) and translates terms.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace I2.Loc
{
    [Serializable]
    public class LocalizedString
    {
        public string mTerm;

        public LocalizedString() { }

        public LocalizedString(string term) => mTerm = term;

        public static implicit operator LocalizedString(string term) => new LocalizedString(term);

        public static implicit operator string(LocalizedString s) => s?.ToString();

        public override string ToString() => LocalizationManager.GetTranslation(mTerm);
    }

    public static class LocalizationManager
    {
        private static List<string> languages;
        private static Dictionary<string, string[]> terms;
        private static string current;

        internal static void Reset()
        {
            languages = null;
            current = null;
        }

        private static void Initialize()
        {
            if (languages != null) return;
            var rows = Parse(Resources.Load<TextAsset>("I2Languages")?.text ?? "Key");
            languages = rows[0].Skip(1).ToList();
            terms = new Dictionary<string, string[]>();
            foreach (var r in rows.Skip(1).Where(r => r[0].Length > 0)) terms[r[0]] = r.Skip(1).ToArray();
        }

        public static string CurrentLanguage
        {
            get
            {
                Initialize();
                return current ?? languages.FirstOrDefault();
            }
            set
            {
                Initialize();
                if (languages.Contains(value)) current = value;
            }
        }

        /// <summary>
        /// The initialize and skipDisabled arguments are ignored in this stub: the language list
        /// always loads first and every language counts, unlike I2, where initialize false skips
        /// loading and skipDisabled leaves out disabled languages.
        /// </summary>
        public static bool HasLanguage(string language, bool allowDiscardingRegion = true, bool initialize = true, bool skipDisabled = true)
        {
            Initialize();
            if (language == null) return false;
            return languages.Contains(language) || allowDiscardingRegion && languages.Any(l => l.Split(' ', '(')[0] == language.Split(' ', '(')[0]);
        }

        /// <summary>The current language's text for the term, or the term itself where there is none.</summary>
        public static string GetTranslation(string term)
        {
            Initialize();
            int index = languages.IndexOf(CurrentLanguage);
            if (term != null && terms.TryGetValue(term, out var row) && index >= 0 && index < row.Length && row[index].Length > 0)
                return row[index];
            return term;
        }

        /// <summary>CSV rows; quoted fields may hold commas, quotes ("") and newlines.</summary>
        private static List<List<string>> Parse(string csv)
        {
            var rows = new List<List<string>>();
            var row = new List<string>();
            var field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < csv.Length; i++)
            {
                char c = csv[i];
                if (quoted)
                {
                    if (c == '"' && i + 1 < csv.Length && csv[i + 1] == '"') { field.Append('"'); i++; }
                    else if (c == '"') quoted = false;
                    else field.Append(c);
                }
                else if (c == '"') quoted = true;
                else if (c == ',') { row.Add(field.ToString()); field.Clear(); }
                else if (c == '\n' || c == '\r')
                {
                    if (c == '\r' && i + 1 < csv.Length && csv[i + 1] == '\n') i++;
                    row.Add(field.ToString()); field.Clear();
                    rows.Add(row); row = new List<string>();
                }
                else field.Append(c);
            }
            if (field.Length > 0 || row.Count > 0) { row.Add(field.ToString()); rows.Add(row); }
            return rows;
        }
    }
}
