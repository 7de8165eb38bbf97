/*
 * Keeps an Animator in step across UNet. The owner polls its parameters every sendInterval and
 * sends only the ones changed since its last send; SetTrigger sends triggers at once. A client
 * sends to the server, and the server's static handlers apply each message and pass it to every
 * other ready client through BatchSender. Receivers apply messages through the Handle methods, and
 * sentValues records, per animator, what was last sent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

// UNet's NetworkAnimator, with what the server sends its clients batched by BatchSender.
// The animator's owner sends: a player's own client for its player, the server for the objects no client owns.
public class MyNetworkAnimator : NetworkBehaviour
{
	/// <summary>
	/// Seconds between parameter polls, so each animator sends at most ten parameter messages a
	/// second.
	/// </summary>
	const float sendInterval = 0.1f;

	Animator animator;
	NetworkIdentity identity;
	float lastSendTime;
	/// <summary>
	/// Last sent value per parameter name hash. Bools are stored as 0 or 1, so every type compares
	/// as a float.
	/// </summary>
	Dictionary<int, float> sentValues = new Dictionary<int, float>();

	void Awake()
	{
		animator = GetComponent<Animator>();
		identity = GetComponent<NetworkIdentity>();
	}

	bool IsOwner()
	{
		// On the server, the owner is an object that no client connection owns; on a client, the
		// owner is the local player.
		return isServer ? identity.connectionToClient == null : isLocalPlayer;
	}

	void Update()
	{
		if (!IsOwner() || Time.time - lastSendTime < sendInterval)
			return;
		lastSendTime = Time.time;

		AnimationParametersMessage message = ChangedParameters();
		if (message == null)
			return;

		// The server queues the message for every client; passing null leaves none out.
		if (isServer)
			AddForClients(null, connId => BatchSender.instance.AddAnimationParamMessage(connId, message));
		else
			MyNetworkManager.instance.client.Send(MsgType.AnimationParameters, message);
	}

	public void SetTrigger(int hash)
	{
		// The trigger fires here first. A client that is neither the server nor the local player
		// fires it only locally.
		animator.SetTrigger(hash);

		var message = new AnimationTriggerMessage() { animal = gameObject, hash = hash };
		if (isServer)
			AddForClients(null, connId => BatchSender.instance.AddAnimationTriggerMessage(connId, message));
		else if (isLocalPlayer)
			MyNetworkManager.instance.client.Send(MsgType.AnimationTrigger, message);
	}

	// Triggers are not parameters here: SetTrigger sends them.
	AnimationParametersMessage ChangedParameters()
	{
		var bools = new List<int>();
		var ints = new List<int>();
		var floats = new List<int>();
		foreach (AnimatorControllerParameter parameter in animator.parameters)
		{
			int hash = parameter.nameHash;
			float value;
			List<int> changed;
			switch (parameter.type)
			{
			case AnimatorControllerParameterType.Bool:
				value = animator.GetBool(hash) ? 1f : 0f;
				changed = bools;
				break;
			case AnimatorControllerParameterType.Int:
				value = animator.GetInteger(hash);
				changed = ints;
				break;
			case AnimatorControllerParameterType.Float:
				value = animator.GetFloat(hash);
				changed = floats;
				break;
			default:
				continue;
			}

			float sent;
			// A parameter is sent the first time it is seen, then only when its value differs. A
			// float that stays at 0.5 is skipped; one that moves to 0.7 is sent, and 0.7 is
			// recorded.
			if (sentValues.TryGetValue(hash, out sent) && sent == value)
				continue;
			sentValues[hash] = value;
			changed.Add(hash);
		}

		if (bools.Count + ints.Count + floats.Count == 0)
			return null;

		// Values are read from the animator again in the same frame, so they match what sentValues
		// just recorded.
		return new AnimationParametersMessage()
		{
			animal = gameObject,
			boolHashes = bools.ToArray(),
			boolValues = bools.ConvertAll(hash => animator.GetBool(hash)).ToArray(),
			intHashes = ints.ToArray(),
			intValues = ints.ConvertAll(hash => animator.GetInteger(hash)).ToArray(),
			floatHashes = floats.ToArray(),
			floatValues = floats.ConvertAll(hash => animator.GetFloat(hash)).ToArray()
		};
	}

	public void HandleAnimMsg(AnimationMessage message)
	{
		// Plays the state on layer 0 at the given normalized time.
		animator.Play(message.stateHash, 0, message.normalizedTime);
	}

	public void HandleAnimParamsMsg(AnimationParametersMessage message)
	{
		// Hash and value arrays are paired by index, as ChangedParameters builds them.
		for (int i = 0; i < message.boolHashes.Length; i++)
			animator.SetBool(message.boolHashes[i], message.boolValues[i]);
		for (int i = 0; i < message.intHashes.Length; i++)
			animator.SetInteger(message.intHashes[i], message.intValues[i]);
		for (int i = 0; i < message.floatHashes.Length; i++)
			animator.SetFloat(message.floatHashes[i], message.floatValues[i]);
	}

	public void HandleAnimTriggerMsg(AnimationTriggerMessage message)
	{
		animator.SetTrigger(message.hash);
	}

	// Every ready client but the one the message came from.
	static void AddForClients(NetworkConnection from, Action<int> add)
	{
		var connections = NetworkServer.connections;
		for (int i = 0; i < connections.Count; i++)
		{
			NetworkConnection conn = connections[i];
			// A null from matches no connection, so every valid connection gets the message.
			if (conn != from && Util.Check.IsValidConn(conn))
				add(conn.connectionId);
		}
	}

	public static void OnAnimationServerMessage(NetworkMessage netMsg)
	{
		var message = netMsg.ReadMessage<AnimationMessage>();
		if (message.animal == null)
			return;
		message.animal.GetComponent<MyNetworkAnimator>().HandleAnimMsg(message);
		// The sending client is left out because it already applied the change itself.
		AddForClients(netMsg.conn, connId => BatchSender.instance.AddAnimationMessage(connId, message));
	}

	public static void OnAnimationParametersServerMessage(NetworkMessage netMsg)
	{
		var message = netMsg.ReadMessage<AnimationParametersMessage>();
		if (message.animal == null)
			return;
		message.animal.GetComponent<MyNetworkAnimator>().HandleAnimParamsMsg(message);
		AddForClients(netMsg.conn, connId => BatchSender.instance.AddAnimationParamMessage(connId, message));
	}

	public static void OnAnimationTriggerServerMessage(NetworkMessage netMsg)
	{
		var message = netMsg.ReadMessage<AnimationTriggerMessage>();
		if (message.animal == null)
			return;
		message.animal.GetComponent<MyNetworkAnimator>().HandleAnimTriggerMsg(message);
		AddForClients(netMsg.conn, connId => BatchSender.instance.AddAnimationTriggerMessage(connId, message));
	}
}
