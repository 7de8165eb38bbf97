// Stand-in for UNet's UnityEngine.Networking.PlayerController.
namespace UnityEngine.Networking
{
	public class PlayerController
	{
		public short playerControllerId = -1;
		public NetworkIdentity unetView;
		public GameObject gameObject;

		public PlayerController()
		{
		}

		/// <summary>
		/// Public here; in UNet this constructor is internal.
		/// </summary>
		public PlayerController(GameObject go, short playerControllerId)
		{
			gameObject = go;
			unetView = go.GetComponent<NetworkIdentity>();
			this.playerControllerId = playerControllerId;
		}

		public bool IsValid { get { return playerControllerId != -1; } }
	}
}
