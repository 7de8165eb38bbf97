// Stand-in for UNet's UnityEngine.Networking.Match.MatchInfo (the game only passes null).
namespace UnityEngine.Networking.Match
{
	public class MatchInfo
	{
	}
}
