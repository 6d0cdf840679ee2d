// The start program: does the engine's part. It registers the scenes and prefabs, loads the first scene,
// runs frames and reads typed commands from standard input, one a line.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Settings.Apply(args);
            Registry.RegisterAll();
            Boot();
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                if (!Commands.Run(line)) break;
            }
            Engine.Quit();
            return 0;
        }

        /// <summary>Loads the first scene as the engine starts a game: focus and resume reach its objects before their first frame.</summary>
        public static void Boot()
        {
            Ui.HookGui();
            Engine.LoadNow(Registry.FirstScene, UnityEngine.SceneManagement.LoadSceneMode.Single);
            Engine.Broadcast("OnApplicationFocus", true);
            Engine.Broadcast("OnApplicationPause", false);
            Engine.Step();
        }
    }

    /// <summary>Settings: options --save DIR and --storage DIR, or the environment BUS_SAVE and BUS_STORAGE.</summary>
    public static class Settings
    {
        public static string StorageFolder = "storage";

        public static void Apply(string[] args)
        {
            string save = Environment.GetEnvironmentVariable("BUS_SAVE") ?? "save";
            string storage = Environment.GetEnvironmentVariable("BUS_STORAGE") ?? "storage";
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--save") save = args[++i];
                else if (args[i] == "--storage") storage = args[++i];
            }
            Use(save, storage);
        }

        public static void Use(string save, string storage)
        {
            Application.persistentDataPath = Path.GetFullPath(save);
            StorageFolder = Path.GetFullPath(storage);
            DeadMosquito.AndroidGoodies.AGEnvironment.StoragePath = StorageFolder;
            Directory.CreateDirectory(Application.persistentDataPath);
            Directory.CreateDirectory(StorageFolder);
            PlayerPrefs.Reload();
        }
    }
}
