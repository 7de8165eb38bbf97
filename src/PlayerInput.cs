/*
 * Drives a networked player character's animator from joystick and button input, and mirrors
 * animation triggers and dash state to the server and other clients. On the local owner, Update
 * turns the joystick into facing-relative axisX/axisZ parameters, detects falls with a downward
 * sphere cast, pushes the character during fall-move, and recomputes animator speed from run,
 * dash, madness, escape and attack bonuses. Animation events set the
 * isAttacking/isJumping/isFalling flags that make the button handlers refuse input, and
 * TryResetInput clears them once inputResetTerm has passed since the last such event. Triggers go
 * through SetTrigger, and the dash flag is a SyncVar whose hook toggles the step-trigger effects.
 */
using MalbersAnimations;
using Newtonsoft.Json;
using Rallaren;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;
using Util;

public class PlayerInput : NetworkBehaviour
{
    /// <summary>
    /// Forward (+Z) in local space, rotated by yaw to get the facing direction.
    /// </summary>
    static Vector3 frontVector = new Vector3(0, 0, 1);
    /// <summary>
    /// Reference direction for Calc.GetDegree, where the joystick is treated as a 2D vector with
    /// Vertical on the Y axis.
    /// </summary>
    static Vector3 upVector = new Vector3(0, 1, 0);

    public Animator animator = null;
    public PlayerInfo playerInfo = null;
    public PlayerAction playerAction = null;
    public CharacterController characterController = null;
    public StepTrigger[] stepTriggers = null;

    /// <summary>
    /// Cycles 1..numOfComboAttack on attack presses and drops back to 0 when no combo press happens
    /// within comboInputLimitTime.
    /// </summary>
    private int attackComboCount = 0;
    private float lastAttackComboTime = 0;
    /// <summary>
    /// Set by OnAttackStart and cleared early by OnNextAttackable, so a new attack can be queued
    /// before the animation finishes.
    /// </summary>
    public bool isAttacking = false;
    /// <summary>
    /// Lasts until OnAttackEnd or OnRunStart and gates the attack-speed bonuses in Update.
    /// </summary>
    public bool isAttackAnimationing = false;
    public bool isJumping = false;
    public bool isFalling = false;
    /// <summary>
    /// Set between OnFallMoveStart and OnFallMoveEnd, while Update moves the controller by hand.
    /// </summary>
    private bool isFallMove = false;
    /// <summary>
    /// One-shot request from an animation event to run the fall check even while jumping or
    /// attacking.
    /// </summary>
    private bool isFallCheck = false;
    /// <summary>
    /// Makes the next OnJumpEnd do nothing, so isJumping stays set until OnFallEnd clears it after
    /// a jump turned into a fall.
    /// </summary>
    private bool isJumpEndSkip = false;
    private bool isRunning = false;
    /// <summary>
    /// Updated on the server in CmdSetDash whenever dashing stops.
    /// </summary>
    public System.DateTime lastDashEndTime = System.DateTime.Now;
    /// <summary>
    /// Time of the last attack, jump or fall start, and TryResetInput measures from it.
    /// </summary>
    public float lastInputTime = 0;

    /// <summary>
    /// Changed by the owner through CmdSetDash; the hook runs on clients when the server value
    /// arrives.
    /// </summary>
    [SyncVar(hook = "OnIsDashing")] public bool isDashing = false;

    private Transform trans = null;

    void Awake()
    {
        trans = transform;
    }

    void OnDisable()
    {
        // Turns off every step effect and resets all flags so a re-enabled object starts idle.
        for (int cnt = stepTriggers.Length, idx = 0; idx < cnt; idx++)
        {
            stepTriggers[idx].DisableTrigger();
        }

        attackComboCount = 0;
        lastAttackComboTime = 0;
        isAttacking = false;
        isAttackAnimationing = false;
        isJumping = false;
        isFalling = false;
        isFallMove = false;
        isFallCheck = false;
        isJumpEndSkip = false;
        isRunning = false;
        isDashing = false;
    }

    public override void OnStartClient()
    {
        // Root motion is off for every copy here; OnStartLocalPlayer turns it back on only for the
        // owner.
        animator.applyRootMotion = false;
        // 이 함수는 나중에 실행되므로 OnIsDashing이 작동 안할 수 있으니 여기서 강제 실행
        OnIsDashing(isDashing);
    }

    public override void OnStartServer()
    {
        animator.applyRootMotion = false;
    }

    public override void OnStartLocalPlayer()
    {
        animator.applyRootMotion = true;
    }

    void Update()
    {
        // Only the owning client reads input, and a dead player's input is ignored.
        if (!isLocalPlayer || playerInfo.IsDead())
        {
            return;
        }

        if (!isFalling)
        {
            Vector3 inputDir = new Vector3(Joystick.instance.Horizontal, 0, Joystick.instance.Vertical);
            if (inputDir != Vector3.zero)
            {
                // The current yaw, the facing direction as a 2D angle, and the joystick as a 2D
                // angle are compared in the same frame of reference.
                float curDegreeSelf = trans.rotation.eulerAngles.y;
                Vector3 rotatedFrontVector = Quaternion.Euler(0, curDegreeSelf, 0) * frontVector;
                float toFrontDegree = Calc.GetDegree(upVector, new Vector3(rotatedFrontVector.x, rotatedFrontVector.z, 0));
                float toInputDegree = Calc.GetDegree(upVector, new Vector3(Joystick.instance.Horizontal, Joystick.instance.Vertical).normalized);
                // Moves 80% of the shortest arc toward the stick, e.g. facing 0 and stick 90 gives
                // 72.
                float resultDegree = Mathf.LerpAngle(toFrontDegree, toInputDegree, 0.8f);

                Vector3 newFrontVector = (Quaternion.Euler(0, -resultDegree, 0) * frontVector);
                // Rotating back by the yaw makes axis relative to the character's facing rather
                // than the world.
                Vector3 axis = Quaternion.Euler(0, -curDegreeSelf, 0) * newFrontVector;

                Util.Animation.SetParamBool(animator, AnimatorParamHash.existAxisInput, true);
                Util.Animation.SetParamFloat(animator, AnimatorParamHash.axisX, axis.x);
                Util.Animation.SetParamFloat(animator, AnimatorParamHash.axisZ, axis.z);

                // Compares squared length with 0.64 to avoid a square root, then asks playerAction
                // to cancel with actionCancelableTime.
                if (axis.sqrMagnitude > (0.8f * 0.8f))
                {
                    playerAction.CancelAction(PlayerAction.actionCancelableTime);
                }
            }
            else
            {
                float axisX = animator.GetFloat(AnimatorParamHash.axisX);
                float axisZ = animator.GetFloat(AnimatorParamHash.axisZ);

                // With no stick input, positive axis values decay at 1.5 per second and anything
                // at or below 0 snaps to 0; at 60 fps 0.02 becomes -0.005, then 0 the next frame.
                float decSpeed = 1.5f;
                axisX = (axisX > 0) ? axisX - decSpeed * Time.deltaTime : 0;
                axisZ = (axisZ > 0) ? axisZ - decSpeed * Time.deltaTime : 0;

                Util.Animation.SetParamFloat(animator, AnimatorParamHash.axisX, axisX);
                Util.Animation.SetParamFloat(animator, AnimatorParamHash.axisZ, axisZ);

                // existAxisInput is cleared only once both axes have reached exactly 0.
                if (axisX == 0 && axisZ == 0)
                {
                    Util.Animation.SetParamBool(animator, AnimatorParamHash.existAxisInput, false);
                }
            }
        }

        if (Time.time - lastAttackComboTime > Constants.comboInputLimitTime)
        {
            attackComboCount = 0;
        }

        // Runs while idle, or once when an animation event set isFallCheck even during a jump.
        if ((!isAttacking && !isJumping && !isFalling) || isFallCheck)
        {
            if (!characterController.isGrounded)
            {
                RaycastHit hit;
                {
                    Physics.SphereCast(trans.position, 0.1f, -trans.up, out hit, 100);
                    // The threshold grows with scale, e.g. scale 1 gives fallHeight and scale 3
                    // gives fallHeight * 2.
                    float fitHeight = Constants.fallHeight + (Constants.fallHeight * (trans.localScale.x - 1) * 0.5f);

                    if (hit.distance > fitHeight)
                    {
                        SetTrigger(AnimatorParamHash.fall);

                        // A fall detected during a jump suppresses that jump's end event.
                        if (isFallCheck)
                        {
                            isJumpEndSkip = true;
                        }
                        // Zeroes the axes so the fall starts without a movement blend.
                        Util.Animation.SetParamBool(animator, AnimatorParamHash.existAxisInput, false);
                        Util.Animation.SetParamFloat(animator, AnimatorParamHash.axisX, 0);
                        Util.Animation.SetParamFloat(animator, AnimatorParamHash.axisZ, 0);
                    }
                }
            }
            // Cleared whether or not a fall was found, so each request is checked once.
            isFallCheck = false;
        }

        if (isFalling)
        {
            // The fall animation learns of landing only through this parameter, fed while falling.
            Util.Animation.SetParamBool(animator, AnimatorParamHash.isGrounded, characterController.isGrounded);
        }

        if (isFallMove)
        {
            // Normalized forward plus down is a 45 degree dive, and speed grows with level.
            Vector3 fallDir = trans.forward + -trans.up;
            fallDir.Normalize();
            float speed = Constants.fallBasicSpeed + (Constants.fallAddSpeedPerLevel * playerInfo.level);
            characterController.Move(fallDir * speed * Time.deltaTime);
        }

        // Starts at 1 and adds each bonus, e.g. running while dashing with stamina gives 1 +
        // staminaAddMoveSpeed.
        float newAniSpeed = 1;

        if (isRunning)
        {
            if (isDashing && playerInfo.stamina > 0)
            {
                newAniSpeed += Constants.staminaAddMoveSpeed;
            }

            if (playerInfo.isMadness)
            {
                newAniSpeed += Constants.madnessAddMoveSpeedRate;
            }

            if (playerInfo.IsEscapeState())
            {
                newAniSpeed += Constants.escapeAddMoveSpeedRate;
            }
        }

        if (isAttackAnimationing)
        {
            if (playerInfo.isMadness)
            {
                newAniSpeed += Constants.madnessAddAttackSpeedRate;
            }

            if (Check.IsContainSkill(playerInfo, SkillType.FastAttack))
            {
                newAniSpeed += Constants.fastAttackAddSpeedRate;
            }
        }

        // 변화 했을때만 호출
        if (Mathf.Abs((animator.speed - newAniSpeed)) > 0.01f)
        {
            animator.speed = newAniSpeed;
            // Applied locally first, then sent through playerInfo so other copies match.
            playerInfo.CallCmdSetAnimatorSpeed(newAniSpeed);
        }
    }

    public void OnAttackButtonDown()
    {
        // Refused presses still let TryResetInput clear flags stuck from a missed animation event.
        if (isAttacking || isJumping || isFalling || playerInfo.IsDead())
        {
            TryResetInput();
            return;
        }

        Attack playerAttack = Helper.GetPlayerAttack(playerInfo.animalType);

        // A run attack leaves the combo counter and its timer untouched.
        if (playerAttack.enableRunAttack && animator.GetFloat(AnimatorParamHash.axisZ) > Constants.runAttackCondition)
        {
            Util.Animation.SetParamInt(animator, AnimatorParamHash.attackId, Constants.runAttackActionId);
        }
        else
        {
            attackComboCount++;
            // With numOfComboAttack 3, presses give 1, 2, 3, 1.
            if (attackComboCount > playerAttack.numOfComboAttack)
            {
                attackComboCount = 1;
            }

            Util.Animation.SetParamInt(animator, AnimatorParamHash.attackId, attackComboCount);
            lastAttackComboTime = Time.time;
        }

        SetTrigger(AnimatorParamHash.attack);
    }

    public void OnJumpButtonDown()
    {
        if (isAttacking || isJumping || isFalling || playerInfo.IsDead())
        {
            TryResetInput();
            return;
        }

        SetTrigger(AnimatorParamHash.jump);
    }

    public void OnDashButtonDown()
    {
        // The owner sets the flag and effect at once instead of waiting for the SyncVar round
        // trip.
        isDashing = true;

        CallCmdSetDash(isDashing);
        SetDashEffect(isDashing);
    }

    public void OnDashButtonUp()
    {
        isDashing = false;

        CallCmdSetDash(isDashing);
        SetDashEffect(isDashing);
    }

    [Command]
    public void CmdSetDash(bool isDashing_)
    {
        // Setting the SyncVar on the server sends the value to clients.
        isDashing = isDashing_;

        if (!isDashing)
        {
            lastDashEndTime = System.DateTime.Now;
        }
    }

    public void CallCmdSetDash(bool isDashing_)
    {
        SendCommandByName("CmdSetDash", isDashing_);
    }

    public void OnIsDashing(bool changed)
    {
        // A hook replaces the field assignment on clients, so it stores the value itself.
        isDashing = changed;
        SetDashEffect(changed);
    }

    void SetDashEffect(bool enable)
    {
        // Server copies show no step effects.
        if (isServer)
        {
            return;
        }

        int qualityType = PlayerPrefs.GetInt(StringConstants.GraphicsQuality, (int)GraphicsQualityType.High);

        for (int cnt = stepTriggers.Length, i = 0; i < cnt; i++)
        {
            StepTrigger trigger = stepTriggers[i];

            // 성능 안좋은 기기에서는 비활성화
            if (enable && qualityType == (int)GraphicsQualityType.High && playerInfo.stamina > 0)
            {
                trigger.EnableTrigger();
            }
            else
            {
                trigger.DisableTrigger();
            }
        }
    }

    public void OnSetAnimatorParamInt(KeyValuePair<string, int> nameAndValue)
    {
        if (!isLocalPlayer)
        {
            return;
        }

        // Only the owner applies these, since its animator is the one that drives state.
        Util.Animation.SetParamInt(animator, nameAndValue.Key, nameAndValue.Value);
    }

    public void OnAttackStart()
    {
        // Sound plays on every client; the state flags below change only on the owner.
        if (!isClient)
        {
            return;
        }

        switch (playerInfo.animalType)
        {
            case (PlayerAnimalType.Tiger):
                AudioManager2.instance.PlaySoundEffect(ResourceStorage.SoundEffectType.Tiger_Attack, trans.position);
                break;
            case (PlayerAnimalType.Wolf):
                AudioManager2.instance.PlaySoundEffect(ResourceStorage.SoundEffectType.Wolf_Attack, trans.position);
                break;
            case (PlayerAnimalType.Bear):
                AudioManager2.instance.PlaySoundEffect(ResourceStorage.SoundEffectType.Bear_Attack, trans.position);
                break;
        }

        if (!isLocalPlayer)
        {
            return;
        }

        isAttacking = true;
        isAttackAnimationing = true;
        lastInputTime = Time.time;
    }

    public void OnNextAttackable()
    {
        if (!isLocalPlayer)
        {
            return;
        }

        // Lets input accept the next combo hit while the attack animation is still playing.
        isAttacking = false;
    }

    public void OnAttackEnd()
    {
        if (!isLocalPlayer)
        {
            return;
        }

        isAttackAnimationing = false;
    }

    public void OnJumpStart()
    {
        if (!isClient)
        {
            return;
        }

        AudioManager2.instance.PlaySoundEffect(ResourceStorage.SoundEffectType.Player_Jump, trans.position);

        if (!isLocalPlayer)
        {
            return;
        }

        isJumping = true;
        lastInputTime = Time.time;
        Util.Animation.SetParamBool(animator, AnimatorParamHash.isJumping, true);
    }

    public void OnJumpEnd()
    {
        if (!isLocalPlayer)
        {
            return;
        }

        // Consumes the skip set by a fall detected mid-jump.
        if (isJumpEndSkip)
        {
            isJumpEndSkip = false;
            return;
        }

        isJumping = false;
        Util.Animation.SetParamBool(animator, AnimatorParamHash.isJumping, false);
    }

    public void OnLandingEffect()
    {
        // 접속 초기에 서버를 통해 SetParamBool을 통해 전달 받았을때 OnFallEnd가 호출될 수 있어 서버 패스 안하니 이펙트 재생됨.
        // 이를 방지하기 위해 삽입
        if (isServer || isFalling)
        {
            return;
        }

        playerInfo.CalcEffectVariables(false);

        ResourceStorage.instance.PlayEffect(ResourceStorage.instance.playerLandingEffect, trans.position, Quaternion.identity, playerInfo.deltaScale, ResourceStorage.EffectType.Etc);

        AudioManager2.instance.PlaySoundEffect(ResourceStorage.SoundEffectType.Player_Landing, trans.position);
    }

    public void OnFallCheck()
    {
        if (!isLocalPlayer)
        {
            return;
        }

        isFallCheck = true;
    }

    public void OnFallStart()
    {
        // Runs on every client, not only the owner, so OnLandingEffect's isFalling check works on
        // remote copies too.
        if (isServer)
        {
            return;
        }

        isFalling = true;
        lastInputTime = Time.time;
    }

    public void OnFallEnd()
    {
        if (isServer)
        {
            return;
        }

        // Cleared before OnLandingEffect, which returns early while isFalling is true.
        isFalling = false;
        OnLandingEffect();

        if (!isLocalPlayer)
        {
            return;
        }

        isJumping = false;
        Util.Animation.SetParamBool(animator, AnimatorParamHash.isJumping, false);
    }

    public void OnFallMoveStart()
    {
        if (!isLocalPlayer)
        {
            return;
        }

        // Setting isFalling here blocks stick input and the idle fall check during the dive.
        isFallMove = true;
        isFalling = true;
        lastInputTime = Time.time;
    }

    public void OnFallMoveEnd()
    {
        if (!isLocalPlayer)
        {
            return;
        }

        isFallMove = false;
    }

    public void OnRunStart()
    {
        if (!isLocalPlayer)
        {
            return;
        }

        isRunning = true;
        isAttackAnimationing = false; // 달리기 변신 공격시 보스몹이 또 맞는 버그 고침
    }

    public void OnRunEnd()
    {
        if (!isLocalPlayer)
        {
            return;
        }

        isRunning = false;
    }

    public void OnDead()
    {
        if (!isLocalPlayer)
        {
            return;
        }

        Util.Animation.SetParamFloat(animator, AnimatorParamHash.axisX, 0);
        Util.Animation.SetParamFloat(animator, AnimatorParamHash.axisZ, 0);
        Util.Animation.SetParamBool(animator, AnimatorParamHash.existAxisInput, false);
        // The integer Random.Range excludes its maximum, giving 1..deadAnimationCount.
        Util.Animation.SetParamInt(animator, AnimatorParamHash.deadAction, Random.Range(1, Constants.deadAnimationCount + 1));
        SetTrigger(AnimatorParamHash.dead);
    }

    public void OnResurrection()
    {
        if (!isLocalPlayer)
        {
            return;
        }

        SetTrigger(AnimatorParamHash.reset);
    }

    public void SetTrigger(int hash)
    {
        // The owner fires the trigger at once; the server fires it when the command arrives.
        if (!isServer)
        {
            animator.SetTrigger(hash);
        }
        CallCmdOnTrigger(hash);
    }

    [Command]
    public void CmdOnTrigger(int hash)
    {
        // The server sets its own animator and then broadcasts to all clients.
        animator.SetTrigger(hash);
        CallRpcOnTrigger(hash);
    }

    public void CallCmdOnTrigger(int hash)
    {
        SendCommandByName("CmdOnTrigger", hash);
    }

    [ClientRpc]
    public void RpcOnTrigger(int hash)
    {
        // 내꺼면 무시
        if (isLocalPlayer)
        {
            return;
        }

        animator.SetTrigger(hash);
    }

    public void CallRpcOnTrigger(int hash)
    {
        SendRpcByName("RpcOnTrigger", hash);
    }

    public void TryResetInput()
    {
        // Clears the blocking flags only if no attack, jump or fall has started within
        // inputResetTerm.
        if (Time.time - lastInputTime > Constants.inputResetTerm)
        {
            isAttacking = false;
            isJumping = false;
            isFalling = false;
        }
    }
}
