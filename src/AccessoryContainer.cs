using TMPro;
using UnityEngine;

/// <summary>
/// A mounting spot on a bus. It holds at most one accessory: spawning one replaces the one before.
/// ID names the spot in purchase IDs ("accessoryId-containerId"); type is the kind of accessory
/// it takes.
/// </summary>
public class AccessoryContainer : MonoBehaviour
{
    public string ID;
    public int type;

    /// <summary>
    /// The object spawned for SpawnedAccessory, a child of this container.
    /// </summary>
    public GameObject spawnedAccessoryObject;

    public Accessory SpawnedAccessory { get; private set; }

    public void SpawnAccessory(Accessory accessory)
    {
        DestroySpawnedObject();

        SpawnedAccessory = accessory;
        spawnedAccessoryObject = Instantiate(accessory.prefab, transform, false);
        spawnedAccessoryObject.name = accessory.id;
    }

    /// <summary>
    /// Takes the accessory off, if it is the one fitted here.
    /// </summary>
    public void DestroyAccessory(Accessory accessory)
    {
        if (SpawnedAccessory != accessory)
            return;

        DestroySpawnedObject();
    }

    /// <summary>
    /// Colours the renderers of the fitted accessory.
    /// </summary>
    public void SetColor(Color color)
    {
        foreach (Renderer renderer in spawnedAccessoryObject.GetComponentsInChildren<Renderer>(true))
        {
            renderer.material.color = color;
        }
    }

    /// <summary>
    /// Writes the text of the fitted accessory's text parts, in the colour given.
    /// </summary>
    public void SetText(string text, Color color)
    {
        foreach (TMP_Text textPart in spawnedAccessoryObject.GetComponentsInChildren<TMP_Text>(true))
        {
            textPart.text = text;
            textPart.color = color;
        }
    }

    private void DestroySpawnedObject()
    {
        if (spawnedAccessoryObject != null)
        {
            Destroy(spawnedAccessoryObject);
        }

        spawnedAccessoryObject = null;
        SpawnedAccessory = null;
    }
}
