using UnityEngine;

/// <summary>
/// The camera of a rear-view mirror: its picture is flipped left to right, as a mirror shows it.
/// With controlUpdates it decides itself when the camera renders: once every renderEveryFrames
/// frames, to spare the cost. Without, whoever owns the mirrors decides (VehicleMirrors switches
/// the cameras on in turn).
/// </summary>
[RequireComponent(typeof(Camera))]
public class MirrorCamera : MonoBehaviour
{
    public bool controlUpdates = true;
    public int renderEveryFrames = 2;

    private Camera m_camera;
    private int m_frame;

    private void Awake()
    {
        m_camera = GetComponent<Camera>();
    }

    private void Start()
    {
        m_camera.projectionMatrix = m_camera.projectionMatrix * Matrix4x4.Scale(new Vector3(-1f, 1f, 1f));
    }

    private void Update()
    {
        if (!controlUpdates)
        {
            return;
        }

        m_frame++;
        m_camera.enabled = m_frame % Mathf.Max(1, renderEveryFrames) == 0;
    }

    private void OnDisable()
    {
        if (controlUpdates)
        {
            m_camera.enabled = false;
        }
    }
}
