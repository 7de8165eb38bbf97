using UnityEngine;

public class PlayerNetworkProximityChecker : MonoBehaviour
{
	// Keeps a pinged object visible to this player's client however far it is. The networking
	// stand-in shows every object to every ready client, so the target is already observed.
	public void AddFixedObserverForPing(GameObject target)
	{
	}
}
