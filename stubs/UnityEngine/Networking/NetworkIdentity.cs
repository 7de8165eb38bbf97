// Stand-in for UNet's UnityEngine.Networking.NetworkIdentity: the object's network id and state; keeps what the server last sent of its SyncVars.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Networking
{
	public sealed class NetworkIdentity : MonoBehaviour
	{
		static readonly NetworkWriter s_Temp = new NetworkWriter();

		NetworkBehaviour[] m_Behaviours;
		byte[][][] m_LastSent;
		internal bool isSceneObject;

		public bool serverOnly;

		public NetworkInstanceId netId { get; internal set; }

		public bool isServer { get; internal set; }

		public bool isClient { get; internal set; }

		public bool isLocalPlayer { get; internal set; }

		// As UNet with localPlayerAuthority on player objects: the owning client, else the server.
		public bool hasAuthority { get; internal set; }

		public NetworkConnection connectionToClient { get; internal set; }

		internal NetworkConnection connectionToServer { get; set; }

		internal NetworkBehaviour[] behaviours
		{
			get
			{
				if (m_Behaviours == null)
					m_Behaviours = GetComponents<NetworkBehaviour>();
				return m_Behaviours;
			}
		}

		internal static NetworkIdentity Find(NetworkInstanceId netId)
		{
			Dictionary<NetworkInstanceId, NetworkIdentity> objects = NetworkServer.active ? NetworkServer.objects : ClientScene.objects;
			NetworkIdentity identity;
			if (!netId.IsEmpty() && objects.TryGetValue(netId, out identity) && identity != null)
				return identity;
			return null;
		}

		// As UNet: a server-only scene object is never spawned on a client, so there it stays inactive.
		void Awake()
		{
			if (serverOnly && !NetworkServer.active)
				gameObject.SetActive(false);
		}

		void OnDestroy()
		{
			if (isServer && NetworkServer.active)
				NetworkServer.UnSpawnIdentity(this);
		}

		internal void ResetState()
		{
			netId = new NetworkInstanceId(0);
			isServer = false;
			isClient = false;
			isLocalPlayer = false;
			hasAuthority = false;
			connectionToClient = null;
			connectionToServer = null;
			m_LastSent = null;
		}

		// Server: records every SyncVar as it is sent in the spawn message.
		internal void TakeSnapshot()
		{
			NetworkBehaviour[] list = behaviours;
			m_LastSent = new byte[list.Length][][];
			for (int b = 0; b < list.Length; b++)
			{
				FieldInfo[] fields = NetworkBehaviour.SyncFields(list[b].GetType());
				m_LastSent[b] = new byte[fields.Length][];
				for (int f = 0; f < fields.Length; f++)
					m_LastSent[b][f] = Serialize(list[b], fields[f]).ToArray();
			}
		}

		static NetworkWriter Serialize(NetworkBehaviour behaviour, FieldInfo field)
		{
			s_Temp.SeekZero();
			FieldSerializer.Write(s_Temp, field.FieldType, field.GetValue(behaviour));
			return s_Temp;
		}

		internal void WriteSnapshot(NetworkWriter w)
		{
			foreach (byte[][] fields in m_LastSent)
			{
				foreach (byte[] bytes in fields)
					w.Write(bytes, 0, bytes.Length);
			}
		}

		// Server: an UpdateVars frame with the SyncVars that differ from what was last sent, or null.
		internal NetworkWriter WriteChanges()
		{
			NetworkBehaviour[] list = behaviours;
			List<int> changed = null;
			for (int b = 0; b < list.Length; b++)
			{
				FieldInfo[] fields = NetworkBehaviour.SyncFields(list[b].GetType());
				for (int f = 0; f < fields.Length; f++)
				{
					// UNet marks SyncVars dirty in the weaver's property setters; here a change is
					// found by comparing each field's serialized bytes with what was last sent, so
					// direct field writes count too.
					NetworkWriter current = Serialize(list[b], fields[f]);
					byte[] last = m_LastSent[b][f];
					if (last.Length == current.Length && current.Buffer.AsSpan(0, current.Length).SequenceEqual(last))
						continue;
					m_LastSent[b][f] = current.ToArray();
					if (changed == null)
						changed = new List<int>();
					changed.Add(b << 8 | f);
				}
			}
			if (changed == null)
				return null;
			var w = new NetworkWriter();
			w.StartMessage(MsgType.UpdateVars);
			w.Write(netId);
			// The payload is a count, then a behaviour index byte, a field index byte and the
			// value for each change, not UNet's per-behaviour dirty mask.
			w.WritePackedUInt32((uint)changed.Count);
			foreach (int key in changed)
			{
				byte[] bytes = m_LastSent[key >> 8][key & 0xFF];
				w.Write((byte)(key >> 8));
				w.Write((byte)(key & 0xFF));
				w.Write(bytes, 0, bytes.Length);
			}
			w.FinishMessage();
			return w;
		}

		// Client: the spawn state, set directly without hooks.
		internal void ReadAll(NetworkReader r)
		{
			foreach (NetworkBehaviour behaviour in behaviours)
			{
				foreach (FieldInfo field in NetworkBehaviour.SyncFields(behaviour.GetType()))
					field.SetValue(behaviour, FieldSerializer.Read(r, field.FieldType, field.GetValue(behaviour)));
			}
		}

		// Client: the changed SyncVars; a hook, when there is one, gets the new value instead of the field.
		internal void ReadChanges(NetworkReader r)
		{
			int count = (int)r.ReadPackedUInt32();
			for (int i = 0; i < count; i++)
			{
				NetworkBehaviour behaviour = behaviours[r.ReadByte()];
				FieldInfo field = NetworkBehaviour.SyncFields(behaviour.GetType())[r.ReadByte()];
				object value = FieldSerializer.Read(r, field.FieldType, field.GetValue(behaviour));
				// A SyncList travels whole inside UpdateVars whenever its bytes change, and Read
				// hands it to the existing list, not through UNet's per-operation SyncList
				// messages.
				if (FieldSerializer.SyncListElementType(field.FieldType) != null)
					continue;
				SyncVarAttribute attribute = field.GetCustomAttribute<SyncVarAttribute>();
				MethodInfo hook = attribute == null || string.IsNullOrEmpty(attribute.hook) ? null : NetworkBehaviour.FindMethod(behaviour.GetType(), attribute.hook);
				if (hook != null)
					Invoke(hook, behaviour, new[] { value });
				else
					field.SetValue(behaviour, value);
			}
		}

		internal bool WriteCall(NetworkWriter w, NetworkBehaviour behaviour, string methodName, object[] args)
		{
			MethodInfo method = NetworkBehaviour.FindMethod(behaviour.GetType(), methodName);
			if (method == null)
			{
				Debug.LogError("No method " + methodName + " on " + behaviour.GetType().Name);
				return false;
			}
			if (args == null)
				args = new object[] { null };
			w.Write(netId);
			w.Write((byte)Array.IndexOf(behaviours, behaviour));
			// The method is named by its string and found by reflection on arrival, where UNet
			// sends a hash of the name.
			w.Write(methodName);
			ParameterInfo[] parameters = method.GetParameters();
			for (int i = 0; i < parameters.Length; i++)
			{
				Type type = parameters[i].ParameterType;
				object value = i < args.Length ? FieldSerializer.Convert(args[i], type) : null;
				if (value == null && type.IsValueType)
					value = Activator.CreateInstance(type);
				FieldSerializer.Write(w, type, value);
			}
			return true;
		}

		internal void InvokeCall(NetworkReader r)
		{
			NetworkBehaviour behaviour = behaviours[r.ReadByte()];
			MethodInfo method = NetworkBehaviour.FindMethod(behaviour.GetType(), r.ReadString());
			if (method == null)
				return;
			ParameterInfo[] parameters = method.GetParameters();
			var args = new object[parameters.Length];
			for (int i = 0; i < parameters.Length; i++)
				args[i] = FieldSerializer.Read(r, parameters[i].ParameterType);
			Invoke(method, behaviour, args);
		}

		static void Invoke(MethodInfo method, object target, object[] args)
		{
			try
			{
				method.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException.ToString());
			}
		}

		internal void StartClient()
		{
			foreach (NetworkBehaviour behaviour in behaviours)
			{
				try
				{
					behaviour.OnStartClient();
				}
				catch (Exception e)
				{
					Debug.LogError(e.ToString());
				}
			}
		}

		internal void StartLocalPlayer()
		{
			foreach (NetworkBehaviour behaviour in behaviours)
			{
				try
				{
					behaviour.OnStartLocalPlayer();
				}
				catch (Exception e)
				{
					Debug.LogError(e.ToString());
				}
			}
		}
	}
}
