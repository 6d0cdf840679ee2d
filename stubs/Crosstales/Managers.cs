// Stand-in for Crosstales Bad Word Filter (BWF) Crosstales.BWF.Manager: the four managers. Each finds its matches
// in a text (GetAll: the matched texts, in order, each once) and marks them (Mark: prefix + match + postfix; with
// replace, the match is first replaced: bad words and domains by the replace character, capitals by lower case,
// punctuation cut to the allowed number).
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Crosstales.BWF.Data;

namespace Crosstales.BWF.Manager
{
    static class Matching
    {
        internal static List<string> All(Regex regex, string text)
        {
            var list = new List<string>();
            if (regex == null || string.IsNullOrEmpty(text)) return list;
            foreach (Match m in regex.Matches(text))
                if (!list.Contains(m.Value)) list.Add(m.Value);
            return list;
        }

        internal static string Mark(Regex regex, string text, string prefix, string postfix, MatchEvaluator replace)
        {
            if (regex == null || string.IsNullOrEmpty(text)) return text;
            return regex.Replace(text, m => prefix + (replace != null ? replace(m) : m.Value) + postfix);
        }

        internal static string Stars(Match m) => new string(BWFData.Get().replaceChar[0], m.Value.Length);
    }

    /// <summary>Listed words as whole words, in any case; sources narrow the lists by name or culture (all when none).</summary>
    public static class BadWordManager
    {
        static readonly Dictionary<string, Regex> cache = new Dictionary<string, Regex>();

        static Regex For(string[] sources)
        {
            string key = sources == null || sources.Length == 0 ? "" : string.Join("|", sources);
            Regex regex;
            if (cache.TryGetValue(key, out regex)) return regex;
            var words = BWFData.Get().sources
                .Where(s => key == "" || sources.Contains(s.name) || sources.Contains(s.culture))
                .SelectMany(s => s.words).Where(w => !string.IsNullOrWhiteSpace(w))
                .Distinct().OrderByDescending(w => w.Length).Select(Regex.Escape).ToList();
            regex = words.Count == 0 ? null :
                new Regex(@"(?<![\p{L}\p{N}])(?:" + string.Join("|", words) + @")(?![\p{L}\p{N}])", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
            return cache[key] = regex;
        }

        public static List<string> GetAll(string text, params string[] sources) => Matching.All(For(sources), text);

        public static string Mark(string text, bool replace, string prefix, string postfix, params string[] sources) =>
            Matching.Mark(For(sources), text, prefix, postfix, replace ? Matching.Stars : (MatchEvaluator)null);
    }

    /// <summary>Domain names (and the domain of mail addresses and links) that end in a listed top-level domain.</summary>
    public static class DomainManager
    {
        static Regex regex;

        static Regex Get()
        {
            if (regex == null)
            {
                var tlds = BWFData.Get().domains.OrderByDescending(d => d.Length).Select(Regex.Escape);
                regex = new Regex(@"(?<![\p{L}\p{N}.-])(?:https?://)?(?:[\p{L}\p{N}-]+\.)+(?:" + string.Join("|", tlds) + @")(?![\p{L}\p{N}-])(?:/\S*)?",
                    RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
            }
            return regex;
        }

        public static List<string> GetAll(string text) => Matching.All(Get(), text);

        public static string Mark(string text, bool replace, string prefix, string postfix) =>
            Matching.Mark(Get(), text, prefix, postfix, replace ? Matching.Stars : (MatchEvaluator)null);
    }

    /// <summary>Words with more capital letters in a row than allowed.</summary>
    public static class CapitalizationManager
    {
        static Regex Get() => new Regex(@"[\p{L}\p{N}]*\p{Lu}{" + (BWFData.Get().capitalsCharNumber + 1) + @",}[\p{L}\p{N}]*");

        public static List<string> GetAll(string text) => Matching.All(Get(), text);

        public static string Mark(string text, bool replace, string prefix, string postfix) =>
            Matching.Mark(Get(), text, prefix, postfix, replace ? m => m.Value.ToLowerInvariant() : (MatchEvaluator)null);
    }

    /// <summary>More punctuation marks in a row than allowed.</summary>
    public static class PunctuationManager
    {
        static Regex Get() => new Regex(@"\p{P}{" + (BWFData.Get().punctuationCharNumber + 1) + @",}");

        public static List<string> GetAll(string text) => Matching.All(Get(), text);

        public static string Mark(string text, bool replace, string prefix, string postfix) =>
            Matching.Mark(Get(), text, prefix, postfix, replace ? m => m.Value.Substring(0, BWFData.Get().punctuationCharNumber) : (MatchEvaluator)null);
    }
}
