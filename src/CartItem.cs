using UnityEngine;

/// <summary>
/// One line of the garage cart: an accessory to buy, or an owned one to give back (a refund, with
/// a negative price). id is the purchase ID "accessoryId-containerId".
/// </summary>
public class CartItem
{
    public enum Type
    {
        Purchase,
        Refund
    }

    public string id;
    public Type purchaseType;
    public string name;
    public string priceID;
    public int price;
    public Sprite icon;
}
