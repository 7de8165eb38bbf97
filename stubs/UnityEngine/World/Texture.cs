// Stand-in for Unity's UnityEngine.Texture, Texture2D and Mesh (blank placeholders of art).
namespace UnityEngine
{
	public class Texture : Object
	{
		public int width;
		public int height;
	}

	public class Texture2D : Texture
	{
		public Texture2D() { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class Mesh : Object { }
}
