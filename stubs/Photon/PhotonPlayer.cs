// Stand-in for PUN 1's PhotonPlayer: a player of the room (actor number, user id) with its custom properties.
using ExitGames.Client.Photon;

public class PhotonPlayer
{
    public PhotonPlayer(bool isLocal, int actorID, string userId)
    {
        IsLocal = isLocal;
        ID = actorID;
        UserId = userId;
    }

    /// <summary>Actor number in the room (join order), -1 outside a room.</summary>
    public int ID { get; internal set; }
    public string UserId { get; }
    public bool IsLocal { get; }
    public Hashtable CustomProperties { get; } = new Hashtable();

    /// <summary>Merges the properties (a null value removes one); the local player's change applies at once.</summary>
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        foreach (var kv in propertiesToSet)
        {
            if (kv.Value == null) CustomProperties.Remove(kv.Key);
            else CustomProperties[kv.Key] = kv.Value;
        }
    }

    public override string ToString() => "#" + ID + " '" + UserId + "'";
}
