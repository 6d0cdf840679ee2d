// Stand-in for DeadMosquito.AndroidGoodies.AGGallery (Android Goodies): the device gallery's picker returns the
// image path of a setting (PickedImagePath, from the start program); without one the pick is cancelled.
using System;

namespace DeadMosquito.AndroidGoodies
{
    public static class AGGallery
    {
        public static string PickedImagePath { get; set; }

        public static void PickImageFromGallery(Action<ImagePickResult> onSuccess, Action<string> onError)
        {
            if (string.IsNullOrEmpty(PickedImagePath)) onError("Picking image was cancelled");
            else onSuccess(new ImagePickResult(PickedImagePath));
        }
    }
}
