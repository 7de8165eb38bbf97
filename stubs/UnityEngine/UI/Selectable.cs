// Stand-in for Unity's UnityEngine.UI.Selectable (plain, no engine).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		[SerializeField] private bool m_Interactable = true;

		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

		/// <summary>
		/// Unlike Unity, enclosing CanvasGroups are not consulted, and only the field counts.
		/// </summary>
		public virtual bool IsInteractable()
		{
			return m_Interactable;
		}
	}
}
