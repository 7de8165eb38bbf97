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

	// Prints the screen and returns its lines.
	public List<string> Screen()
	{
		Send("screen");
		var result = new List<string>();
		var end = DateTime.Now.AddSeconds(20);
		while (DateTime.Now < end && lines.TryTake(out var line, 20000)) {
			if (line == "--")
				return result;
			if (line.Contains(" | "))
				result.Add(line);
			else
				seen.Add(line);
		}
		throw new Xunit.Sdk.XunitException("no screen in:\n" + string.Join("\n", seen.TakeLast(60)));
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

	static string FindRoot()
	{
		var dir = new DirectoryInfo(AppContext.BaseDirectory);
		while (!File.Exists(Path.Combine(dir.FullName, "Game.sln")))
			dir = dir.Parent;
		return dir.FullName;
	}
}
