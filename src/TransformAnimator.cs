/*
 * Moves and rotates its object away from the local pose captured in Awake, by offsets scaled each
 * frame. Update runs whichever routine debugTargetValues last selected. The gameplay routine
 * scales PositionShift and RotationShift by the value GetDeltaFunc returns, and leaves the
 * transform untouched until some owner assigns that function. The debug routine applies the full
 * offsets.
 */
using System;
using UnityEngine;

public class TransformAnimator : MonoBehaviour
{
    public Vector3 PositionShift { get { return positionShift; } set { positionShift = value; } }
    public Vector3 RotationShift { get { return rotationShift; } set { rotationShift = value; } }

    public bool debugTargetValues
    {
        get
        {
            return _debugTargetValues;
        }

        set
        {
            _debugTargetValues = value;
            // Swapping the delegate here lets Update call one routine with no per-frame branch;
            // switching debug off hands the pose back to GetDeltaFunc.
            if (value)
            {
                updateMethod = UpdateDebug;
            }
            else
            {
                updateMethod = UpdateInGameplay;
            }
        }
    }


    Vector3 positionShift;
    Vector3 rotationShift;

    Vector3 sourcePosition;
    Quaternion sourceRotation;

    public Func<float> GetDeltaFunc;

    bool _debugTargetValues;
    Action updateMethod;

    private void Awake()
    {
        updateMethod = UpdateInGameplay;

        // This pose becomes the base of every later update, so edits made elsewhere to the local
        // pose are overwritten rather than added to.
        sourcePosition = transform.localPosition;
        sourceRotation = transform.localRotation;

        ResetToInitial();
    }

    public void ResetToInitial()
    {
        positionShift = Vector3.zero;
        rotationShift = Vector3.zero;
    }

    private void Update()
    {
        updateMethod();
    }

    /// <summary>
    /// Обновление в игре, когда все анимации работают от каких либо значений
    /// </summary>
    void UpdateInGameplay()
    {
        if (GetDeltaFunc != null)
        {
            float delta = GetDeltaFunc();

            // Example: with delta 0.5 and a rotation shift of (0, 90, 0), the object turns 45
            // degrees about local Y from its captured rotation.
            Vector3 newPosition = sourcePosition + positionShift * delta;
            Quaternion newRotation = sourceRotation * Quaternion.Euler(rotationShift * delta);

            // When delta is NaN, for instance from a 0/0 ratio, the write is skipped and the
            // object keeps its last valid pose.
            if (newPosition.NotIsNaN())
                transform.localPosition = newPosition;

            if (newRotation.NotIsNaN())
                transform.localRotation = newRotation;
        }
    }

    /// <summary>
    /// Обновление в режиме отладки, где показываем оригинальные смещения элементов на 100%
    /// </summary>
    void UpdateDebug()
    {
        transform.localPosition = sourcePosition + positionShift;
        transform.localRotation = sourceRotation * Quaternion.Euler(rotationShift);
    }
}
