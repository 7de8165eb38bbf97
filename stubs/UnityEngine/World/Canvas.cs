// Stand-in for Unity's UnityEngine.Canvas and RenderMode (plain data, nothing is drawn).
namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

	public sealed class Canvas : Behaviour
	{
		public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
		public int sortingOrder;
		public bool overrideSorting;
		public Camera worldCamera;
		public float planeDistance = 100f;
		public float scaleFactor = 1f;
	}
}
