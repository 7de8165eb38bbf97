/*
 * Changed animator parameters of one animal, sent as hash and value arrays paired per parameter
 * type.
 */
using UnityEngine;
using UnityEngine.Networking;

public class AnimationParametersMessage : MessageBase
{
	public GameObject animal;
	public int[] boolHashes;
	public bool[] boolValues;
	public int[] intHashes;
	public int[] intValues;
	public int[] floatHashes;
	public float[] floatValues;
}
