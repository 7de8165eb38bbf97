// Replaces the store asset "Ultimate Text Damage" (Norritec): Norritec.UltimateTextDamage.UltimateTextDamageManager, which
// spawns (pooled, under itself) the floating text of a key's TextDamageType over a transform.
using Lean.Pool;
using UnityEngine;

namespace Norritec.UltimateTextDamage
{
	public class UltimateTextDamageManager : MonoBehaviour
	{
		public static UltimateTextDamageManager instance;

		public TextDamageType[] textTypeSettings;
		public Vector3 offset = new Vector3(0f, 0.5f, 0f);

		private void Awake()
		{
			instance = this;
		}

		public UITextDamage Add(string text, Transform transform, string keyType = "default")
		{
			TextDamageType type = null;
			foreach (var setting in textTypeSettings)
			{
				if (setting.keyType == keyType)
					type = setting;
			}
			if (type == null || type.prefab == null || transform == null)
			{
				Debug.LogWarning("UltimateTextDamage: no text type " + keyType);
				return null;
			}

			var damage = LeanPool.Spawn(type.prefab.gameObject, Vector3.zero, Quaternion.identity, this.transform).GetComponent<UITextDamage>();
			damage.Show(text, transform, offset);
			return damage;
		}
	}
}
