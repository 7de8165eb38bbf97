/*
 * Network message that fires one animator trigger, given by name hash, on an animal.
 */
using UnityEngine;
using UnityEngine.Networking;

public class AnimationTriggerMessage : MessageBase
{
	public GameObject animal;
	public int hash;
}
