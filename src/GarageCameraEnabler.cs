/*
 * Turns the garage camera off while the interior tab is open and back on when it closes, driven by
 * OnInteriorTabOpened events.
 */
using UnityEngine;

public class GarageCameraEnabler : MonoBehaviour
{
    public GameObject garageCamera;

    void Awake()
    {
        EventManager.AddListener<UIEvent.OnInteriorTabOpened>(EnableGameObject);
    }

    void OnDestroy()
    {
        EventManager.RemoveListener<UIEvent.OnInteriorTabOpened>(EnableGameObject);
    }

    void EnableGameObject(UIEvent.OnInteriorTabOpened e)
    {
        garageCamera.SetActive(!e.isOpen);
    }
}
