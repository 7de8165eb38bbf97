// Stand-in for Unity's UnityEngine.EventSystems.BaseEventData (plain, no engine).
namespace UnityEngine.EventSystems
{
	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem)
		{
		}
	}
}
