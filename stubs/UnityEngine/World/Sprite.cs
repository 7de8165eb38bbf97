// Stand-in for Unity's UnityEngine.Sprite (a blank placeholder of art).
namespace UnityEngine
{
	public sealed class Sprite : Object
	{
		public Texture2D texture;
		public Rect rect;
	}
}
