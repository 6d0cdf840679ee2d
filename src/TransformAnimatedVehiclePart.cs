using UnityEngine;

/// <summary>
/// A part moved by a TransformAnimator (doors, gauge arrows, wipers). The animator's shifts are the
/// part's editable fields, so they are saved with the vehicle and loaded into the animator.
/// </summary>
public class TransformAnimatedVehiclePart : VehiclePart
{
    private TransformAnimator _transformAnimator;

    public TransformAnimator transformAnimator
    {
        get
        {
            if (_transformAnimator == null)
            {
                _transformAnimator = GetComponent<TransformAnimator>();
                if (_transformAnimator == null)
                {
                    _transformAnimator = gameObject.AddComponent<TransformAnimator>();
                }
            }
            return _transformAnimator;
        }
    }

    [EditableField]
    public Vector3 PositionShift
    {
        get { return transformAnimator.PositionShift; }
        set { transformAnimator.PositionShift = value; }
    }

    [EditableField]
    public Vector3 RotationShift
    {
        get { return transformAnimator.RotationShift; }
        set { transformAnimator.RotationShift = value; }
    }
}
