// Replaces the store asset "Smooth Sync" (Noble Whale Studios, UNet edition): Smooth.SmoothSync. The owner (the local
// player on its client, server objects on the server) sends its position and rotation when they change; the server applies
// a player's state and relays it to the other clients through BatchSender; clients glide to the states they receive
// (MessageHandlerOnClient hands them over with addState).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace Smooth
{
	public class SmoothSync : NetworkBehaviour
	{
		private static readonly Dictionary<NetworkInstanceId, SmoothSync> byNetId = new Dictionary<NetworkInstanceId, SmoothSync>();

		public float sendRate = 12f;
		public float positionThreshold = 0.001f;
		public float rotationThreshold = 0.1f;
		public float smoothing = 15f;
		public float snapDistance = 5f;
		/// <summary>
		/// Nothing here reads syncRotation: every state carries the full rotation, and addState
		/// applies it on all three axes.
		/// </summary>
		public SyncMode syncRotation = SyncMode.XYZ;

		[System.NonSerialized] public bool forceStateSend;
		[System.NonSerialized] public bool sendPosition;
		[System.NonSerialized] public bool sendRotation;

		[System.NonSerialized] public bool hasRigdibody;
		[System.NonSerialized] public bool hasRigidbody2D;
		[System.NonSerialized] public Rigidbody rb;
		[System.NonSerialized] public Rigidbody2D rb2D;

		private float lastSendTime = float.MinValue;
		private Vector3 lastSentPosition;
		private Quaternion lastSentRotation;
		private bool hasTarget;
		private Vector3 targetPosition;
		private Quaternion targetRotation;

		internal static SmoothSync Find(NetworkInstanceId id)
		{
			SmoothSync smoothSync;
			return byNetId.TryGetValue(id, out smoothSync) && smoothSync != null ? smoothSync : null;
		}

		private void Awake()
		{
			rb = GetComponent<Rigidbody>();
			rb2D = GetComponent<Rigidbody2D>();
			hasRigdibody = rb != null;
			hasRigidbody2D = rb2D != null;
		}

		public override void OnStartServer()
		{
			byNetId[netId] = this;
			NetworkServer.RegisterHandler(MsgType.SmoothSyncFromOwnerToServer, HandleOwnerToServer);
		}

		public override void OnStartClient()
		{
			byNetId[netId] = this;
		}

		private void OnDestroy()
		{
			if (Find(netId) == this)
				byNetId.Remove(netId);
		}

		public Vector3 getPosition()
		{
			return transform.position;
		}

		public Quaternion getRotation()
		{
			return transform.rotation;
		}

		public Vector3 getScale()
		{
			return transform.localScale;
		}

		private void Update()
		{
			if (hasAuthority)
				SendIfChanged();
			else if (hasTarget && !isServer)
				Glide();
		}

		private void SendIfChanged()
		{
			if (!forceStateSend && Time.time - lastSendTime < 1f / sendRate)
				return;
			bool moved = (transform.position - lastSentPosition).sqrMagnitude > positionThreshold * positionThreshold;
			bool turned = Quaternion.Angle(transform.rotation, lastSentRotation) > rotationThreshold;
			if (!forceStateSend && !moved && !turned)
				return;

			// Both parts go with every state: a batch is written later, with the flags of the last state queued.
			sendPosition = true;
			sendRotation = true;
			forceStateSend = false;
			lastSendTime = Time.time;
			lastSentPosition = transform.position;
			lastSentRotation = transform.rotation;

			var networkState = new NetworkState(this);
			if (isServer)
			{
				foreach (var connection in NetworkServer.connections)
				{
					if (connection != null && connection.isReady)
						BatchSender.instance.AddSmoothState(connection.connectionId, networkState);
				}
			}
			else if (NetworkManager.singleton != null && NetworkManager.singleton.client != null)
			{
				NetworkManager.singleton.client.Send(MsgType.SmoothSyncFromOwnerToServer, networkState);
			}
		}

		/// <summary>
		/// Unlike the asset, which buffers received states and plays them back with a small delay,
		/// this applies each state at once. On the server it snaps, and on a client it snaps only
		/// when the target lies more than snapDistance away (5 units by default); otherwise Update
		/// glides toward it.
		/// </summary>
		public void addState(State state)
		{
			if (!hasTarget)
			{
				targetPosition = transform.position;
				targetRotation = transform.rotation;
				hasTarget = true;
			}
			if (state.serverShouldRelayPosition)
				targetPosition = state.position;
			if (state.serverShouldRelayRotation)
				targetRotation = state.rotation;
			if (isServer || (transform.position - targetPosition).magnitude > snapDistance)
			{
				transform.position = targetPosition;
				transform.rotation = targetRotation;
			}
		}

		private void Glide()
		{
			// With smoothing 15 at 60 frames a second, t = 1 - e^(-0.25), about 0.22, so each
			// frame closes about 22% of the remaining gap whatever the frame rate.
			float t = 1f - Mathf.Exp(-smoothing * Time.deltaTime);
			transform.position = Vector3.Lerp(transform.position, targetPosition, t);
			transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, t);
		}

		private static void HandleOwnerToServer(NetworkMessage netMsg)
		{
			var networkState = netMsg.ReadMessage<NetworkState>();
			var smoothSync = networkState.smoothSync;
			if (smoothSync == null || smoothSync.connectionToClient != netMsg.conn)
				return;
			smoothSync.addState(networkState.state);
			foreach (var connection in NetworkServer.connections)
			{
				if (connection != null && connection.isReady && connection != netMsg.conn)
					BatchSender.instance.AddSmoothState(connection.connectionId, networkState);
			}
		}
	}
}
