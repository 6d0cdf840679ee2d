using System;
using UnityEngine;

/// <summary>
/// One accessory the garage offers (an entry of AccessoryList). type is the kind of mounting spot
/// it fits (AccessoryContainer.type, the accessory tabs' AccessoryTypes); prefab is the object a
/// container spawns for it. Colours and texts are the defaults of a customizable accessory.
/// </summary>
[Serializable]
public class Accessory
{
    public string id;
    public int type;
    public string name;
    public Sprite icon;
    public string priceID;
    public GameObject prefab;

    public bool customizableColor;
    public Color defaultColor = Color.white;

    public bool customizableText;
    public string defaultText;
    public Color defaultTextColor = Color.white;
}
