// Stand-in for DeadMosquito.AndroidGoodies.AGEnvironment (Android Goodies): the external storage folder comes from a setting.
using System.IO;

namespace DeadMosquito.AndroidGoodies
{
    public static class AGEnvironment
    {
        static string storagePath = "./storage";

        // Set by the start program (its storage setting); read back as a full path.
        public static string StoragePath { get => Path.GetFullPath(storagePath); set => storagePath = value; }

        public static string ExternalStorageDirectoryPath => StoragePath;
    }
}
