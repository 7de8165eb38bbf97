/*
 * Numbers eighteen skins 0 to 17, six per animal, taken as three per animal in turn, twice;
 * MaxValue is 18.
 */
namespace Rallaren
{
	public enum SkinIndexType
	{
		TigerAlbino = 0,
		TigerWhite,
		TigerMagic,
		WolfAlbino,
		WolfRed,
		WolfBlack,
		BearPanda,
		BearPolar,
		BearBlack,
		TigerRedOni,
		TigerKoreanEagle,
		TigerGuardian,
		WolfKorea,
		WolfFrostKing,
		WolfMyWorld,
		BearOptimus,
		BearMel,
		BearGoldSuper,
		MaxValue
	}
}
