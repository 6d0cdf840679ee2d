// Stand-in for EVP.CameraLookAt (Edy's Vehicle Physics): the look-at camera mode's settings holder (src only creates it).
namespace EVP
{
    [System.Serializable]
    public class CameraLookAt { }
}
