// Stand-in for Crosstales Bad Word Filter (BWF) Crosstales.BWF.Data: the filter's data, read from BWF.json beside
// the program (copied from stubs/Crosstales): the word lists (sources), the listed top-level domains, the number
// of capitals and of punctuation marks allowed in a row, and the character that replaces a bad word.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Crosstales.BWF.Data
{
    /// <summary>One word list (a language).</summary>
    public class Source
    {
        public string name;
        public string culture;
        public List<string> words = new List<string>();
    }

    public class BWFData
    {
        public static string path = Path.Combine(AppContext.BaseDirectory, "Crosstales", "BWF.json");

        public string replaceChar = "*";
        public int capitalsCharNumber = 5;
        public int punctuationCharNumber = 3;
        public List<string> domains = new List<string>();
        public List<Source> sources = new List<Source>();

        static BWFData loaded;

        /// <summary>The data file, read once.</summary>
        public static BWFData Get()
        {
            if (loaded == null) loaded = JsonConvert.DeserializeObject<BWFData>(File.ReadAllText(path));
            return loaded;
        }
    }
}
