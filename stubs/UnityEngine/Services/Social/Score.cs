// Stand-in for a leaderboard entry of UnityEngine.Social (IScore), with the name of the user who reported it.
using System;
using System.Globalization;

namespace UnityEngine.SocialPlatforms
{
	internal class Score : IScore
	{
		public string leaderboardID { get; private set; }
		public string userID { get; private set; }
		public string userName { get; private set; }
		public long value { get; private set; }
		public DateTime date { get; private set; }
		public string formattedValue { get { return value.ToString(CultureInfo.InvariantCulture); } }
		public int rank { get; set; }

		public Score(string board, string userId, string name, long value, DateTime date)
		{
			leaderboardID = board;
			userID = userId;
			userName = name;
			this.value = value;
			this.date = date;
		}
	}
}
