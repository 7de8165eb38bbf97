// Stand-in for UNet's attributes (UnityEngine.Networking): SyncVar, Command, ClientRpc and the plain markers.
using System;

namespace UnityEngine.Networking
{
	[AttributeUsage(AttributeTargets.Field)]
	public class SyncVarAttribute : Attribute
	{
		public string hook;
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class CommandAttribute : Attribute
	{
		public int channel = 0;
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class ClientRpcAttribute : Attribute
	{
		public int channel = 0;
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class ServerAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Method)]
	public class ClientAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Method)]
	public class ServerCallbackAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Method)]
	public class ClientCallbackAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public class NetworkSettingsAttribute : Attribute
	{
		public int channel = 0;
		public float sendInterval = 0.1f;
	}
}
