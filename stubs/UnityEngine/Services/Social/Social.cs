// Stand-in for Unity's UnityEngine.Social (the platform's sign-in and leaderboard): the device user signs in, scores are kept in a local file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		private static readonly LocalUser user = new LocalUser();

		public static ILocalUser localUser { get { return user; } }

		/// <summary>
		/// Scores go to a local file instead of the platform. A score no higher than the stored one
		/// for this user and board is dropped, yet success is still reported.
		/// </summary>
		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			if (!user.authenticated)
			{
				Debug.Log("Social: cannot report a score before sign-in");
				callback?.Invoke(false);
				return;
			}
			var scores = ReadScores();
			var old = scores.FirstOrDefault(s => s.leaderboardID == board && s.userID == user.id);
			if (old == null || old.value < score)
			{
				scores.Remove(old);
				scores.Add(new Score(board, user.id, user.userName, score, DateTime.Now));
				WriteScores(scores);
			}
			Debug.Log("Social: reported " + score + " to " + board);
			callback?.Invoke(true);
		}

		public static void LoadScores(string leaderboardID, Action<IScore[]> callback)
		{
			callback(Ranked(ReadScores().Where(s => s.leaderboardID == leaderboardID)));
		}

		/// <summary>
		/// Logs each board's ranking to the console instead of showing a platform leaderboard UI.
		/// </summary>
		public static void ShowLeaderboardUI()
		{
			foreach (var board in ReadScores().GroupBy(s => s.leaderboardID))
			{
				Debug.Log("Leaderboard " + board.Key + ":");
				foreach (var score in Ranked(board))
					Debug.Log("  " + score.rank + ". " + score.userName + " " + score.formattedValue);
			}
		}

		private static Score[] Ranked(IEnumerable<Score> scores)
		{
			var ranked = scores.OrderByDescending(s => s.value).ToArray();
			for (int i = 0; i < ranked.Length; i++)
				ranked[i].rank = i + 1;
			return ranked;
		}

		private static string ScoresFile()
		{
			return Path.Combine(ServiceFolder.Get("Social"), "scores.txt");
		}

		private static List<Score> ReadScores()
		{
			var scores = new List<Score>();
			if (!File.Exists(ScoresFile()))
				return scores;
			foreach (var line in File.ReadAllLines(ScoresFile()))
			{
				var f = line.Split('\t');
				if (f.Length == 5)
					scores.Add(new Score(f[0], f[1], f[2], long.Parse(f[3], CultureInfo.InvariantCulture), new DateTime(long.Parse(f[4], CultureInfo.InvariantCulture))));
			}
			return scores;
		}

		private static void WriteScores(List<Score> scores)
		{
			File.WriteAllLines(ScoresFile(), scores.Select(s => string.Join("\t", s.leaderboardID, s.userID, s.userName, s.value.ToString(CultureInfo.InvariantCulture), s.date.Ticks.ToString(CultureInfo.InvariantCulture))));
		}
	}
}
