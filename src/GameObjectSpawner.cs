using UnityEngine;

// The network prefabs the server instantiates.
public class GameObjectSpawner : MonoBehaviour
{
	public static GameObjectSpawner instance;

	public GameObject playerTiger;
	public GameObject playerWolf;
	public GameObject playerBear;
	public GameObject meat;

	void Awake()
	{
		instance = this;
	}
}
