// Stand-in for the GameLift fleet agent beside a game server: a named pipe named by the server's port (as
// src/GameLiftPipeClient.cs connects); connections are served in turn, each carrying "Command:argument" lines (Accept, Remove, Health, Terminate).
using System;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading.Tasks;

namespace Backend
{
	public class FleetAgent
	{
		private readonly int port;
		private readonly Sessions sessions;

		public FleetAgent(int port, Sessions sessions)
		{
			this.port = port;
			this.sessions = sessions;
		}

		public void Start()
		{
			Task.Run(Listen);
			Console.WriteLine("Backend: fleet agent pipe " + port);
		}

		private async Task Listen()
		{
			var next = NewPipe();
			while (true)
			{
				var pipe = next;
				await pipe.WaitForConnectionAsync();
				// A waiting instance keeps the pipe open while this connection is served.
				next = NewPipe();
				await Serve(pipe);
			}
		}

		private NamedPipeServerStream NewPipe()
		{
			return new NamedPipeServerStream(port.ToString(), PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
		}

		private async Task Serve(NamedPipeServerStream pipe)
		{
			try
			{
				using (pipe)
				using (var reader = new StreamReader(pipe, Encoding.UTF8))
				{
					string text = await reader.ReadToEndAsync();
					foreach (var raw in text.Split('\n'))
					{
						string line = raw.Trim('\0', '\r', ' ', '\t');
						if (line.Length == 0)
							continue;
						int colon = line.IndexOf(':');
						string command = colon < 0 ? line : line.Substring(0, colon);
						string argument = colon < 0 ? string.Empty : line.Substring(colon + 1);
						Console.WriteLine("Agent " + port + ": " + sessions.Apply(port, command, argument));
					}
				}
			}
			catch (IOException e)
			{
				Console.WriteLine("Agent " + port + ": " + e.Message);
			}
		}
	}
}
