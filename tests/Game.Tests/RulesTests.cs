/*
 * Checks the game's rules in this process by calling its own classes directly: the start level
 * after a leave, kill points net of unlocks, experience and the attackable level gap, client
 * config parsing, flock colours and master election, and the popup scaler when no frame ever runs.
 * The tests share PlayerPrefs and the game's static state, and the assembly runs them one at a
 * time. Each test sets every pref it reads before reading it.
 */
using Newtonsoft.Json.Linq;
using Rallaren;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests;

// The rules under the jobs, run in this process through the game's own classes.
public class RulesTests
{
	/// <summary>
	/// Builds a bare player on a fresh GameObject with only its serial and level set, which is
	/// enough for flock membership and master election.
	/// </summary>
	static PlayerInfo Player(int serial, int level)
	{
		var info = new GameObject("player" + serial).AddComponent<PlayerInfo>();
		info.serial = serial;
		info.level = level;
		return info;
	}

	[Fact]
	public void StartLevelDropsTenLevelsOnlyAfterALeaveAboveLevelTen()
	{
		PlayerPrefs.SetInt(StringConstants.LastLevel, 15);
		PlayerPrefs.SetInt(StringConstants.NeedLevelDown, 1);
		// LastLevel 15 with the leave flag set gives 15 - 10 = 5.
		Assert.Equal(5, Util.Get.StartLevel());
		PlayerPrefs.SetInt(StringConstants.LastLevel, 10);
		// At exactly 10 the flag changes nothing, so the drop needs a level above ten.
		Assert.Equal(10, Util.Get.StartLevel());
		PlayerPrefs.SetInt(StringConstants.LastLevel, 15);
		PlayerPrefs.SetInt(StringConstants.NeedLevelDown, 0);
		Assert.Equal(15, Util.Get.StartLevel());
	}

	[Fact]
	public void KillPointsSpentOnUnlocksAreTakenFromTheTotal()
	{
		PlayerPrefs.SetInt(StringConstants.TotalKillPoint, 2000);
		PlayerPrefs.SetString(StringConstants.UnlockSkins, "2,5,");
		PlayerPrefs.SetString(StringConstants.UnlockSkills, "1,");
		// The trailing comma in "2,5," yields no extra item.
		Assert.Equal(new[] { 2, 5 }, Util.Get.UnlockItemsByKillPoint(StringConstants.UnlockSkins));
		// Two skins and one skill are paid for, so the current total is 2000 less two skin prices
		// and one skill price.
		Assert.Equal(2000 - 2 * Constants.skinUnlockPayPoint - Constants.skillUnlockPayPoint, Util.Get.CurrentKillPoint());
		PlayerPrefs.SetString(StringConstants.UnlockSkins, "");
		PlayerPrefs.SetString(StringConstants.UnlockSkills, "");
		// An empty unlock string gives null, not an empty array, and nothing is deducted.
		Assert.Null(Util.Get.UnlockItemsByKillPoint(StringConstants.UnlockSkins));
		Assert.Equal(2000, Util.Get.CurrentKillPoint());
	}

	[Fact]
	public void ExperienceAndLevelGap()
	{
		Assert.Equal(0, Helper.GetTotalExpByLevel(1));
		// Level 1 needs no experience, reaching level 2 costs exactly the base term, and the
		// totals grow with the level.
		Assert.Equal(Constants.totalExpForLevelUp, Helper.GetTotalExpByLevel(2));
		Assert.True(Helper.GetTotalExpByLevel(10) > Helper.GetTotalExpByLevel(9));
		// The gap is inclusive: a difference of exactly attackablePlayerLevelGap is attackable and
		// one more is not, in either argument order.
		Assert.True(Util.Check.IsAttackableLevelRange(20, 20 + Constants.attackablePlayerLevelGap));
		Assert.False(Util.Check.IsAttackableLevelRange(20, 21 + Constants.attackablePlayerLevelGap));
		Assert.False(Util.Check.IsAttackableLevelRange(21 + Constants.attackablePlayerLevelGap, 20));
	}

	[Fact]
	public void ClientConfigTakesOnlyTheKeysGiven()
	{
		var config = new Util.ClientConfig();
		// Kept so the test can show that keys absent from the JSON leave their defaults.
		int drop = config.networkDropThreshold;
		// The JSON key queueSize fills maxSentMessageQueueSize, and the other three keys match
		// their fields by name.
		config.Parse(JObject.Parse("{\"queueSize\": 77, \"isEnterableServer\": false, \"noticeMessage\": \"closed\", \"channelTypes\": [1, 2]}"));
		Assert.Equal(77, config.maxSentMessageQueueSize);
		Assert.False(config.isEnterableServer);
		Assert.Equal("closed", config.noticeMessage);
		Assert.Equal(new[] { 1, 2 }, config.channelTypes);
		Assert.Equal(drop, config.networkDropThreshold);
	}

	[Fact]
	public void FlockColoursMembershipAndMasterElection()
	{
		var flock = new Flock { serial = 9, name = "pack" };
		PlayerInfo a = Player(101, 5), b = Player(102, 8), c = Player(103, 8);
		flock.AddMember(a);
		flock.AddMember(b);
		flock.AddMember(c);
		// Colour indexes follow join order from 0.
		Assert.Equal(new[] { 0, 1, 2 }, flock.members.Select(m => m.colorIndex));
		Assert.Equal("pack", b.flockName);
		Assert.Equal(9, b.flockSerial);

		// b and c share the top level 8, and b, the earlier joiner, wins.
		flock.ElectMaster();
		Assert.Equal(102, flock.GetMasterPlayerSerial());
		Assert.False(a.isFlockMaster);

		flock.RemoveMember(102);
		// Removing 102 frees colour 1, which the newcomer takes although it sits last in the list.
		flock.AddMember(Player(104, 1));
		Assert.Equal(1, flock.members[^1].colorIndex);
		flock.ElectMaster();
		// Re-electing after the master leaves picks c, now the highest level.
		Assert.Equal(103, flock.GetMasterPlayerSerial());
		Assert.True(c.isFlockMaster);
	}

	// PopupScaler without frames (PlayerLoop offers no frame step here): the start scale, and a reverse before the end.
	[Fact]
	public void PopupScalerStartsAtTheStartScaleAndAnEarlyReverseDespawnsOrDestroysAtOnce()
	{
		var prefab = new GameObject("popup");
		GameObject pooled = Lean.Pool.LeanPool.Spawn(prefab), destroyed = Lean.Pool.LeanPool.Spawn(prefab), kept = Lean.Pool.LeanPool.Spawn(prefab);
		var scaler = new Util.PopupScaler();
		// With a start of 0 and 2, the x scale reads 1 before any frame runs.
		scaler.Start(pooled.transform, 0f, 2f);
		Assert.Equal(1f, pooled.transform.localScale.x);
		scaler.Start(pooled.transform, 0.25f);
		// A single 0.25 sets x and y to 0.25 and z to 0.
		Assert.Equal(new Vector3(0.25f, 0.25f, 0), pooled.transform.localScale);
		// Reversing before the animation ends despawns at once, so the pooled object is inactive
		// immediately.
		scaler.Reverse();
		Assert.False(pooled.activeSelf);

		var destroying = new Util.PopupScaler();
		destroying.Start(destroyed.transform);
		destroying.Reverse(true, false);
		Assert.True(destroyed.activeSelf); // destroyed at the frame's end, not put back in the pool

		// Reverse(false) neither despawns nor destroys, so the object stays active.
		var keeping = new Util.PopupScaler();
		keeping.Start(kept.transform);
		keeping.Reverse(false);
		Assert.True(kept.activeSelf);
	}
}
