/*
 * Moves this object every frame along its right and forward axes from joystick input; normalizing
 * gives any non-zero tilt the full moveSpeed.
 */
using UnityEngine;

public class PlayerExample : MonoBehaviour
{
    public float moveSpeed;

    public Joystick joystick;

    private void Update()
    {
        var moveVec = (transform.right * joystick.Horizontal + transform.forward * joystick.Vertical).normalized;
        transform.Translate(moveVec * moveSpeed * Time.deltaTime);
    }
}
