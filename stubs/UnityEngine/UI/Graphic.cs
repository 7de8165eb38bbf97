// Stand-in for Unity's UnityEngine.UI.Graphic (plain, no engine).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] private Color m_Color = Color.white;

		/// <summary>
		/// Only stores the colour, while Unity's setter also marks the graphic for redraw.
		/// </summary>
		public virtual Color color { get { return m_Color; } set { m_Color = value; } }

		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}
}
