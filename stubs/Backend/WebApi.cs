// Stand-in for the regions web API (POST /regions: versions, Updating, Config and the regions) and each region's GameLift
// client API (POST /regions/<name>/session: places a player session on the region's game server).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace Backend
{
	public class WebApi
	{
		private readonly Settings settings;
		private readonly Sessions sessions;
		private readonly HttpListener listener = new HttpListener();

		public WebApi(Settings settings, Sessions sessions)
		{
			this.settings = settings;
			this.sessions = sessions;
			listener.Prefixes.Add(settings.BaseUrl());
		}

		public void Start()
		{
			listener.Start();
			Task.Run(Listen);
		}

		private async Task Listen()
		{
			while (true)
			{
				var context = await listener.GetContextAsync();
				_ = Task.Run(() => Serve(context));
			}
		}

		private void Serve(HttpListenerContext context)
		{
			string body;
			using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
				body = reader.ReadToEnd();
			string path = context.Request.Url.AbsolutePath.Trim('/');

			JsonObject reply;
			try
			{
				reply = Answer(path, body.Trim().Length > 0 ? JsonNode.Parse(body) as JsonObject : new JsonObject());
			}
			catch (System.Text.Json.JsonException e)
			{
				reply = Error("BadRequest", e.Message);
			}
			Console.WriteLine("Web " + context.Request.HttpMethod + " /" + path + " " + body + " -> " + reply.ToJsonString());

			byte[] bytes = Encoding.UTF8.GetBytes(reply.ToJsonString());
			context.Response.ContentType = "application/json";
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}

		private JsonObject Answer(string path, JsonObject request)
		{
			var parts = path.Split('/');
			if (path == "regions")
				return RegionList();
			if (parts.Length == 3 && parts[0] == "regions" && parts[2] == "session")
				return PlaceSession(Uri.UnescapeDataString(parts[1]), request);
			return Error("NotFound", "No API at /" + path);
		}

		private JsonObject RegionList()
		{
			var regions = new JsonArray();
			foreach (var region in settings.Regions)
				regions.Add(new JsonObject { ["Region"] = region.Name, ["EndPoint"] = settings.Host, ["ClientAPI"] = settings.ClientApiUrl(region) });
			return new JsonObject
			{
				["Type"] = "GetRegions",
				["AndroidVersion"] = settings.AndroidVersion,
				["IOSVersion"] = settings.IOSVersion,
				["Updating"] = settings.Updating,
				["Config"] = settings.Config.DeepClone(),
				["Regions"] = regions,
			};
		}

		private JsonObject PlaceSession(string regionName, JsonObject request)
		{
			var region = settings.Regions.Find(r => r.Name == regionName);
			string asked = (string)request?["Region"];
			if (region == null || asked != regionName)
				return Error("UnknownRegion", "Region " + (asked ?? "(none)") + " is not served at /regions/" + regionName + "/session");

			bool nextVersion = (string)request["NextVersion"] == "true";
			var server = nextVersion ? region.NextVersionGameServer : region.GameServer;
			if (server == null)
				return Error("NoGameServer", "Region " + regionName + " has no " + (nextVersion ? "next-version " : "") + "game server");
			if (!IsRunning(server))
				return Error("GameServerNotRunning", "No game server answers on " + server.IpAddress + ":" + server.Port);

			string playerSessionId = sessions.Reserve(server);
			if (playerSessionId == null)
				return Error("GameSessionFull", "The game session on " + server.IpAddress + ":" + server.Port + " is full (" + server.MaxPlayers + " players)");

			return new JsonObject
			{
				["Type"] = "GameLiftClient",
				["IpAddress"] = server.IpAddress,
				["Port"] = server.Port,
				["PlayerSessionId"] = playerSessionId,
			};
		}

		private static bool IsRunning(GameServer server)
		{
			try
			{
				using (var client = new TcpClient())
					return client.ConnectAsync(server.IpAddress, server.Port).Wait(2000) && client.Connected;
			}
			catch (AggregateException)
			{
				return false;
			}
			catch (SocketException)
			{
				return false;
			}
		}

		private static JsonObject Error(string type, string message)
		{
			return new JsonObject { ["Type"] = type, ["Error"] = message };
		}
	}
}
