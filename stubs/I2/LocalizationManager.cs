// Stand-in for I2 Localization's LocalizationManager and ILocalizationParamsManager (I2.Loc).
// Reads the project's data file Resources/I2Languages.csv (a "Key" column, then one column per
// language headed "Name [code]", a row per term), answers translations in the current language
// (the first one until set) with {[Name]} parameters filled from ParamManagers, and on a language
// change re-localizes every enabled Localize and raises OnLocalizeEvent. Engine.Reset clears it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

namespace I2.Loc
{
    public interface ILocalizationParamsManager
    {
        string GetParameterValue(string param);
    }

    public delegate void OnLocalizeCallback();

    public static class LocalizationManager
    {
        private static readonly Regex ParamPattern = new Regex(@"\{\[(.+?)\]\}");
        private static readonly Regex LanguageHeader = new Regex(@"^\s*(.+?)\s*\[(.+)\]\s*$");

        private static List<(string Name, string Code)> _languages;
        private static Dictionary<string, string[]> _terms;
        private static int _current;
        internal static readonly List<Localize> EnabledLocalizers = new List<Localize>();

        public static readonly List<ILocalizationParamsManager> ParamManagers = new List<ILocalizationParamsManager>();
        public static event OnLocalizeCallback OnLocalizeEvent;

        static LocalizationManager() => Engine.OnReset += Reset;

        public static string CurrentLanguage => Load() ? _languages[_current].Name : "";

        public static string CurrentLanguageCode
        {
            get => Load() ? _languages[_current].Code : "";
            set
            {
                if (!Load() || value == null) return;
                int index = _languages.FindIndex(l => string.Equals(l.Code, value, StringComparison.OrdinalIgnoreCase));
                if (index < 0 || index == _current) return;
                _current = index;
                LocalizeAll();
            }
        }

        /// <summary>The term's text in the current language (or overrideLanguage, a language name),
        /// falling back to the first language when the cell is empty; null for an unknown term.</summary>
        public static string GetTranslation(string Term, bool FixForRTL = true, string overrideLanguage = null)
        {
            if (string.IsNullOrEmpty(Term) || !Load() || !_terms.TryGetValue(Term, out var row)) return null;
            int language = overrideLanguage == null
                ? _current
                : _languages.FindIndex(l => string.Equals(l.Name, overrideLanguage, StringComparison.OrdinalIgnoreCase));
            if (language < 0) return null;
            var text = string.IsNullOrEmpty(row[language]) ? row[0] : row[language];
            return ParamPattern.Replace(text, m =>
                ParamManagers.Select(p => p.GetParameterValue(m.Groups[1].Value)).FirstOrDefault(v => v != null) ?? m.Value);
        }

        public static string GetLanguageFromCode(string Code)
        {
            if (!Load() || Code == null) return "";
            return _languages.FirstOrDefault(l => string.Equals(l.Code, Code, StringComparison.OrdinalIgnoreCase)).Name ?? "";
        }

        /// <summary>Every language is enabled; without regions "pt-BR" becomes "pt".</summary>
        public static List<string> GetAllLanguagesCode(bool allowRegions = true, bool onlyEnabled = true)
        {
            Load();
            return _languages.Select(l => allowRegions ? l.Code : l.Code.Split('-')[0]).Distinct().ToList();
        }

        public static void LocalizeAll()
        {
            foreach (var localize in EnabledLocalizers.ToArray()) localize.Apply();
            OnLocalizeEvent?.Invoke();
        }

        private static void Reset()
        {
            _languages = null;
            _terms = null;
            _current = 0;
            ParamManagers.Clear();
            EnabledLocalizers.Clear();
            OnLocalizeEvent = null;
        }

        // Reads the data file once; true when it holds at least one language.
        private static bool Load()
        {
            if (_terms == null)
            {
                _languages = new List<(string, string)>();
                _terms = new Dictionary<string, string[]>();
                var asset = Resources.Load<TextAsset>("I2Languages");
                if (asset == null)
                {
                    Debug.LogWarning("LocalizationManager: Resources/I2Languages not found, no translations.");
                    return false;
                }

                var rows = ParseCsv(asset.text.TrimStart('\uFEFF'));
                var columns = new List<int>();
                for (int c = 1; rows.Count > 0 && c < rows[0].Count; c++)
                {
                    var m = LanguageHeader.Match(rows[0][c]);
                    if (!m.Success) continue;
                    _languages.Add((m.Groups[1].Value, m.Groups[2].Value));
                    columns.Add(c);
                }
                foreach (var row in rows.Skip(1).Where(r => r[0].Trim().Length > 0))
                    _terms[row[0].Trim()] = columns.Select(c => c < row.Count ? row[c] : "").ToArray();
            }
            return _languages.Count > 0;
        }

        // RFC 4180 CSV: fields in double quotes may hold commas, line breaks and doubled quotes.
        private static List<List<string>> ParseCsv(string text)
        {
            var rows = new List<List<string>>();
            var row = new List<string>();
            var field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char ch = text[i];
                if (quoted)
                {
                    if (ch != '"') field.Append(ch);
                    else if (i + 1 < text.Length && text[i + 1] == '"') field.Append(text[++i]);
                    else quoted = false;
                }
                else if (ch == '"') quoted = true;
                else if (ch == ',')
                {
                    row.Add(field.ToString());
                    field.Clear();
                }
                else if (ch == '\r' || ch == '\n')
                {
                    if (ch == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                    row.Add(field.ToString());
                    field.Clear();
                    rows.Add(row);
                    row = new List<string>();
                }
                else field.Append(ch);
            }
            if (field.Length > 0 || row.Count > 0)
            {
                row.Add(field.ToString());
                rows.Add(row);
            }
            return rows;
        }
    }
}
