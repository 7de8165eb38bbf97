// Stand-in for the game's outside servers: the regions web API, each region's GameLift client API and the GameLift fleet
// agent's named pipes. Usage: Backend [settings.json]
using System;
using System.IO;
using System.Threading;

namespace Backend
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string path = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "settings.json");
			var settings = Settings.Load(path);
			var sessions = new Sessions(settings);

			foreach (var server in settings.GameServers())
				new FleetAgent(server.Port, sessions).Start();
			new WebApi(settings, sessions).Start();

			Console.WriteLine("Backend: regions at " + settings.RegionsUrl());
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}
