/*
 * Drives the wiper animation and the rain layer on the glass through three coroutines started in
 * Start. The first sweeps leftDelta and rightDelta along the settings' curves while isOn. The
 * second blits new drops into the shared rain buffer every dropsInterval while rainIsOn. The third
 * sends the band each wiper swept since its last tick to the material and blits its second pass.
 * Wiper animators read the deltas through RegisterWiper, and all drawing goes through a
 * per-instance copy of the rain drop material.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Manages vehicle wipers.
/// </summary>
public class VehicleWipers : VehiclePart
{

    #region editable variables

    public float speed = 0.5f;
    public float pause = 0f;

    public float dryForce = 0.005f;
    public float dropsInterval = 0.05f;

    public bool rainIsOn = false;
    public int rainForce = 0;

    #endregion

    #region vars

    private float delay = 0f;
    private float delta = 0f;

    public bool isOn
    {
        get { return _isOn; }
        set { _isOn = value; }
    }
    private bool _isOn = false;

    float leftDelta = 0, rightDelta = 0,
        prevLeftDelta = 0, prevRightDelta = 0;


    /// <summary>
    /// Copies the settings' material on first access, so per-vehicle SetFloat and SetTexture calls
    /// do not alter the shared asset; OnDestroy releases the copy.
    /// </summary>
    public Material rainDropMaterialCopy
    {
        get
        {
            if (_rainDropMaterialCopy == null)
            {
                _rainDropMaterialCopy = new Material(
                    VehicleSettings.I.rainDropMaterial);
            }

            return _rainDropMaterialCopy;
        }
    }
    public Material _rainDropMaterialCopy;
    #endregion

    #region system methods

    /// <summary>
    /// Clears the settings' rain buffer before the coroutines start drawing into it; that buffer is
    /// one asset shared by every VehicleWipers instance.
    /// </summary>
    void Start()
    {
        // clear rain drops
        Graphics.Blit(null,
            VehicleSettings.I.rainDropsBuffer,
            VehicleSettings.I.rainClearMaterial, 0);

        StartCoroutine(UpdateCoroutine());
        StartCoroutine(Drops());
        StartCoroutine(SelfDry());
    }

    IEnumerator UpdateCoroutine()
    {
        while (true)
        {
            if (isOn)
            {
                // wiping animation
                delta = 0f;
                // delta grows by speed per second, so a sweep lasts 1/speed seconds, which is 2 s
                // at the default 0.5. Turning isOn off mid-sweep still finishes the sweep, and the
                // deltas keep their last values.
                while (delta < 1f)
                {
                    delta += Time.deltaTime * speed;

                    leftDelta = VehicleSettings.I.leftCurve.Evaluate(
                        Mathf.Clamp01(delta));

                    rightDelta = VehicleSettings.I.rightCurve.Evaluate(
                        Mathf.Clamp01(delta));

                    yield return null;
                }
            }

            // Waits pause seconds between sweeps; a pause of zero wipes on without a break.
            if (isOn && pause > 0f)
            {
                // delay between wipes
                delay = 0f;
                while (delay < pause)
                {
                    delay += Time.deltaTime;
                    yield return null;
                }
            }

            // do not hang if wiper is off
            if (!isOn) yield return null;
        }
    }

    #endregion

    #region functions

    // assigns glass material to all nested meshrenderers
    public void RegisterGlass(GameObject go)
    {
        // Includes inactive children. Every material slot becomes the one shared glassMaterial,
        // and the array is assigned back because sharedMaterials returns a copy.
        var list = go.GetComponentsInChildren<MeshRenderer>(true);

        foreach (var mr in list)
        {
            var mats = mr.sharedMaterials;
            for (int i = 0; i < mats.Length; i++)
            {
                mats[i] = VehicleSettings.I.glassMaterial;
            }
            mr.sharedMaterials = mats;
        }
    }

    /// <summary>
    /// The lambdas read the fields live, so the animator follows each new delta without registering
    /// again; other part types leave the animator untouched.
    /// </summary>
    public void RegisterWiper(TransformAnimator ta, PartType type)
    {
        switch (type)
        {
            case PartType.Wiper_Left:
                ta.GetDeltaFunc = () => this.leftDelta;
                break;

            case PartType.Wiper_Right:
                ta.GetDeltaFunc = () => this.rightDelta;
                break;
        }
    }


    IEnumerator Drops()
    {
        while (true)
        {
            yield return new WaitForSeconds(dropsInterval);

            // rainForce is clamped into the density texture list, so 7 with four textures uses
            // index 3. A fresh random offset each time varies where the drops land.
            if (rainIsOn)
            {
                // drop
                rainDropMaterialCopy.SetTexture("_RainTex",
                    VehicleSettings.I.rainDropsDensityTextures[
                        Mathf.Clamp(rainForce, 0,
                        VehicleSettings.I.rainDropsDensityTextures.Length - 1)]);

                rainDropMaterialCopy.SetFloat("_DryForce", dryForce);

                Vector4 shift = new Vector4(
                        Random.value, Random.value, 0, 0);

                rainDropMaterialCopy.SetVector("_RainTexShift", shift);

                Graphics.Blit(
                    null, VehicleSettings.I.rainDropsBuffer,
                    rainDropMaterialCopy, 0);
            }
        }


    }

    IEnumerator SelfDry()
    {
        WaitForSeconds selfDryLag = new WaitForSeconds(0.06f);

        while (true)
        {
            // Every 0.06 s, the range each delta moved since the previous tick is sent in
            // ascending order, so a move from 0.7 back to 0.3 is sent as 0.3 to 0.7.
            yield return selfDryLag;

            // swap min/max for correct clipping in .Shader
            float from = prevLeftDelta;
            float to = leftDelta;
            SwapMinMax(ref from, ref to);

            rainDropMaterialCopy.SetFloat("_RWiperFrom", from);
            rainDropMaterialCopy.SetFloat("_RWiperTo", to);


            from = prevRightDelta;
            to = rightDelta;
            SwapMinMax(ref from, ref to);

            rainDropMaterialCopy.SetFloat("_LWiperFrom", from);
            rainDropMaterialCopy.SetFloat("_LWiperTo", to);


            // Storing the current deltas after setting the range makes the next tick cover only
            // the motion since this one.
            prevLeftDelta = leftDelta;
            prevRightDelta = rightDelta;

            Graphics.Blit(
                null, VehicleSettings.I.rainDropsBuffer,
                rainDropMaterialCopy, 1);
        }
    }

    void SwapMinMax(ref float a, ref float b)
    {
        if (b < a)
        {
            float tmp = a; a = b; b = tmp;
        }
    }
    #endregion

    private void OnDestroy()
    {
        if (_rainDropMaterialCopy) Destroy(_rainDropMaterialCopy);
    }

    public override bool IsPredefined()
    {
        return true;
    }

    public override bool HaveMaterials()
    {
        return true;
    }

    /// <summary>
    /// Reading the property creates the material copy if it does not exist yet.
    /// </summary>
    public override Material[] GetMaterials()
    {
        return new Material[] { rainDropMaterialCopy };
    }
}
