// Stand-in for Unity's UnityEngine.SocialPlatforms interfaces IUserProfile, ILocalUser and IScore.
using System;

namespace UnityEngine.SocialPlatforms
{
	/// <summary>
	/// Unity's profile also has isFriend, state and image, which are absent here.
	/// </summary>
	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface IScore
	{
		string leaderboardID { get; }
		string userID { get; }
		long value { get; }
		DateTime date { get; }
		string formattedValue { get; }
		int rank { get; }
	}
}
