/*
 * Runs a state machine that ramps a shared value between 0 and 1 at one unit per second whenever
 * the opened flag changes, and hands that value to registered TransformAnimators as their scale
 * factor. The four states (idle closed, opening, idle open, closing) swap the delegate that Update
 * calls. A flip of the flag during a ramp takes effect only when that ramp reaches its end.
 */
using System;
using UnityEngine;

public class VehicleDoors : MonoBehaviour
{
    /// <summary>
    /// Delegates compare by target and method, so this is true only while the machine idles in the
    /// fully open state.
    /// </summary>
    public bool isFullOpened { get { return updateCallback == new Action(IdleOpened); } }
    float speed { get { return Time.deltaTime;  } }
    float delta;

    public bool opened;

    Action updateCallback;
    private void Start()
    {
        updateCallback = IdleClosed;
    }

    void IdleClosed()
    {
        if (opened)
        {
            updateCallback = UpdateOpen;
        }
    }

    void IdleOpened()
    {
        if (!opened)
        {
            updateCallback = UpdateClose;
        }
    }

    void UpdateOpen()
    {
        delta += speed;

        if (delta >= 1f)
        {
            delta = 1f;

            if (opened)
            {
                updateCallback = IdleOpened;
            }
            else
            {
                updateCallback = UpdateClose;
            }
        }
    }

    void UpdateClose()
    {
        delta -= speed;

        if (delta <= 0f)
        {
            delta = 0;

            if (!opened)
            {
                updateCallback = IdleClosed;
            }
            else
            {
                updateCallback = UpdateOpen;
            }
        }
    }

    private void Update()
    {
        updateCallback();
    }

    float GetDelta()
    {
        return delta;
    }

    public void RegisterDoor(TransformAnimator ta, VehiclePart.PartType doorType)
    {
        ta.GetDeltaFunc = GetDelta;
    }
}
