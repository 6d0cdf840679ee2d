// Stand-in for PUN 1's PhotonView: the network identity of an object (view id and owning player).
using UnityEngine;

public class PhotonView : MonoBehaviour
{
    public int viewID;
    public int ownerId;

    /// <summary>Controlled by this client: owned by the local player, or a scene object while this client is master.</summary>
    public bool isMine => ownerId == 0 ? PhotonNetwork.isMasterClient : PhotonNetwork.player.ID == ownerId;
}
