/// <summary>
/// Predefined vehicle part holding one editable livery texture name picked from a list.
/// </summary>
public class VehicleLiveryTexture : VehiclePart
{
    [EditableField(listId = "EditableTextureName")]
    public string liveryTextureName;

    public override bool IsPredefined()
    {
        return true;
    }
}
