/*
 * Gathers fixed strings used across the game, such as Resources prefab names, PlayerPrefs keys,
 * tags, SendMessage method names, child object names and display texts, and adds one lookup for
 * localized text. GetUserString loads a JSON table from Resources on its first call and keeps it
 * in a static field for the rest of the run. Each call still reads the current language from
 * PlayerPrefs, so a language change applies to the next lookup without reloading the table. When
 * the table has no entry for a key, or no entry for the current language, the key itself is
 * returned as the text.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public static class StringConstants
{
	// Resources paths
	public const string UiAdsReward = "UiAdsReward";
	public const string UiAnimalChoice = "UiAnimalChoice";
	public const string UiChat = "UiChat";
	public const string UiChatButtons = "UiChatButtons";
	public const string UiCircleMarker = "UiCircleMarker";
	public const string UiDimmed = "UiDimmed";
	public const string UiFlockChoice = "UiFlockChoice";
	public const string UiFlockListItem = "UiFlockListItem";
	public const string UiFlockMake = "UiFlockMake";
	public const string UiGameOver = "UiGameOver";
	public const string UiKillLog = "UiKillLog";
	public const string UiLeaderBoard = "UiLeaderBoard";
	public const string UiLevelJump = "UiLevelJump";
	public const string UiLogin = "UiLogin";
	public const string UiMemberStatus = "UiMemberStatus";
	public const string UiMessageBox = "UiMessageBox";
	public const string UiMinimapArrow = "UiMinimapArrow";
	public const string UiMinimapPing = "UiMinimapPing";
	public const string UiNpcFlockMarker = "UiNpcFlockMarker";
	public const string UiOptions = "UiOptions";
	public const string UiPasswordChecker = "UiPasswordChecker";
	public const string UiPingArrow = "UiPingArrow";
	public const string UiPingMarker = "UiPingMarker";
	public const string UiProgress = "UiProgress";
	public const string UiScoreAddText = "UiScoreAddText";
	public const string UiSkillChoice = "UiSkillChoice";
	public const string UiSquareMarker = "UiSquareMarker";
	public const string UiStore = "UiStore";
	public const string UiTip = "UiTip";
	public const string UiUpdateBox = "UiUpdateBox";
	public const string NpcFlock = "NpcFlock";

	// Skin icon sprites, by skin index
	public static string[] TigerSkinPath = { "SkinIcons/Tiger0", "SkinIcons/Tiger1", "SkinIcons/Tiger2", "SkinIcons/Tiger3" };
	/// <summary>
	/// Each skin path array holds four entries, so an index above 3 throws
	/// IndexOutOfRangeException.
	/// </summary>
	public static string[] WolfSkinPath = { "SkinIcons/Wolf0", "SkinIcons/Wolf1", "SkinIcons/Wolf2", "SkinIcons/Wolf3" };
	public static string[] BearSkinPath = { "SkinIcons/Bear0", "SkinIcons/Bear1", "SkinIcons/Bear2", "SkinIcons/Bear3" };

	// PlayerPrefs keys
	public const string BGM = "BGM";
	public const string SoundEffect = "SoundEffect";
	public const string SoundVolume = "SoundVolume";
	public const string GraphicsQuality = "GraphicsQuality";
	public const string Language = "Language";
	public const string IsFixedJoyStick = "IsFixedJoyStick";
	public const string GameGuide = "GameGuide";
	public const string GameTip = "GameTip";
	public const string ExecutionCount = "ExecutionCount";
	public const string LastLevel = "LastLevel";
	public const string NeedLevelDown = "NeedLevelDown";
	public const string TotalKillPoint = "TotalKillPoint";
	public const string UnlockSkins = "UnlockSkins";
	public const string UnlockSkills = "UnlockSkills";
	public const string SkinTicket = "SkinTicket";
	public const string SkillTicket = "SkillTicket";
	public const string SlotSkills = "SlotSkills";

	// Tags
	public const string DefenceFlockArea = "DefenceFlockArea";
	public const string AttackFlockArea = "AttackFlockArea";

	// SendMessage method names
	public const string OnDashButtonDown = "OnDashButtonDown";
	public const string OnDashButtonUp = "OnDashButtonUp";
	public const string OnAttackButtonDown = "OnAttackButtonDown";
	public const string OnJumpButtonDown = "OnJumpButtonDown";
	public const string OnActionButtonDown = "OnActionButtonDown";
	public const string OnActionButtonUp = "OnActionButtonUp";
	public const string OnHidePingMarker = "OnHidePingMarker";
	public const string OnSetAnimatorParamInt = "OnSetAnimatorParamInt";

	// Child names
	public const string Label = "Label";
	public const string Icon = "Icon";
	public const string Hud = "Hud";
	public const string PlayerHud = "PlayerHud";
	public const string NpcHud = "NpcHud";
	public const string PingPosition = "PingPosition";

	// XML element names
	public const string HierarchyScaleInfo = "HierarchyScaleInfo";
	public const string Scale = "Scale";

	// Option toggle labels
	public const string High = "High";
	public const string Medium = "Medium";
	public const string Low = "Low";
	public const string English = "English";
	/// <summary>
	/// These language labels are written in their own scripts, so this source file has to stay in
	/// an encoding the compiler reads correctly, such as UTF-8, or the labels will be garbled.
	/// </summary>
	public const string Korean = "한국어";
	public const string Japanese = "日本語";
	public const string Chinese = "中文";
	public const string Fixed = "Fixed";
	public const string Flexible = "Flexible";

	// Texts and formats
	public const string ScoreFormat = "#,##0";
	public const string Sharp = "#";
	public const string Lv = "Lv.";
	public const string Space = " ";
	public const string Slash = "/";
	public const string SpacePlus = " +";
	public const string Kg = "kg";
	public const string G = "g";
	/// <summary>
	/// PlayerCount, FlockCount and Ping already carry their own spaces so they can be joined
	/// directly, for example "Players " + 12 + "   Flocks " + 3 + "   Ping " + 40 + "ms" gives
	/// "Players 12   Flocks 3   Ping 40ms".
	/// </summary>
	public const string PlayerCount = "Players ";
	public const string FlockCount = "   Flocks ";
	public const string Ping = "   Ping ";
	public const string Ms = "ms";
	public const string ScoreLevelText = "Level";
	public const string ScoreSurvivalText = "Survival";
	public const string ScoreNpcKillText = "Hunting";
	public const string ScorePlayerKillText = "Player Kill";
	public const string KillPointUpText = "Kill Point +";

	// UltimateTextDamage key type
	public const string KillPointKey = "KillPoint";

	/// <summary>
	/// Keyed first by text key, then by language name as produced by Language.ToString(); stays
	/// null until the first successful load in GetUserString and is never reloaded after that.
	/// </summary>
	private static Dictionary<string, Dictionary<string, string>> userStrings;

	/// <summary>
	/// With English stored and a table entry {"Play": {"English": "Start"}}, GetUserString("Play")
	/// returns "Start", while "Quit", which has no entry, returns "Quit".
	/// </summary>
	public static string GetUserString(string key)
	{
		if (userStrings == null)
		{
			// Resources.Load gives null when no TextAsset named Localization exists under a
			// Resources folder, and reading table.text then throws NullReferenceException;
			// userStrings stays null, so the next call tries the load again.
			TextAsset table = Resources.Load<TextAsset>("Localization");
			// The JSON must be an object of objects of strings, such as {"key": {"English":
			// "text"}}; if deserialization throws, the field stays null and the next call retries.
			userStrings = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(table.text);
		}

		// global:: is needed because the constant Language in this class hides the Language enum
		// type. The stored int is cast to that enum and turned into its member name, which must
		// match the table's inner keys exactly. An int that has no enum member turns into its
		// digits, for example "7", so the lookup misses and the key is returned. English is used
		// when nothing is stored.
		string language = ((global::Language)PlayerPrefs.GetInt(Language, (int)global::Language.English)).ToString();
		Dictionary<string, string> texts;
		string text;
		// Both lookups must succeed; TryGetValue throws ArgumentNullException for a null key, so
		// key must not be null.
		if (userStrings.TryGetValue(key, out texts) && texts.TryGetValue(language, out text))
		{
			return text;
		}
		return key;
	}
}
