/*
 * Drives a networked animal NPC's movement and animation. On the server, the NavMeshAgent plans
 * the path without moving the transform, Update turns the agent's next step into animator axis
 * parameters, and OnAnimatorMove applies root motion. Clients turn off root motion and agent
 * updates, then send a ForceSendTransformMessage carrying this object. On death, the server sets
 * the death animator parameters and fires an RPC that plays a per-species sound and disables the
 * controller and agent. OnDisable clears the cached values and re-enables both.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Networking;
using System;

public class NpcMove : NetworkBehaviour
{
    private const short ForceSendTransformMsgType = (short)GameMsgType.ForceSendTransformMessage;

    public Animator animator;
    public NavMeshAgent agent;
    public NpcInfo npcInfo;
    public CharacterController charController;
    private float elapsedTimeAfterMoveCall; // 이동이 호출된 이후 지나간 시간
    /// <summary>
    /// Set on the server to the agent radius times the local x scale. While the remaining distance
    /// is at or below it, the NPC counts as arrived.
    /// </summary>
    private float stopDistance;
    private float agentWalkSpeed;
    private float agentRunSpeed;

    private Transform trans;

    private void Awake()
    {
        trans = transform;        
    }

    private void OnDisable()
    {
        if(isClient)
        {
            if(npcInfo.IsDead())
            {
                GameScene.instance.OnDestroyObject(gameObject);
            }
        }
        elapsedTimeAfterMoveCall = 0f;
        stopDistance = 0f;
        agentWalkSpeed = 0f;
        agentRunSpeed = 0f;

        // RpcOnDead turns these off, so they are switched back on here and the next enable starts
        // with them active.
        charController.enabled = true;
        agent.enabled = true;
    }

    public override void OnStartServer()
    {
        animator.applyRootMotion = true;
        agent.updatePosition = false;
        agent.updateRotation = true;
        // With radius 0.5 and scale 2, the NPC stops animating its walk within 1 unit of the
        // destination.
        stopDistance = agent.radius * trans.localScale.x;
        SetWalkMode();
    }

    public override void OnStartClient()
    {
        animator.applyRootMotion = false;
        agent.updatePosition = false;
        agent.updateRotation = false;

        ForceSendTransformMessage sendMsg = new ForceSendTransformMessage{ animal = gameObject };
        MyNetworkManager.instance.client.Send(ForceSendTransformMsgType, sendMsg);
    }          

    public void SetWalkMode()
    {
        CalcSpeed();
        agent.speed = agentWalkSpeed;
        Util.Animation.SetParamBool(animator, AnimatorParamHash.run, false);
    }

    public void SetRunMode()
    {
        CalcSpeed();
        agent.speed = agentRunSpeed;
        Util.Animation.SetParamBool(animator, AnimatorParamHash.run, true);
    }

    private void CalcSpeed()
    {
        // Speeds are computed once and then cached. OnDisable zeroes them so they are recomputed
        // on the next start.
        if(agentWalkSpeed > 0f)
        {
            return;
        }
        var stat = Rallaren.Helper.GetNpcStatus(npcInfo.animalType);

        // Speeds scale with size relative to the species' base body scale: scale 1.5, bodyScale 1
        // and base walk 2 give a walk speed of 3.
        float weight = trans.localScale.x / stat.bodyScale;
        agentWalkSpeed = stat.npcAgentWalkSpeed * weight;
        agentRunSpeed = stat.npcAgentRunSpeed * weight;
    }

    private void Update()
    {
        if (isServer == false || npcInfo.IsDead() == true)
        {
            return;
        }

        // Projects the offset to the agent's next position onto local right and forward, each
        // clamped to [-1, 1]. For an offset 2 to the right and 0.4 ahead, axisX is 1 and axisZ is
        // 0.4.
        var nextPos = agent.nextPosition - trans.position;
        float xAxis = Vector3.Dot(trans.right, nextPos);
        float zAxis = Vector3.Dot(trans.forward, nextPos);

        var worldDeltaPosition = new Vector2(Mathf.Clamp(xAxis, -1f, 1f), Mathf.Clamp(zAxis, -1f, 1f));
        bool existAxisInput = agent.remainingDistance > stopDistance;
        Util.Animation.SetParamBool(animator, AnimatorParamHash.existAxisInput, existAxisInput);
        Util.Animation.SetParamFloat(animator, AnimatorParamHash.axisX, worldDeltaPosition.x);
        Util.Animation.SetParamFloat(animator, AnimatorParamHash.axisZ, worldDeltaPosition.y);

        elapsedTimeAfterMoveCall += Time.deltaTime;
    }

    public void OnSetAnimatorParamInt(System.Collections.Generic.KeyValuePair<string, int> nameAndValue)
    {
        if (isServer == false || npcInfo.IsDead() == true)
        {
            return;
        }
        Util.Animation.SetParamInt(animator, nameAndValue.Key, nameAndValue.Value);
    }

    private void OnAnimatorMove()
    {
        if(isServer == false)
        {
            return;
        }

        var pos = animator.rootPosition;
        // Horizontal position comes from the animation's root motion, while height follows the
        // agent so the NPC stays on the navmesh.
        pos.y = agent.nextPosition.y;
        trans.position = pos;

        trans.rotation = animator.rootRotation;
    }

    public void OnDead()
    {
        Util.Animation.SetParamBool(animator, AnimatorParamHash.existAxisInput, false);
        // The integer Random.Range excludes its maximum, so this picks a death animation from 1 to
        // deadAnimationCount.
        Util.Animation.SetParamInt(animator, AnimatorParamHash.deadAction, UnityEngine.Random.Range(1, Rallaren.Constants.deadAnimationCount + 1));
        GetComponent<MyNetworkAnimator>().SetTrigger(AnimatorParamHash.dead);
        CallRpcOnDead();
    }

    [ClientRpc]
    public void RpcOnDead()
    {
        switch (npcInfo.animalType)
        {
            case Rallaren.NpcAnimalType.Rabbit:
                AudioManager2.instance.PlaySoundEffect(ResourceStorage.SoundEffectType.Rabbit_Dead, trans.position);
                break;
            case Rallaren.NpcAnimalType.Deer:
                AudioManager2.instance.PlaySoundEffect(ResourceStorage.SoundEffectType.Deer_Dead, trans.position);
                break;
            case Rallaren.NpcAnimalType.Fox:
                AudioManager2.instance.PlaySoundEffect(ResourceStorage.SoundEffectType.Fox_Dead, trans.position);
                break;
            case Rallaren.NpcAnimalType.Moose:
                AudioManager2.instance.PlaySoundEffect(ResourceStorage.SoundEffectType.Moose_Dead, trans.position);
                break;
            case Rallaren.NpcAnimalType.Boar:
                AudioManager2.instance.PlaySoundEffect(ResourceStorage.SoundEffectType.Boar_Dead, trans.position);
                break;
        }

        charController.enabled = false;
        agent.enabled = false;
    }

    public void CallRpcOnDead()
    {
        SendRpcByName("RpcOnDead");
    }

    public void SetDestination(Vector3 position)
    {
        if (npcInfo.IsDead() == true)
        {
            return;
        }
        // Because updatePosition is false, the agent's simulated position is resynced to the
        // transform before setting a new destination.
        agent.nextPosition = trans.position;
        agent.destination = position;
        elapsedTimeAfterMoveCall = 0f;
    }

    public bool IsBusy()
    {
        // Reads the flag that the server's Update writes, so it is true while the NPC is still
        // short of its destination.
        return animator.GetBool(AnimatorParamHash.existAxisInput);
    }

    public bool IsEnableNextMoveForTrace()
    {
        // Counts seconds since the last SetDestination. It advances only in the server's Update
        // for a living NPC.
        return elapsedTimeAfterMoveCall > 0.3f;
    }
}
