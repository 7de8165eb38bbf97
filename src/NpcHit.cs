/*
 * Drives an NPC's melee attack against the local player on clients. The server-synced traceTarget
 * arrives through OnTraceTargetChanged, which records whether it is the local player and caches
 * both scaled radii. Update then fires the attack animation once the target is in range and off
 * cooldown, and reports it with an NpcTriggerEvent message. Animation events follow:
 * OnAttackTrigger opens triggerSphere for attackEndWait, OnTriggerEnter hands any player
 * controller it touches to the hit manager, and OnAttackEnd clears isAttacking so the next attack
 * can start.
 */
using UnityEngine;
using UnityEngine.Networking;

public class NpcHit : NetworkBehaviour
{
    /// <summary>
    /// Created once and shared by every instance, so each attack window yields the same object.
    /// </summary>
    private static WaitForSeconds attackEndWait = new WaitForSeconds(Rallaren.Constants.npcAttackTriggerLifeTime);

    [SerializeField] public Animator animator;
    [SerializeField] public CharacterController charController;

    private NpcInfo npcInfo;

    [SerializeField] public MeshRenderer debug;

    [SerializeField] public SphereCollider triggerSphere;

    [SyncVar(hook = "OnTraceTargetChanged")]
    public GameObject traceTarget;

    private bool isLocalPlayerTarget = false;

    [SerializeField] private Transform targetTrans;
    private float targetRadius = 0;

    private bool isAttacking = false;
    [SerializeField] private float myRadius = 0;
    [SerializeField] private Transform trans;

    private float lastAttackTime = 0.0f;

    void Awake()
    {
        trans = transform;
        npcInfo = GetComponent<NpcInfo>();
    }

    void OnDisable()
    {
        // Cancels any pending DisableTriggerAfterLifeTime, then resets target, radii and attack
        // flags, so a re-enabled NPC starts idle with its sphere and debug renderer hidden.
        StopAllCoroutines();

        if (debug != null)
            debug.enabled = false;

        if (triggerSphere != null)
            triggerSphere.enabled = false;

        traceTarget = null;
        isLocalPlayerTarget = false;
        targetTrans = null;
        targetRadius = 0.0f;

        isAttacking = false;
        myRadius = 0.0f;
    }

    void OnTriggerEnter(Collider other)
    {
        // Hits are detected only on clients; on the server this handler ignores trigger contacts.
        if (isClient == false)
            return;

        CharacterController targetController = other.GetComponent<CharacterController>();
        if (targetController == null)
            return;

        // Skips the NPC's own controller and then any other NPC, so only non-NPC characters reach
        // DetectHit.
        if (charController.Equals(targetController))
            return;

        if (other.GetComponent<NpcHit>() != null)
            return;

        Util.HitManager.Get().DetectHit(charController, targetController);
    }

    public void OnHit(GameObject attacker, GameObject defender)
    {
        NpcToPlayerHitMessage msg = new NpcToPlayerHitMessage
        {
            attacker = attacker,
            defender = defender
        };

        MyNetworkManager.instance.client.Send((short)GameMsgType.NpcToPlayerHit, msg);
    }

    void Update()
    {
        if (isLocalPlayerTarget == false || traceTarget == null)
            return;

        if (isAttacking == false)
        {
            // Both radii were already scaled in OnTraceTargetChanged; their sum is subtracted from
            // the squared centre distance, and the attack also waits until more than npcAttackTerm
            // seconds have passed since lastAttackTime.
            float sqrDistance = (trans.position - targetTrans.position).sqrMagnitude;
            sqrDistance -= (myRadius + targetRadius);
            if (sqrDistance < Rallaren.Constants.npcAttackableSqrDistance && Time.time - lastAttackTime > Rallaren.Constants.npcAttackTerm)
            {
                animator.SetTrigger(AnimatorParamHash.attack);
                NpcOnTriggerMessage msg = new NpcOnTriggerMessage
                {
                    npc = gameObject,
                    hash = AnimatorParamHash.attack
                };
                MyNetworkManager.instance.client.Send((short)GameMsgType.NpcTriggerEvent, msg);
                // Stays true until the OnAttackEnd animation event or a new target clears it, so one
                // attack cannot retrigger before its animation finishes.
                isAttacking = true;

                lastAttackTime = Time.time;
            }
        }
    }

    public void OnTraceTargetChanged(GameObject changed)
    {
        traceTarget = changed;
        isAttacking = false;

        if (traceTarget == null)
        {
            isLocalPlayerTarget = false;
        }
        else
        {
            // Only the client that owns the traced player drives this NPC's attacks and hit
            // detection.
            isLocalPlayerTarget = traceTarget.GetComponent<NetworkIdentity>().isLocalPlayer;

            targetTrans = traceTarget.transform;
            // Radius is scaled by localScale.x alone, e.g. radius 0.5 with scale 2 gives 1.
            targetRadius = traceTarget.GetComponent<CharacterController>().radius * targetTrans.localScale.x;
            myRadius = charController.radius * trans.localScale.x;
        }
    }

    [ClientRpc]
    public void RpcOnTrigger(int hash)
    {
        // Clients that this NPC is not chasing ignore the replayed trigger.
        if (isLocalPlayerTarget == false || traceTarget == null)
            return;

        animator.SetTrigger(hash);
    }

    public void CallRpcOnTrigger(int hash)
    {
        SendRpcByName("RpcOnTrigger", hash);
    }

    public void OnAttackStart()
    {
        // Attack sounds play only on clients and only for Moose and Boar; other animal types stay
        // silent.
        if (isServer)
            return;

        switch (npcInfo.animalType)
        {
            case Rallaren.NpcAnimalType.Moose:
                AudioManager2.instance.PlaySoundEffect(ResourceStorage.SoundEffectType.Moose_Attack, trans.position);
                break;
            case Rallaren.NpcAnimalType.Boar:
                AudioManager2.instance.PlaySoundEffect(ResourceStorage.SoundEffectType.Boar_Attack, trans.position);
                break;
        }
    }

    public void OnAttackTrigger()
    {
        // The debug renderer shows on every client, but the hit sphere opens only where the target
        // is the local player.
        if (debug != null)
            debug.enabled = true;

        if (isLocalPlayerTarget == false || traceTarget == null)
            return;

        triggerSphere.enabled = true;

        // Each trigger starts its own timer; OnDisable stops any still pending.
        StartCoroutine(DisableTriggerAfterLifeTime());
    }

    System.Collections.IEnumerator DisableTriggerAfterLifeTime()
    {
        yield return attackEndWait;
        triggerSphere.enabled = false;
    }

    public void OnAttackEnd()
    {
        if (debug != null)
            debug.enabled = false;

        if (isLocalPlayerTarget == false || traceTarget == null)
            return;

        isAttacking = false;
    }
}
