// Stand-in for Unity's UnityEngine.EventSystems.EventSystem; the text device delivers the pointer events (plain, no engine).
namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
	}
}
