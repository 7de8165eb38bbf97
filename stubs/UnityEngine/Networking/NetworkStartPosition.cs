// Stand-in for UNet's UnityEngine.Networking.NetworkStartPosition: registers its transform with the NetworkManager.
namespace UnityEngine.Networking
{
	public class NetworkStartPosition : MonoBehaviour
	{
		void Awake()
		{
			NetworkManager.RegisterStartPosition(transform);
		}

		void OnDestroy()
		{
			NetworkManager.UnRegisterStartPosition(transform);
		}
	}
}
