// Replaces the store asset "HoneyTween": src imports the namespace (Util/Util.cs) but uses none of its types.
namespace HoneyTween
{
	internal static class HoneyTweenMarker
	{
	}
}
