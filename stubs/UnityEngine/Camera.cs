// Stand-in for the game engine (UnityEngine): cameras, a perspective projection from the transform (nothing is drawn). Plain, not the engine's code.
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
		public int cullingMask { get; set; } = -1;

		// The first enabled camera on an active object tagged "MainCamera".
		public static Camera main { get { return Engine.Live<Camera>().FirstOrDefault(c => c.gameObject.tag == "MainCamera"); } }
		public static Camera mainCamera { get { return main; } }

		private float TanHalfFov { get { return Mathf.Sin(fieldOfView * Mathf.Deg2Rad * 0.5f) / Mathf.Cos(fieldOfView * Mathf.Deg2Rad * 0.5f); } }
		private float Aspect { get { return (float)Screen.width / Screen.height; } }

		// x, y 0..1 across the screen from the bottom-left, z the distance in front of the camera.
		// Points behind the camera (z < 0) come out mirrored, as in the engine.
		public Vector3 WorldToViewportPoint(Vector3 vWorld)
		{
			Vector3 v = Quaternion.Inverse(transform.rotation) * (vWorld - transform.position);
			float fH = v.z * TanHalfFov;
			return new Vector3(0.5f + 0.5f * v.x / (fH * Aspect), 0.5f + 0.5f * v.y / fH, v.z);
		}

		// Pixels from the bottom-left, z the distance in front of the camera.
		public Vector3 WorldToScreenPoint(Vector3 vWorld)
		{
			Vector3 v = WorldToViewportPoint(vWorld);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}

		// vScreen.z is the distance in front of the camera.
		public Vector3 ScreenToWorldPoint(Vector3 vScreen)
		{
			float fH = vScreen.z * TanHalfFov;
			Vector3 v = new Vector3((vScreen.x / Screen.width * 2f - 1f) * fH * Aspect, (vScreen.y / Screen.height * 2f - 1f) * fH, vScreen.z);
			return transform.position + transform.rotation * v;
		}
	}
}
