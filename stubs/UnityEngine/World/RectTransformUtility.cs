// Stand-in for Unity's UnityEngine.RectTransformUtility (screen-space overlay rules: a canvas position is a screen position).
namespace UnityEngine
{
	public sealed class RectTransformUtility
	{
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			if (cam == null) return new Vector2(worldPoint.x, worldPoint.y);
			return cam.WorldToScreenPoint(worldPoint);
		}

		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			// Ignores cam and always returns true; Unity projects through a given camera and may
			// return false.
			localPoint = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
			return true;
		}

		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) { return RectangleContainsScreenPoint(rect, screenPoint, null); }

		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			Vector2 local;
			ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out local);
			return rect.rect.Contains(local);
		}
	}
}
