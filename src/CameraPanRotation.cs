/*
 * Orbits a camera rig from axes read through ControlFreak2. Horizontal input spins rotatingObject
 * around the world vertical axis, vertical input raises or lowers this camera within a height
 * range, and the main camera is turned to face lookAt each frame. At start the camera's projection
 * is replaced by an off-center one, so the vanishing point is shifted by offsetX and offsetY.
 */
using UnityEngine;
using ControlFreak2;

public class CameraPanRotation : MonoBehaviour
{
	public Transform lookAt;
	public GameObject rotatingObject;
	Camera cam;
	public float RotationSpeed = 0.2f;
	public float m_TiltMax = 4;
	public float m_TiltMin = -1;
	string horizontalAxis = "Mouse X";
	string verticalAxis = "Mouse Y";
	float m_orbitX = 0;
	float m_orbitY = 0;
	public bool StartRotation { get; set; }
	public float offsetY;
	public float offsetX = 0.25f;

	void Awake()
	{
		cam = GetComponent<Camera>();
	}

	void Start()
	{
		StartRotation = true;
		SetVanishingPoint(cam, new Vector2(offsetX,offsetY));
	}

	void LateUpdate()
	{
		if (StartRotation)
		{
			// Read the user input
			m_orbitX = GetInputForAxis(horizontalAxis) * RotationSpeed;
			// Vertical input moves at a quarter of the horizontal rate. With RotationSpeed 0.2, an
			// axis value of 1 adds 0.05 to the height.
			m_orbitY = GetInputForAxis(verticalAxis) * RotationSpeed * .25f;
			// Keeps local y between m_TiltMin and m_TiltMax (defaults -1 and 4), so input past
			// either end leaves the height pinned there.
			float clampY = Mathf.Clamp(transform.localPosition.y + m_orbitY, m_TiltMin, m_TiltMax);

			// The rotation is in world space, so the spin stays about the vertical axis however
			// rotatingObject is tilted.
			rotatingObject.transform.Rotate(0, -m_orbitX, 0, Space.World);
			transform.localPosition = new Vector3(transform.localPosition.x, clampY, transform.localPosition.z);
			Camera.main.transform.LookAt(lookAt);
		}
	}

	public float GetInputForAxis(string axisName)
	{
		// A null or empty axis name gives no movement and skips the input query.
		if (string.IsNullOrEmpty(axisName))
			return 0;
        return ControlFreak2.CF2Input.GetAxis (axisName);
	}

	void SetVanishingPoint(Camera cam, Vector2 perspectiveOffset)
	{
                var m = cam.projectionMatrix;
		// For a perspective matrix m00 equals 2*near/width, so this recovers the frustum width at
		// the near plane. The next line does the same for the height from m11.
		float w = 2.0f * cam.nearClipPlane / m.m00;
		float h = 2.0f * cam.nearClipPlane / m.m11;
		// Shifts the near-plane window by the offset and keeps its size. With w 0.4 and offsetX
		// 0.25, left is -0.45 and right is -0.05.
		float left = -w / 2 - perspectiveOffset.x;
		float right = left + w;
		float bottom = -h / 2 - perspectiveOffset.y;
		float top = bottom + h;
                cam.projectionMatrix = PerspectiveOffCenter(left, right, bottom, top, cam.nearClipPlane, cam.farClipPlane);
	}

    /// <summary>
    /// Builds the standard OpenGL-style off-center perspective matrix, in the form glFrustum uses,
    /// from the window edges at the near plane and the clip distances.
    /// </summary>
    Matrix4x4 PerspectiveOffCenter(float left, float right, float bottom, float top, float near, float far)
    {
        float x = 2.0f * near / (right - left);
        float y = 2.0f * near / (top - bottom);
        float a = (right + left) / (right - left);
        float b = (top + bottom) / (top - bottom);
        float c = -(far + near) / (far - near);
        float d = -(2.0f * far * near) / (far - near);
        float e = -1.0f;
        Matrix4x4 m = Matrix4x4.zero;

        m[0, 0] = x;
        m[0, 1] = 0;
        m[0, 2] = a;
        m[0, 3] = 0;
        m[1, 0] = 0;
        m[1, 1] = y;
        m[1, 2] = b;
        m[1, 3] = 0;
        m[2, 0] = 0;
        m[2, 1] = 0;
        m[2, 2] = c;
        m[2, 3] = d;
        m[3, 0] = 0;
        m[3, 1] = 0;
        m[3, 2] = e;
        m[3, 3] = 0;

        return m;
    }
}
