// Stand-in for Unity's UnityEngine.UI.ToggleGroup (plain, no engine).
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ToggleGroup : UIBehaviour
	{
		[SerializeField] private bool m_AllowSwitchOff;

		// The enabled toggles of the group (they register in OnEnable).
		private readonly List<Toggle> m_Toggles = new List<Toggle>();

		public bool allowSwitchOff { get { return m_AllowSwitchOff; } set { m_AllowSwitchOff = value; } }

		internal void NotifyToggleOn(Toggle toggle)
		{
			// Unity throws when the toggle is not in the group, but this stub turns the others off
			// regardless.
			for (int i = 0; i < m_Toggles.Count; i++) {
				if (m_Toggles[i] != toggle)
					m_Toggles[i].isOn = false;
			}
		}

		internal void RegisterToggle(Toggle toggle)
		{
			if (!m_Toggles.Contains(toggle))
				m_Toggles.Add(toggle);
		}

		internal void UnregisterToggle(Toggle toggle)
		{
			m_Toggles.Remove(toggle);
		}

		public bool AnyTogglesOn()
		{
			return m_Toggles.Find(t => t.isOn) != null;
		}

		public IEnumerable<Toggle> ActiveToggles()
		{
			return m_Toggles.Where(t => t.isOn);
		}
	}
}
