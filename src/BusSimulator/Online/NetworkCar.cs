using UnityEngine;

namespace BusSimulator.Online
{
    /// <summary>
    /// A player's bus on the network. Each player creates one through PhotonNetwork when joining the room; it
    /// registers under its owner's user id in BOGameObjectHandler. Once the owner's bus is given (SetComponents),
    /// the owner's copy follows that bus, so its pose is what the other players receive.
    /// </summary>
    public class NetworkCar : Photon.PunBehaviour
    {
        private string _userId;
        private GameObject _bus;
        private Rigidbody _busRigidbody;

        public override void OnPhotonInstantiate(PhotonMessageInfo info)
        {
            // Lives as long as the room, across the scene loads of the session.
            DontDestroyOnLoad(gameObject);

            _userId = info.sender.UserId;
            BOGameObjectHandler.Instance.NetworkCarDictionary[_userId] = this;
        }

        public void SetComponents(GameObject bus)
        {
            _bus = bus;
            _busRigidbody = bus.GetComponent<Rigidbody>();
        }

        private void LateUpdate()
        {
            if (_bus != null && photonView.isMine)
            {
                transform.position = _busRigidbody != null ? _busRigidbody.position : _bus.transform.position;
                transform.rotation = _busRigidbody != null ? _busRigidbody.rotation : _bus.transform.rotation;
            }
        }

        private void OnDestroy()
        {
            if (_userId != null && BOGameObjectHandler.Instance != null)
            {
                NetworkCar registered;
                if (BOGameObjectHandler.Instance.NetworkCarDictionary.TryGetValue(_userId, out registered) && registered == this)
                {
                    BOGameObjectHandler.Instance.NetworkCarDictionary.Remove(_userId);
                }
            }
        }
    }
}
