/*
 * Every frame, after updates have run, turns this object about the vertical axis to face the
 * assigned camera transform, keeping it upright.
 */
using UnityEngine;

namespace Norritec.UltimateTextDamage
{
    public class LookAtCameraTextDamage : MonoBehaviour
    {
        public Transform trCamera;

        private void LateUpdate()
        {
            var dirLook = trCamera.position - transform.position;
            dirLook.y = 0;
            transform.rotation = Quaternion.LookRotation(dirLook.normalized);
        }
    }
}
