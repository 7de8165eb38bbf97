// Stand-in for UNet's UnityEngine.Networking.NetworkBehaviour, with SendCommandByName/SendRpcByName in place of the weaver's CallCmd/CallRpc code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Networking
{
	public class NetworkBehaviour : MonoBehaviour
	{
		static readonly Dictionary<Type, FieldInfo[]> s_SyncFields = new Dictionary<Type, FieldInfo[]>();
		static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();

		NetworkIdentity m_MyView;

		NetworkIdentity myView
		{
			get
			{
				if (m_MyView == null)
					m_MyView = GetComponent<NetworkIdentity>();
				return m_MyView;
			}
		}

		public bool isServer { get { return myView != null && myView.isServer; } }

		public bool isClient { get { return myView != null && myView.isClient; } }

		public bool isLocalPlayer { get { return myView != null && myView.isLocalPlayer; } }

		public bool hasAuthority { get { return myView != null && myView.hasAuthority; } }

		public NetworkInstanceId netId { get { return myView == null ? NetworkInstanceId.Invalid : myView.netId; } }

		public NetworkConnection connectionToClient { get { return myView == null ? null : myView.connectionToClient; } }


		public virtual void OnStartServer()
		{
		}

		public virtual void OnStartClient()
		{
		}

		public virtual void OnStartLocalPlayer()
		{
		}

		// The owning client asks the server to run cmdName on the server's copy of this object.
		protected void SendCommandByName(string cmdName, params object[] args)
		{
			NetworkIdentity identity = myView;
			if (identity == null || !identity.isClient || identity.connectionToServer == null)
			{
				Debug.LogError("Command function " + cmdName + " called on server.");
				return;
			}
			if (!identity.hasAuthority)
			{
				Debug.LogWarning("Trying to send command for object without authority.");
				return;
			}
			// Unlike UNet, the command goes by its method name rather than a hash, and it always
			// goes out on channel 0 whatever its attribute says.
			var w = new NetworkWriter();
			w.StartMessage(MsgType.Command);
			if (!identity.WriteCall(w, this, cmdName, args))
				return;
			w.FinishMessage();
			identity.connectionToServer.SendWriter(w, 0);
		}

		// The server runs rpcName on every ready client's copy of this object.
		protected void SendRpcByName(string rpcName, params object[] args)
		{
			NetworkIdentity identity = myView;
			if (identity == null || !identity.isServer)
			{
				Debug.LogError("RPC Function " + rpcName + " called on client.");
				return;
			}
			var w = new NetworkWriter();
			w.StartMessage(MsgType.Rpc);
			if (!identity.WriteCall(w, this, rpcName, args))
				return;
			w.FinishMessage();
			NetworkServer.SendWriterToReady(w);
		}

		// [SyncVar] fields and SyncList fields of any visibility, base classes first, each in declaration order.
		internal static FieldInfo[] SyncFields(Type type)
		{
			FieldInfo[] fields;
			if (s_SyncFields.TryGetValue(type, out fields))
				return fields;
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(NetworkBehaviour); t = t.BaseType)
			{
				list.InsertRange(0, t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly)
					.Where(f => f.IsDefined(typeof(SyncVarAttribute), false) || FieldSerializer.SyncListElementType(f.FieldType) != null)
					.OrderBy(f => f.MetadataToken));
			}
			fields = list.ToArray();
			s_SyncFields[type] = fields;
			return fields;
		}

		internal static MethodInfo FindMethod(Type type, string name)
		{
			MethodInfo method;
			if (s_Methods.TryGetValue((type, name), out method))
				return method;
			for (Type t = type; t != null && method == null; t = t.BaseType)
				method = t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly).FirstOrDefault(m => m.Name == name);
			s_Methods[(type, name)] = method;
			return method;
		}
	}
}
