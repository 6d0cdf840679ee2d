using UnityEngine;
using TMPro;

/// <summary>
/// Shows the Photon round-trip time while connected and ready, and blank text otherwise.
/// </summary>
public class PhotonPingViewer : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI PingText;
    private int lastPing;
    private int currentPing;

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (PhotonNetwork.connectedAndReady)
        {
            currentPing = PhotonNetwork.networkingPeer.RoundTripTime;
            // Rewrites the text only when the ping changes, instead of every frame.
            if (lastPing != currentPing){
                PingText.text = "ping:" + currentPing.ToString() + " ms";
                lastPing = currentPing;
            }
        }
        else
        {
            PingText.text = string.Empty;
            // Forgets the last ping, so the text is written again once connected.
            lastPing = -1;
        }
    }
}
