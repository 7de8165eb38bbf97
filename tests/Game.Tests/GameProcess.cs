using System.Collections.Concurrent;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;

namespace Game.Tests;

// A player process (examples/Player) or the backend stand-in, fed lines on stdin, read line by line.
public sealed class GameProcess : IDisposable
{
	public static readonly string Root = FindRoot();
	static readonly string Config = new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;

	readonly Process process;
	readonly BlockingCollection<string> lines = new();
	readonly List<string> seen = new();
	public string Prefs { get; private init; }

	GameProcess(string dll, string args, string env = null)
	{
		var info = new ProcessStartInfo("dotnet", "\"" + dll + "\" " + args) {
			RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
			WorkingDirectory = Path.GetDirectoryName(dll),
		};
		if (env != null)
			info.Environment[env.Split('=')[0]] = env.Split('=', 2)[1];
		process = Process.Start(info);
		process.OutputDataReceived += (_, e) => { if (e.Data != null) lines.Add(e.Data); };
		process.ErrorDataReceived += (_, e) => { if (e.Data != null) lines.Add(e.Data); };
		process.BeginOutputReadLine();
		process.BeginErrorReadLine();
	}

	static readonly string PlayerDll = Path.Combine(Root, "examples/Player/bin", Config, "net10.0/Player.dll");

	public static GameProcess Server(int port) => new(PlayerDll, "-server -port " + port);

	// A client with its own PlayerPrefs folder (Prefs); env is one NAME=VALUE for the process.
	public static GameProcess Client(string args = "-development", string env = null)
	{
		var prefs = Directory.CreateTempSubdirectory("prefs").FullName;
		return new GameProcess(PlayerDll, args + " -prefs " + prefs, env) { Prefs = prefs };
	}

	public static GameProcess Backend(string settings) =>
		new(Path.Combine(Root, "stubs/Backend/bin", Config, "net10.0/Backend.dll"), "\"" + settings + "\"");

	public static int FreePort()
	{
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	public void Send(params string[] input)
	{
		foreach (var line in input)
			process.StandardInput.WriteLine(line);
		process.StandardInput.Flush();
	}

	// Waits for a line containing the text; returns it, or fails with what was printed.
	public string Expect(string text, int seconds = 30)
	{
		var end = DateTime.Now.AddSeconds(seconds);
		foreach (var line in seen)
			if (line.Contains(text)) { seen.Remove(line); return line; }
		while (DateTime.Now < end) {
			if (!lines.TryTake(out var line, 100))
				continue;
			if (line.Contains(text))
				return line;
			seen.Add(line);
		}
		throw new Xunit.Sdk.XunitException("no line with \"" + text + "\" in:\n" + string.Join("\n", seen.TakeLast(60)));
	}

	// Prints the screen and returns its lines: "path | ..." lines, and the bare path of an object that shows no text and
	// cannot be clicked (a button that is not interactable); object names under a canvas have no spaces.
	public List<string> Screen()
	{
		Send("screen");
		var result = new List<string>();
		var end = DateTime.Now.AddSeconds(20);
		while (DateTime.Now < end && lines.TryTake(out var line, 20000)) {
			if (line == "--")
				return result;
			if (line.Contains(" | ") || line.Contains('/') && !line.Contains(' ') && !line.Contains(':'))
				result.Add(line);
			else
				seen.Add(line);
		}
		throw new Xunit.Sdk.XunitException("no screen in:\n" + string.Join("\n", seen.TakeLast(60)));
	}

	// Prints the screen until done holds or the seconds pass; returns the last screen.
	public List<string> ScreenUntil(Func<List<string>, bool> done, int seconds = 15)
	{
		var end = DateTime.Now.AddSeconds(seconds);
		var screen = Screen();
		while (!done(screen) && DateTime.Now < end) {
			Thread.Sleep(300);
			screen = Screen();
		}
		return screen;
	}

	public void Dispose()
	{
		try {
			if (!process.HasExited)
				process.Kill(true);
		}
		catch (InvalidOperationException) { }
		process.Dispose();
	}

	// A client started on an existing PlayerPrefs folder: a later start of the same phone.
	public static GameProcess ClientIn(string prefs, string args = "-development", string env = null) =>
		new(PlayerDll, args + " -prefs " + prefs, env) { Prefs = prefs };

	// A new PlayerPrefs folder whose prefs.json holds the JSON, as left by earlier runs.
	public static string NewPrefs(string json)
	{
		var prefs = Directory.CreateTempSubdirectory("prefs").FullName;
		File.WriteAllText(Path.Combine(prefs, "prefs.json"), json);
		return prefs;
	}

	// Quits (the player saves its PlayerPrefs) and returns the saved prefs.json.
	public Newtonsoft.Json.Linq.JObject QuitAndReadPrefs()
	{
		Send("quit");
		process.WaitForExit(20000);
		return Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Path.Combine(Prefs, "prefs.json")));
	}

	// A copy of the player build whose MainMenu scene points its development client at the port (the build's server
	// setting), made once per port; returns its folder.
	public static string BuildFor(int port)
	{
		var dir = Path.Combine(Path.GetTempPath(), "player-" + Environment.ProcessId + "-" + port);
		if (!Directory.Exists(dir)) {
			foreach (var file in Directory.GetFiles(Path.GetDirectoryName(PlayerDll), "*", SearchOption.AllDirectories)) {
				var copy = Path.Combine(dir, Path.GetRelativePath(Path.GetDirectoryName(PlayerDll), file));
				Directory.CreateDirectory(Path.GetDirectoryName(copy));
				File.Copy(file, copy);
			}
			var scene = Path.Combine(dir, "Scenes/MainMenu.json");
			File.WriteAllText(scene, File.ReadAllText(scene).Replace("\"networkPort\":7777", "\"networkPort\":" + port));
		}
		return dir;
	}

	// A development client of the build pointed at the port.
	public static GameProcess ClientOf(int port, string args = "-development", string env = null) =>
		ClientOfIn(port, Directory.CreateTempSubdirectory("prefs").FullName, args, env);

	static string FindRoot()
	{
		var dir = new DirectoryInfo(AppContext.BaseDirectory);
		while (!File.Exists(Path.Combine(dir.FullName, "Game.sln")))
			dir = dir.Parent;
		return dir.FullName;
	}

	// As ClientOf, started on an existing PlayerPrefs folder.
	public static GameProcess ClientOfIn(int port, string prefs, string args = "-development", string env = null) =>
		new(Path.Combine(BuildFor(port), "Player.dll"), args + " -prefs " + prefs, env) { Prefs = prefs };

	// A shell script run as root in a network namespace of its own with only loopback up (unshare -n), where the fixed
	// ports of the scenes (7777, 8750) are free and no global IPv6 address is seen; $PLAYER and $BACKEND are the two
	// programs' dlls. A script that ends in `exec dotnet $PLAYER ...` makes that player this process (Id).
	public static GameProcess Isolated(string script) => new(script);

	GameProcess(string script)
	{
		var info = new ProcessStartInfo("unshare") {
			RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
			WorkingDirectory = Path.GetDirectoryName(PlayerDll),
		};
		foreach (var arg in new[] { "-n", "sh", "-c", "ip link set lo up; " + script })
			info.ArgumentList.Add(arg);
		info.Environment["PLAYER"] = PlayerDll;
		info.Environment["BACKEND"] = Path.Combine(Root, "stubs/Backend/bin", Config, "net10.0/Backend.dll");
		Prefs = Directory.CreateTempSubdirectory("prefs").FullName;
		info.Environment["PREFS"] = Prefs;
		process = Process.Start(info);
		process.OutputDataReceived += (_, e) => { if (e.Data != null) lines.Add(e.Data); };
		process.ErrorDataReceived += (_, e) => { if (e.Data != null) lines.Add(e.Data); };
		process.BeginOutputReadLine();
		process.BeginErrorReadLine();
	}

	public int Id => process.Id;

	// A dedicated server with more player options, e.g. -development.
	public static GameProcess ServerWith(int port, string args) => new(PlayerDll, "-server -port " + port + " " + args);
}
