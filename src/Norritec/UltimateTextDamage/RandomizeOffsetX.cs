/*
 * Each time this object is enabled, sets the named animator float to a new random value between 0
 * and 1.
 */
using UnityEngine;

namespace Norritec.UltimateTextDamage
{
    public class RandomizeOffsetX : MonoBehaviour
    {
        public Animator animator;
        public string offsetParamName = "offsetX";

        private void OnEnable()
        {
            animator.SetFloat(offsetParamName, Random.value);
        }
    }
}
