// Stand-in for EVP.VehicleViewConfig (Edy's Vehicle Physics): the view points the cameras read from a vehicle.
using UnityEngine;

namespace EVP
{
    public class VehicleViewConfig : MonoBehaviour
    {
        public Transform lookAtPoint;
        public Transform driverView;
        public Transform deckView;
    }
}
