// Stand-in for Unity's UnityEngine.Camera: a plain perspective or orthographic projection onto Screen.width x Screen.height.
namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float depth;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);

		// The first enabled camera tagged MainCamera.
		public static Camera main
		{
			get
			{
				foreach (Camera c in Object.FindObjectsOfType<Camera>())
				{
					if (c.enabled && c.CompareTag("MainCamera")) return c;
				}
				return null;
			}
		}

		/// <summary>
		/// These always give the full screen size here. Unity scales pixelWidth and pixelHeight by
		/// the camera's viewport rect.
		/// </summary>
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }
		public float aspect { get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; } }

		// Returns (viewport x, viewport y, distance along the view direction).
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float x, y;
			if (orthographic)
			{
				x = local.x / (orthographicSize * aspect);
				y = local.y / orthographicSize;
			}
			else
			{
				float f = 1f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
				float z = local.z != 0f ? local.z : 1E-06f;
				x = local.x * f / aspect / z;
				y = local.y * f / z;
			}
			return new Vector3((x + 1f) * 0.5f, (y + 1f) * 0.5f, local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float x = position.x * 2f - 1f, y = position.y * 2f - 1f, z = position.z;
			Vector3 local;
			if (orthographic) local = new Vector3(x * orthographicSize * aspect, y * orthographicSize, z);
			else
			{
				float f = 1f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
				local = new Vector3(x * aspect * z / f, y * z / f, z);
			}
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z));
		}

		public Vector3 ScreenToViewportPoint(Vector3 position) { return new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z); }
		public Vector3 ViewportToScreenPoint(Vector3 position) { return new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z); }
	}
}
