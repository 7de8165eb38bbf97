using UnityEngine;

public class PlayerNetworkProximityChecker : MonoBehaviour
{
	// Keeps a pinged object visible to this player's client however far it is. Every ready client
	// observes every object, so the target is already observed.
	public void AddFixedObserverForPing(GameObject target)
	{
	}
}
