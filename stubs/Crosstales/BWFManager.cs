// Stand-in for Crosstales Bad Word Filter (BWF) Crosstales.BWF.BWFManager: runs the managers that the mask names,
// in the order bad words, domains, capitals, punctuation.
using System.Collections.Generic;
using Crosstales.BWF.Manager;
using Crosstales.BWF.Model;

namespace Crosstales.BWF
{
    public static class BWFManager
    {
        static bool Has(ManagerMask mask, ManagerMask part) => (mask & part) == part;

        /// <summary>Every match of the masked managers in the text, each once; empty for a clean text.</summary>
        public static List<string> GetAll(string text, ManagerMask mask = ManagerMask.All, params string[] sources)
        {
            var result = new List<string>();
            if (Has(mask, ManagerMask.BadWord)) Add(result, BadWordManager.GetAll(text, sources));
            if (Has(mask, ManagerMask.Domain)) Add(result, DomainManager.GetAll(text));
            if (Has(mask, ManagerMask.Capitals)) Add(result, CapitalizationManager.GetAll(text));
            if (Has(mask, ManagerMask.Punctuation)) Add(result, PunctuationManager.GetAll(text));
            return result;
        }

        static void Add(List<string> result, List<string> found)
        {
            foreach (string s in found) if (!result.Contains(s)) result.Add(s);
        }

        /// <summary>The text with each match of the masked managers wrapped in prefix and postfix (replaced first with replace).</summary>
        public static string MarkAll(string text, bool replace = false, string prefix = "<b><color=red>", string postfix = "</color></b>", ManagerMask mask = ManagerMask.All, params string[] sources)
        {
            if (Has(mask, ManagerMask.BadWord)) text = BadWordManager.Mark(text, replace, prefix, postfix, sources);
            if (Has(mask, ManagerMask.Domain)) text = DomainManager.Mark(text, replace, prefix, postfix);
            if (Has(mask, ManagerMask.Capitals)) text = CapitalizationManager.Mark(text, replace, prefix, postfix);
            if (Has(mask, ManagerMask.Punctuation)) text = PunctuationManager.Mark(text, replace, prefix, postfix);
            return text;
        }
    }
}
