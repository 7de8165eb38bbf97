// Replaces the store asset "Ultimate Text Damage" (Norritec): Norritec.UltimateTextDamage.UITextDamage, one floating text
// that follows its target, rises and goes back to the pool after its duration.
using Lean.Pool;
using UnityEngine;
using UnityEngine.UI;

namespace Norritec.UltimateTextDamage
{
	public class UITextDamage : MonoBehaviour
	{
		public Text text;
		public float duration = 1f;
		public float riseSpeed = 1f;

		private Transform target;
		private Vector3 offset;
		private Vector3 lastTargetPosition;
		private float startTime;

		public void Show(string value, Transform follow, Vector3 offsetFromTarget)
		{
			text.text = value;
			target = follow;
			offset = offsetFromTarget;
			lastTargetPosition = follow.position;
			startTime = Time.time;
			transform.position = lastTargetPosition + offset;

			var lookAt = GetComponent<LookAtCameraTextDamage>();
			if (lookAt != null && lookAt.trCamera == null && Camera.main != null)
				lookAt.trCamera = Camera.main.transform;
		}

		private void LateUpdate()
		{
			if (target != null)
				lastTargetPosition = target.position;
			float elapsed = Time.time - startTime;
			transform.position = lastTargetPosition + offset + Vector3.up * (riseSpeed * elapsed);
			if (elapsed >= duration)
				LeanPool.Despawn(gameObject);
		}
	}
}
