// Stand-in for DeadMosquito.AndroidGoodies.ImagePickResult (Android Goodies): the picked image's path.
namespace DeadMosquito.AndroidGoodies
{
    public class ImagePickResult
    {
        public ImagePickResult(string originalPath) { OriginalPath = originalPath; }

        public string OriginalPath { get; private set; }
    }
}
