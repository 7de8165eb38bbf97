// Replaces the store asset "Smooth Sync" (Noble Whale Studios, UNet edition): Smooth.NetworkState, one object's state on
// the wire: its netId, a flag byte (bit 0 position, bit 1 rotation), the position as three floats and the heading as a ushort.
// NetworkStateList skips the position and rotation of unknown objects itself, so that part must keep this layout.
using UnityEngine;
using UnityEngine.Networking;

namespace Smooth
{
	public class NetworkState : MessageBase
	{
		public SmoothSync smoothSync;
		public State state;

		public NetworkState()
		{
		}

		public NetworkState(SmoothSync smoothSync)
		{
			this.smoothSync = smoothSync;
			state = new State(smoothSync);
			state.serverShouldRelayPosition = smoothSync.sendPosition;
			state.serverShouldRelayRotation = smoothSync.sendRotation;
		}

		public override void Serialize(NetworkWriter writer)
		{
			bool sendPosition = smoothSync.hasAuthority ? smoothSync.sendPosition : state.serverShouldRelayPosition;
			bool sendRotation = (smoothSync.hasAuthority ? smoothSync.sendRotation : state.serverShouldRelayRotation) && smoothSync.syncRotation != SyncMode.NONE;

			writer.Write(smoothSync.netId);
			writer.Write((byte)((sendPosition ? 1 : 0) | (sendRotation ? 2 : 0)));
			if (sendPosition)
			{
				writer.Write(state.position.x);
				writer.Write(state.position.y);
				writer.Write(state.position.z);
			}
			if (sendRotation)
			{
				float heading = ((state.rotation.eulerAngles.y % 360f) + 360f) % 360f;
				writer.Write((ushort)((int)System.Math.Round(heading / 360f * 65536f) & 0xFFFF));
			}
		}

		public override void Deserialize(NetworkReader reader)
		{
			NetworkInstanceId id = reader.ReadNetworkId();
			byte flag = reader.ReadByte();
			smoothSync = SmoothSync.Find(id);
			if (smoothSync == null)
				return;

			state = new State();
			state.serverShouldRelayPosition = (flag & 1) != 0;
			state.serverShouldRelayRotation = (flag & 2) != 0;
			if (state.serverShouldRelayPosition)
				state.position = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
			if (state.serverShouldRelayRotation)
				state.rotation = Quaternion.Euler(0f, reader.ReadUInt16() * 360f / 65536f, 0f);
		}
	}
}
