// Stand-in for Unity's UnityEngine.Debug: writes to standard output and to the -logFile file (plain, no engine).
using System;
using System.IO;

namespace UnityEngine
{
	public class Debug
	{
		private static readonly object gate = new object();
		private static StreamWriter logFile;

		public static bool isDebugBuild { get { return PlayerLoop.HasOption("development"); } }

		internal static void OpenLogFile(string path)
		{
			lock (gate) {
				var stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete);
				logFile = new StreamWriter(stream) { AutoFlush = true };
			}
		}

		// One line to standard output and the log file; the text device prints through here too.
		internal static void Write(string line)
		{
			lock (gate) {
				Console.Out.WriteLine(line);
				Console.Out.Flush();
				logFile?.WriteLine(line);
			}
		}

		private static string Text(object message)
		{
			return message == null ? "Null" : message.ToString();
		}

		public static void Log(object message)
		{
			Write(Text(message));
		}

		/// <summary>
		/// The context object is ignored here, while in Unity it links the console entry to that
		/// object.
		/// </summary>
		public static void Log(object message, Object context)
		{
			Log(message);
		}

		public static void LogFormat(string format, params object[] args)
		{
			Log(string.Format(format, args));
		}

		public static void LogWarning(object message)
		{
			Write("Warning: " + Text(message));
		}

		public static void LogWarning(object message, Object context)
		{
			LogWarning(message);
		}

		public static void LogWarningFormat(string format, params object[] args)
		{
			LogWarning(string.Format(format, args));
		}

		public static void LogError(object message)
		{
			Write("Error: " + Text(message));
		}

		public static void LogError(object message, Object context)
		{
			LogError(message);
		}

		public static void LogErrorFormat(string format, params object[] args)
		{
			LogError(string.Format(format, args));
		}

		public static void LogException(Exception exception)
		{
			Write("Exception: " + exception.GetType().Name + ": " + exception.Message + Environment.NewLine + exception.StackTrace);
		}

		public static void LogException(Exception exception, Object context)
		{
			LogException(exception);
		}
	}
}
