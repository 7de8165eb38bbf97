// Stand-in for Unity's UnityEngine.SystemInfo (this machine's values, plain).
using System;

namespace UnityEngine
{
	public sealed class SystemInfo
	{
		public static string deviceName { get { return Environment.MachineName; } }

		public static string deviceModel { get { return "PC"; } }

		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
	}
}
