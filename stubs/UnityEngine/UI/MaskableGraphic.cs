// Stand-in for Unity's UnityEngine.UI.MaskableGraphic (plain, no engine).
namespace UnityEngine.UI
{
	public abstract class MaskableGraphic : Graphic
	{
	}
}
