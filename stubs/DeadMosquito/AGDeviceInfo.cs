// Stand-in for DeadMosquito.AndroidGoodies.AGDeviceInfo (Android Goodies): no Android device, so no other app is installed.
namespace DeadMosquito.AndroidGoodies
{
    public static class AGDeviceInfo
    {
        public static bool IsPackageInstalled(string package) => false;
    }
}
