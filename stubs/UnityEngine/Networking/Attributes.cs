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
}
