// Part of the UNet stand-in: hooks the server and the clients into the player loop (receive in earlyUpdate, SyncVars in lateUpdate).
using System.Linq;

namespace UnityEngine.Networking
{
	internal static class NetworkLoop
	{
		static bool s_Hooked;

		internal static void Ensure()
		{
			if (s_Hooked)
				return;
			s_Hooked = true;
			PlayerLoop.earlyUpdate.Add(EarlyUpdate);
			PlayerLoop.lateUpdate.Add(NetworkServer.SendSyncVarChanges);
		}

		static void EarlyUpdate()
		{
			if (NetworkServer.active)
				NetworkServer.Update();
			foreach (NetworkClient client in NetworkClient.allClients.ToList())
				client.Update();
			if (NetworkManager.singleton != null)
				NetworkManager.singleton.CheckSceneLoaded();
		}
	}
}
