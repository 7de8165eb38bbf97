// Stand-in for the platform's signed-in local user behind UnityEngine.Social: the device user (Environment.UserName).
using System;

namespace UnityEngine.SocialPlatforms
{
	internal class LocalUser : ILocalUser
	{
		public bool authenticated { get; private set; }
		public string userName { get { return authenticated ? Environment.UserName : string.Empty; } }
		public string id { get { return authenticated ? "local-" + Environment.UserName : string.Empty; } }

		public void Authenticate(Action<bool> callback)
		{
			authenticated = true;
			Debug.Log("Social: signed in as " + userName);
			callback?.Invoke(true);
		}
	}
}
