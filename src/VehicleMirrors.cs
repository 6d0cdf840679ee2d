/*
 * Builds render-texture mirrors for a vehicle. Each registered mirror gets its own material, a
 * square buffer and a camera parented to the vehicle root, and its renderers are switched to that
 * material. A coroutine renders the enabled mirrors one at a time by enabling each camera for a
 * single frame, so with three mirrors each one refreshes every third frame. Any change to
 * enabledMirrors clears every buffer to black, and OnDestroy frees the cameras, buffers and
 * materials.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VehicleMirrors : MonoBehaviour
{
    /// <summary>
    /// Set by other components; the coroutine compares it with lastEnabled on every pass to detect
    /// a change.
    /// </summary>
    public Enabled enabledMirrors = new Enabled(true);

    Enabled lastEnabled = new Enabled(true);

    public List<Mirror> mirrors = new List<Mirror>();

    public struct Enabled
    {
        public bool left, center, right;
        public bool forceNotRender;

        public Enabled(bool initialState)
        {
            left = initialState;
            center = initialState;
            right = initialState;
            forceNotRender = false;
        }

        public static bool operator ==(Enabled l, Enabled r)
        {
            return l.left == r.left && l.center == r.center && l.right == r.right && l.forceNotRender == r.forceNotRender;
        }

        public static bool operator !=(Enabled l, Enabled r)
        {
            return l.left != r.left || l.center != r.center || l.right != r.right || l.forceNotRender != r.forceNotRender;
        }

        public override bool Equals(object obj)
        {
            // ValueType.Equals compares all fields, so it agrees with == above.
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    public class Mirror
    {
        public Material material;
        public RenderTexture buffer;
        public Camera camera;
        public VehiclePart.PartType type;

        public Mirror()
        {
            // The buffer is square, bufferSize on each side with a 16-bit depth buffer, and starts
            // cleared to black.
            material = new Material(VehicleSettings.I.mirrorMaterialShader);
            buffer = new RenderTexture(VehicleSettings.I.bufferSize, VehicleSettings.I.bufferSize, 16);
            material.mainTexture = buffer;

            ClearBuffer();
        }

        public void Clear()
        {
            // Destroy here is the static Object.Destroy, reached through the enclosing
            // MonoBehaviour.
            Destroy(camera.gameObject);
            Destroy(buffer);
            Destroy(material);
        }

        public void ClearBuffer()
        {
            // GL.Clear acts on the active render target, so the buffer is made active only briefly
            // and then reset to null, the screen.
            RenderTexture.active = buffer;
            GL.Clear(true, true, Color.black);
            RenderTexture.active = null;
        }
    }

    IEnumerator Start()
    {
        while (true)
        {
            foreach (Mirror m in mirrors)
            {
                // Every pass starts with all cameras disabled, so only the one chosen below
                // renders in its frame.
                m.camera.enabled = false;
            }

            // Toggling any flag clears all buffers, so a disabled mirror shows black instead of
            // its last image; switching forceNotRender counts as a change too.
            if (lastEnabled != enabledMirrors)
            {
                foreach (Mirror m in mirrors)
                {
                    m.ClearBuffer();
                }

                lastEnabled = enabledMirrors;
            }

            bool cameraRendered = false;

            if (!enabledMirrors.forceNotRender)
            {
                foreach (Mirror m in mirrors)
                {
                    if ((m.type == VehiclePart.PartType.Mirror_Left && enabledMirrors.left)
                        || (m.type == VehiclePart.PartType.Mirror_Right && enabledMirrors.right)
                        || (m.type == VehiclePart.PartType.Mirror_Center && enabledMirrors.center))
                    {
                        m.camera.enabled = true;

                        // Execution resumes on the next frame, after the camera has rendered into
                        // its buffer.
                        yield return null;

                        // включается на один кадр, чтобы отрендерить зеркало в RenderTexture и закрепить результат его работы
                        m.camera.enabled = false;

                        cameraRendered = true;
                    }
                }
            }

            // Without this yield, a pass that renders nothing would loop forever within one frame
            // and freeze the game.
            if (!cameraRendered)
            {
                yield return null;
            }
        }
    }

    /// <param name="mat">Если в слоте нет зеркального материала, то он создаётся</param>
    /// <param name="buffer">Слот под отправку результата работы зеркала; при инициализации пустой</param>
    Material CreateMirrorMaterial(Material mat, RenderTexture buffer)
    {
        // An existing material is returned as it is, without binding it to buffer.
        if (mat != null)
        {
            return mat;
        }

        mat = new Material(VehicleSettings.I.mirrorMaterialShader);
        mat.mainTexture = buffer;

        return mat;
    }

    RenderTexture CreateMirrorBuffer(RenderTexture tex)
    {
        // An existing texture is returned unchanged; a new one matches the square size and depth
        // used by Mirror.
        if (tex != null)
        {
            return tex;
        }

        tex = new RenderTexture(VehicleSettings.I.bufferSize, VehicleSettings.I.bufferSize, 16);

        return tex;
    }

    /// <summary>
    /// Устанавливает вновь созданный материал на каждый рендерер в GameObject
    /// </summary>
    public Mirror RegisterMirror(GameObject go, VehiclePart.PartType type)
    {
        Mirror m = new Mirror();
        mirrors.Add(m);

        m.type = type;
        m.camera = CreateMirrorCamera(go);
        // The camera renders only into the buffer and not to the screen.
        m.camera.targetTexture = m.buffer;

        MeshRenderer[] renderers = go.GetComponentsInChildren<MeshRenderer>(true);

        foreach (MeshRenderer r in renderers)
        {
            Material[] mats = r.sharedMaterials;

            // Every material slot of every renderer, inactive children included, gets the mirror
            // material, so a multi-material mesh shows the reflection on all of its parts.
            for (int i = 0; i < mats.Length; i++)
            {
                mats[i] = m.material;
            }

            // Assigning sharedMaterials avoids the per-renderer material copies that writing
            // .materials would create.
            r.sharedMaterials = mats;
        }

        return m;
    }

    /// <summary>
    /// Создание зеркал с конкретно описаными функциями, которые не влияют друг на друга
    /// </summary>
    public Camera CreateMirrorCamera(GameObject mirrorSurfaceObject)
    {
        // The camera is parented to the root vehicle so it moves with the car; the root must have
        // the NORLANIAVehicle component.
        NORLANIAVehicle norlaniaVehicle = transform.root.GetComponent<NORLANIAVehicle>();

        GameObject cameraObject = new GameObject(mirrorSurfaceObject.name + "_mirror");
        // The new object starts at the world origin with no rotation, so with false it sits on the
        // root's pivot; nothing here aims it.
        cameraObject.transform.SetParent(norlaniaVehicle.transform, false);

        Camera mirrorCamera = cameraObject.AddComponent<Camera>();

        // Culling mask, field of view and clip planes come from shared settings, and turning off
        // HDR, MSAA and occlusion culling lowers the cost of each mirror render.
        mirrorCamera.cullingMask = VehicleSettings.I.cameraCullingMask;

        mirrorCamera.fieldOfView = VehicleSettings.I.cameraFOV;
        mirrorCamera.nearClipPlane = VehicleSettings.I.cameraNear;
        mirrorCamera.farClipPlane = VehicleSettings.I.cameraFar;
        mirrorCamera.allowHDR = false;
        mirrorCamera.allowMSAA = false;

        mirrorCamera.useOcclusionCulling = false;

        return mirrorCamera;
    }

    private void OnDestroy()
    {
        // Each Mirror frees the objects it created, and the list is then emptied so no destroyed
        // entries remain.
        foreach (Mirror m in mirrors)
        {
            m.Clear();
        }

        mirrors.Clear();
    }
}
