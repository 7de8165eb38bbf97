using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

// Sign-in, leaderboard and cloud save of the phone's game service.
public static class SocialModule
{
	private const string leaderboardId = "score";

	// Social.Active is the platform's own service: there is nothing to set up.
	public static void Init()
	{
	}

	public static void Login(Action<bool> callback)
	{
		Social.localUser.Authenticate(callback);
	}

	public static bool IsLogined()
	{
		return Social.localUser.authenticated;
	}

	public static string GetUserName()
	{
		return Social.localUser.userName;
	}

	// Empty when nobody is signed in.
	public static string GetUserId()
	{
		return IsLogined() ? Social.localUser.id : string.Empty;
	}

	public static void ReportScore(int score)
	{
		Social.ReportScore(score, leaderboardId, success => { });
	}

	// Signs in first when needed.
	public static void ShowLeaderboardUI()
	{
		if (IsLogined())
		{
			Social.ShowLeaderboardUI();
			return;
		}

		Login(success =>
		{
			if (success)
				Social.ShowLeaderboardUI();
		});
	}

	public static void SaveToCloud(string key, string data)
	{
		CloudSave.Save(key, data);
	}

	public static void LoadFromCloud(string key, Action<string> callback)
	{
		CloudSave.Load(key, callback);
	}
}
