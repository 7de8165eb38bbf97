// Stand-in for the outside servers' configuration: what settings.json holds (versions, client config, regions and their game servers).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace Backend
{
	public class GameServer
	{
		public string IpAddress;
		public int Port;
		public int MaxPlayers;
	}

	public class Region
	{
		public string Name;
		public GameServer GameServer;
		public GameServer NextVersionGameServer;
	}

	public class Settings
	{
		public string Host;
		public int HttpPort;
		public string AndroidVersion;
		public string IOSVersion;
		public bool Updating;
		public JsonObject Config;
		public int ReservationSeconds;
		public List<Region> Regions = new List<Region>();

		public static Settings Load(string path)
		{
			var json = JsonNode.Parse(File.ReadAllText(path)).AsObject();
			var settings = new Settings
			{
				Host = (string)json["Host"],
				HttpPort = (int)json["HttpPort"],
				AndroidVersion = (string)json["AndroidVersion"],
				IOSVersion = (string)json["IOSVersion"],
				Updating = (bool)json["Updating"],
				Config = json["Config"].AsObject(),
				ReservationSeconds = (int)json["ReservationSeconds"],
			};
			foreach (var region in json["Regions"].AsArray())
			{
				settings.Regions.Add(new Region
				{
					Name = (string)region["Region"],
					GameServer = ServerOf(region["GameServer"]),
					NextVersionGameServer = ServerOf(region["NextVersionGameServer"]),
				});
			}
			return settings;
		}

		private static GameServer ServerOf(JsonNode node)
		{
			if (node == null)
				return null;
			return new GameServer { IpAddress = (string)node["IpAddress"], Port = (int)node["Port"], MaxPlayers = (int)node["MaxPlayers"] };
		}

		public IEnumerable<GameServer> GameServers()
		{
			return Regions.SelectMany(r => new[] { r.GameServer, r.NextVersionGameServer }).Where(s => s != null).GroupBy(s => s.Port).Select(g => g.First());
		}

		public string BaseUrl()
		{
			return "http://" + Host + ":" + HttpPort + "/";
		}

		public string RegionsUrl()
		{
			return BaseUrl() + "regions";
		}

		public string ClientApiUrl(Region region)
		{
			return BaseUrl() + "regions/" + System.Uri.EscapeDataString(region.Name) + "/session";
		}
	}
}
