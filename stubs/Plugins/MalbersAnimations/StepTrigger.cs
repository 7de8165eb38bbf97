// Replaces the store asset "Malbers Animations" (its footstep trigger, as edited by the project): MalbersAnimations.StepTrigger.
using UnityEngine;

namespace MalbersAnimations
{
	public class StepTrigger : MonoBehaviour
	{
		public Collider stepCollider;
		public bool active = true;

		private void Awake()
		{
			if (stepCollider == null)
				stepCollider = GetComponent<Collider>();
		}

		public void EnableTrigger()
		{
			active = true;
			if (stepCollider != null)
				stepCollider.enabled = true;
		}

		public void DisableTrigger()
		{
			active = false;
			if (stepCollider != null)
				stepCollider.enabled = false;
		}
	}
}
