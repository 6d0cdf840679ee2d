/*
 * Draws a straight UI line between two points with an Image. This object's RectTransform acts as a
 * pivot that is placed at the source and rotated toward the destination, while the child image is
 * stretched along the pivot's x axis to the distance between the points. Size sets the thickness
 * through the image height and Color sets its tint. Awake must run before Draw.
 */
using UnityEngine;
using UnityEngine.UI;

public class LineFromImage : MonoBehaviour
{
    public Image image;

    private RectTransform _imageRectTransform;
    private RectTransform _pivotRectTransform;
    public Color Color
    {
        get
        {
            return image.color;
        }
        set
        {
            image.color = value;
        }
    }

    public float Size
    {
        get
        {
            return _imageRectTransform.sizeDelta.y;
        }
        set
        {
            _imageRectTransform.sizeDelta = new Vector2(_imageRectTransform.sizeDelta.x, value);
        }
    }

    private float Width
    {
        get
        {
            return _imageRectTransform.sizeDelta.x;
        }
        set
        {
            _imageRectTransform.sizeDelta = new Vector2(value, _imageRectTransform.sizeDelta.y);
        }
    }

    private Vector2 ImageLocalPosition
    {
        get
        {
            return _imageRectTransform.localPosition;
        }
        set
        {
            _imageRectTransform.localPosition = value;
        }
    }

    private float ZRotation
    {
        get
        {
            return _pivotRectTransform.localRotation.z;
        }
        set
        {
            _pivotRectTransform.localRotation = Quaternion.Euler(0, 0, value);
        }
    }

    private Vector2 PivotLocalPosition
    {
        get
        {
            return new Vector2(_pivotRectTransform.localPosition.x, _pivotRectTransform.localPosition.y);
        }
        set
        {
            _pivotRectTransform.localPosition = new Vector3(value.x, value.y, 0f);
        }
    }

    void Awake()
    {
        _imageRectTransform = image.GetComponent<RectTransform>();
        _pivotRectTransform = gameObject.GetComponent<RectTransform> ();
    }

    public void Draw(Vector3 source, Vector3 destination)
    {
        // Only x and y are used. Vector2.Distance below also drops z through the implicit
        // conversion from Vector3 to Vector2.
        PivotLocalPosition = new Vector2(source.x, source.y);
        // We need to reset width value for distance calculation
        Width = 0;
        // We need to reset image position for ZRotation not affect its position
        ImageLocalPosition = Vector2.zero;
        Width = Vector2.Distance(destination, source);
        // Moves the image half its length along x, so with a centred image pivot the line starts
        // at the source instead of being centred on it.
        ImageLocalPosition = new Vector2(ImageLocalPosition.x + Width / 2, ImageLocalPosition.y);
        // Angle in degrees. For source (0,0) and destination (3,4) the width is 5, the image sits
        // at x 2.5 and the angle is about 53.13.
        float angle = Mathf.Atan2(destination.y - source.y, destination.x - source.x) * 180 / Mathf.PI;
        ZRotation = angle;
    }
}
