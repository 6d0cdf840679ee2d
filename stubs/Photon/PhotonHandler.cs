// Stand-in for PUN 1's PhotonHandler: the hidden object that services the connection each frame, which is when
// the server's answers and the callbacks arrive.
using UnityEngine;

public class PhotonHandler : MonoBehaviour
{
    static PhotonHandler instance;

    internal static void Ensure()
    {
        if (instance != null) return;
        var go = new GameObject("PhotonMono");
        go.hideFlags = HideFlags.HideInHierarchy;
        instance = go.AddComponent<PhotonHandler>();
        DontDestroyOnLoad(go);
    }

    void Update()
    {
        PhotonNetwork.networkingPeer.Service();
    }

    // Gone only with the engine (a fresh engine in the tests): the connection goes with it, without callbacks.
    void OnDestroy()
    {
        if (instance != this) return;
        instance = null;
        PhotonNetwork.networkingPeer.Drop();
    }
}
