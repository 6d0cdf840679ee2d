// Stand-in for Fabric Answers (Fabric.Answers): analytics. Records each event and prints it.
using System;
using System.Collections.Generic;

namespace Fabric.Answers
{
    public static class Answers
    {
        /// <summary>Every event logged so far, as "LevelStart FreeMode" and the like.</summary>
        public static readonly List<string> Events = new List<string>();

        public static void LogLevelStart(string levelName) => Record("LevelStart " + levelName);

        public static void LogLevelEnd(string levelName) => Record("LevelEnd " + levelName);

        static void Record(string e)
        {
            Events.Add(e);
            Console.WriteLine("Answers: " + e);
        }
    }
}
