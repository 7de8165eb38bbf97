// Stand-in for GameLift's player-session table: sessions placed by the client API (reserved until the game server accepts
// them) and the sessions each game server reported through its fleet agent pipe.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Backend
{
	public class Sessions
	{
		private class ServerSessions
		{
			public readonly Dictionary<string, DateTime> reserved = new Dictionary<string, DateTime>();
			public readonly HashSet<string> active = new HashSet<string>();
		}

		private readonly Settings settings;
		private readonly Dictionary<int, ServerSessions> byPort = new Dictionary<int, ServerSessions>();

		public Sessions(Settings settings)
		{
			this.settings = settings;
		}

		private ServerSessions Of(int port)
		{
			ServerSessions sessions;
			if (!byPort.TryGetValue(port, out sessions))
				byPort[port] = sessions = new ServerSessions();
			var expired = sessions.reserved.Where(r => (DateTime.Now - r.Value).TotalSeconds > settings.ReservationSeconds).Select(r => r.Key).ToList();
			foreach (var id in expired)
				sessions.reserved.Remove(id);
			return sessions;
		}

		public string Reserve(GameServer server)
		{
			lock (this)
			{
				var sessions = Of(server.Port);
				if (sessions.reserved.Count + sessions.active.Count >= server.MaxPlayers)
					return null;
				string id = "psess-" + Guid.NewGuid().ToString("D");
				sessions.reserved[id] = DateTime.Now;
				return id;
			}
		}

		public string Apply(int port, string command, string argument)
		{
			lock (this)
			{
				var sessions = Of(port);
				switch (command)
				{
					// Accept makes an id active even when this stub never reserved it or its
					// reservation has expired. GameLift instead rejects a player session that is
					// not in the reserved state.
					case "Accept":
						bool placed = sessions.reserved.Remove(argument);
						sessions.active.Add(argument);
						return "Accept " + argument + (placed ? "" : " (not placed by this backend)") + Summary(sessions);
					case "Remove":
						sessions.reserved.Remove(argument);
						return "Remove " + argument + (sessions.active.Remove(argument) ? "" : " (unknown)") + Summary(sessions);
					case "Health":
						return "Health process " + argument + Summary(sessions);
					case "Terminate":
						sessions.reserved.Clear();
						sessions.active.Clear();
						return "Terminate game session" + Summary(sessions);
					default:
						return "Unknown command " + command + ":" + argument;
				}
			}
		}

		private static string Summary(ServerSessions sessions)
		{
			return " [" + sessions.active.Count + " active: " + string.Join(", ", sessions.active.OrderBy(id => id)) + "; " + sessions.reserved.Count + " reserved]";
		}
	}
}
