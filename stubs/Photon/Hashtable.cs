// Stand-in for ExitGames.Client.Photon.Hashtable (Photon's property table).
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
    }
}
