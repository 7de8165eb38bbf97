/*
 * Precomputes the integer hashes of Animator parameter names once, as static fields, so callers
 * can pass ints to Animator setters instead of hashing strings on every call. A hash only matches
 * a controller parameter whose name is spelled exactly like the string here, including case, so
 * renaming a parameter in the controller means updating its string too.
 */
using UnityEngine;

public class AnimatorParamHash
{
    public static int idle = Animator.StringToHash("Idle");
    public static int axisX = Animator.StringToHash("AxisX");
    public static int axisZ = Animator.StringToHash("AxisZ");
    public static int existAxisInput = Animator.StringToHash("ExistAxisInput");

    public static int jump = Animator.StringToHash("Jump");
    public static int attackId = Animator.StringToHash("AttackId");
    public static int attack = Animator.StringToHash("Attack");

    public static int dead = Animator.StringToHash("Dead");
    public static int deadAction = Animator.StringToHash("DeadAction");

    public static int fall = Animator.StringToHash("Fall");
    public static int isGrounded = Animator.StringToHash("IsGrounded");
    public static int isJumping = Animator.StringToHash("IsJumping");

    public static int Action = Animator.StringToHash("Action");
    public static int ActionId = Animator.StringToHash("ActionId");
    public static int IsActionDone = Animator.StringToHash("IsActionDone");

    public static int run = Animator.StringToHash("Run");

    public static int reset = Animator.StringToHash("Reset");
}
