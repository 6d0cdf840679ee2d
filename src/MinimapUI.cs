using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The minimap of the driving screen (object "MinimapCameraUI"): it shows one minimap and puts the
/// player's marker on it where the target is, turned with the target's heading.
/// </summary>
public class MinimapUI : MonoBehaviour
{
    public Image mapImage;
    public RectTransform playerIcon;

    MinimapModel _model;
    Transform _target;

    public string MinimapId => _model != null ? _model.id : null;

    /// <summary>Where the target is on the map, 0 to 1 across each side (0.5, 0.5 is the centre).</summary>
    public Vector2 PlayerPosition { get; private set; }

    public void Init(MinimapData data, string minimapId, Transform target)
    {
        _model = data.getMinimap(minimapId);
        _target = target;

        if (_model != null && mapImage != null && !string.IsNullOrEmpty(_model.texture))
        {
            Sprite picture = Resources.Load<Sprite>(_model.texture);
            if (picture != null)
            {
                mapImage.sprite = picture;
            }
        }

        UpdateMarker();
    }

    void LateUpdate()
    {
        UpdateMarker();
    }

    void UpdateMarker()
    {
        if (_model == null || _target == null || _model.size <= 0) return;

        Vector3 offset = _target.position - _model.center;
        PlayerPosition = new Vector2(0.5f + offset.x / (2f * _model.size), 0.5f + offset.z / (2f * _model.size));

        if (playerIcon != null && mapImage != null)
        {
            Rect r = mapImage.rectTransform.rect;
            playerIcon.anchoredPosition = new Vector2((PlayerPosition.x - 0.5f) * r.width, (PlayerPosition.y - 0.5f) * r.height);
            playerIcon.localEulerAngles = new Vector3(0f, 0f, -_target.eulerAngles.y);
        }
    }
}
