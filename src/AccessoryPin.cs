using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The pin of a mounting spot. It shows while an accessory tab that lists the spot's type is open,
/// and pressing it asks the tab for the spot's list (UIEvent.MenuPin).
/// </summary>
public class AccessoryPin : MonoBehaviour, IPointerClickHandler
{
    public AccessoryContainer container;

    void Awake()
    {
        EventManager.AddListener<UIEvent.OnAccessoryTabOpened>(OnAccessoryTabOpened);
        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        EventManager.RemoveListener<UIEvent.OnAccessoryTabOpened>(OnAccessoryTabOpened);
    }

    void OnAccessoryTabOpened(UIEvent.OnAccessoryTabOpened e)
    {
        gameObject.SetActive(e.isOpen && e.showPins && e.accessoryTypes.Contains(container.type));
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        EventManager.TriggerEvent(new UIEvent.MenuPin(this));
    }
}
