using System;
using System.IO.Pipes;
using System.Text;

namespace Microsoft.Win32
{
	// A client end of the named pipe of this machine that the fleet agent listens on.
	public class NamedPipe : IDisposable
	{
		private NamedPipeClientStream stream;

		private NamedPipe(NamedPipeClientStream stream_)
		{
			stream = stream_;
		}

		/// <summary>
		/// Tries once to connect and gives null when no server end is there.
		/// </summary>
		public static NamedPipe CreateClient(string name, PipeDirection direction)
		{
			var stream = new NamedPipeClientStream(".", name, (System.IO.Pipes.PipeDirection)direction);
			try
			{
				stream.Connect(0);
			}
			catch (TimeoutException)
			{
				stream.Dispose();
				return null;
			}
			return new NamedPipe(stream);
		}

		public bool IsConnected
		{
			get { return stream.IsConnected; }
		}

		// One line of UTF-8 text.
		public void WriteString(string text)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(text + "\n");
			stream.Write(bytes, 0, bytes.Length);
		}

		// Only Windows pipes can wait until the reader has read everything; elsewhere the bytes are flushed to it.
		public void WaitForPipeDrain()
		{
			if (OperatingSystem.IsWindows())
				stream.WaitForPipeDrain();
			else
				stream.Flush();
		}

		public void Dispose()
		{
			stream.Dispose();
		}
	}
}
