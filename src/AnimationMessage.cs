/*
 * Network message telling a client to play an animator state on one animal, starting from a
 * normalized time.
 */
using UnityEngine;
using UnityEngine.Networking;

public class AnimationMessage : MessageBase
{
	public GameObject animal;
	public int stateHash;
	public float normalizedTime;
}
