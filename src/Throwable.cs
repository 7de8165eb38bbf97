/*
 * Drives a thrown piece of meat over the network: the server moves it and detects its landing,
 * while clients only spin and show it. StartToThrow waits, starts the flight, then makes the meat
 * visible and sends a pop RPC. On the server, Update steps the projectile each frame until it is
 * close to the ground or nothing is found below it. It then snaps the meat onto the NavMesh, turns
 * on the circle and sends a landing RPC. The synced isVisible and isCircleOn flags reach clients
 * through their hooks, which switch the mesh, HUD, circle and collider.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Networking;
using UnityEngine.Rendering;
using Rallaren;

public partial class Throwable : NetworkBehaviour
{
    private static float rotationSpeed = 90f;
    /// <summary>
    /// These waits are static, so every instance shares the same two delays.
    /// </summary>
    public static WaitForSeconds meatPopupWait = new WaitForSeconds(Constants.meatPopupWaitingTime);
    public static WaitForSeconds meatVisibleWait = new WaitForSeconds(0.2f);

    public SphereCollider sphere; //충돌체
    public MeshRenderer meshRenderer;
    public GameObject mesh;
    public GameObject hud;
    public GameObject circle;

    [SyncVar(hook = "OnIsCircleOn")]
    public bool isCircleOn;
    [SyncVar(hook = "OnIsVisible")]
    public bool isVisible;

    private bool isThrowing = false; //포물선 운동 중?
    private float nowYDegree;
    private Vector3 velocity;
    private Transform trans;
    private Transform meshTrans;

    void Start()
    {
        trans = transform;
        meshTrans = mesh.transform;

        // Server and bot processes never render the meat, so its visuals start hidden there.
        if (StartGameServer.isServer || StartGameBot.isBot)
        {
            mesh.SetActive(false);
            hud.SetActive(false);
        }
    }

    /// <summary>
    /// Resets every flag, the velocity and the spin, and stops pending throw coroutines, so the
    /// next enable starts from a hidden, idle state.
    /// </summary>
    void OnDisable()
    {
        StopAllCoroutines();
        isCircleOn = false;
        isVisible = false;
        isThrowing = false;
        velocity = Vector3.zero;
        mesh.SetActive(false);
        hud.SetActive(false);
        nowYDegree = 0f;
    }

    public override void OnStartClient()
    {
        // Turns the collider off first, then replays the current synced values through the hooks
        // so a client that joins late matches the present state.
        sphere.enabled = false;
        OnIsVisible(isVisible);
        OnIsCircleOn(isCircleOn);
        SettingShadow();
    }

    public void StartToThrow(Vector3 velocity_)
    {
        StartCoroutine(InternalStartToThrow(velocity_));
    }

    IEnumerator InternalStartToThrow(Vector3 velocity_)
    {
        // Flight begins only after the popup delay, and the meat stays hidden for a further 0.2 s
        // of flight before it is shown.
        yield return meatPopupWait;

        isThrowing = true;
        velocity = velocity_;

        yield return meatVisibleWait;

        isVisible = true;

        CallRpcMeatPop();
    }

    void Update()
    {
        if (isServer)
        {
            if (isThrowing) //고기를 던지는 중이라면
            {
                var pos = trans.position;

                //던지는 중
				ProjectileHelper.UpdateProjectile(ref pos, ref velocity, Constants.gravity, Time.deltaTime);

                // 바닥에 표시할 Ray
                RaycastHit hitInfo;
                // Casts from the position before this frame's step, straight down along the
                // object's up axis, with a 0.05 radius and a 100-unit range.
                bool hit = Physics.SphereCast(trans.position, 0.05f, -trans.up, out hitInfo, 100f);

                // 바닥에 충분히 가까우면 Ray의 hitInfo에 바닥 위치 저장
                if ((hit && hitInfo.distance < 0.2f) || !hit)
                {
                    // When nothing was hit, the projected position is sampled instead. The NavMesh
                    // search uses the same 100-unit radius.
                    Vector3 sample_pos = hit ? hitInfo.point : trans.position;

                    // 고기가 공중에 떠있지 않도록 보정
                    NavMeshHit navhit;
                    if (NavMesh.SamplePosition(sample_pos, out navhit, 100f, NavMesh.AllAreas))
                    {
                        pos = navhit.position;
                        pos.y += 0.2f;
                    }
                    else
                    {
                        // If no NavMesh point is found, this keeps the projected x and z and
                        // places the meat 0.2 above the sampled height.
                        pos.y = sample_pos.y + 0.2f;
                    }

                    isThrowing = false;
                    isCircleOn = true;

                    CallRpcMeatLanding();
                }

                trans.position = pos;
            }
        }
        else
        {
            // Client-only spin at 90 degrees per second, wrapped so the angle stays within 0 to
            // 360. The -90 on x tilts the mesh model on every frame.
            nowYDegree += rotationSpeed * Time.deltaTime;
            if (nowYDegree > 360f)
            {
                nowYDegree -= 360f;
            }
            meshTrans.localRotation = Quaternion.Euler(new Vector3(-90, nowYDegree, 0));
        }
    }

    public void OnIsVisible(bool changed)
    {
        // Assigning the field here stores the synced value, because a hook replaces the automatic
        // assignment in UNET.
        isVisible = changed;
        mesh.SetActive(isVisible && !StartGameBot.isBot);
        hud.SetActive(isVisible && !StartGameBot.isBot);
    }

    public void OnIsCircleOn(bool changed)
    {
        isCircleOn = changed;

        // The circle object is optional. The collider is enabled only while the circle is on, so
        // the meat can be touched only after it lands.
        if (circle != null)
        {
            circle.SetActive(isCircleOn);
        }

        if (isCircleOn)
        {
            sphere.enabled = true;
        }
        else
        {
            sphere.enabled = false;
        }
    }

    public void SettingShadow()
    {
        // High, which is also the default when unset, casts shadows. Any other value turns
        // them off.
        int graphicsQuality = PlayerPrefs.GetInt(StringConstants.GraphicsQuality, (int)GraphicsQualityType.High);

        if (graphicsQuality == (int)GraphicsQualityType.High)
        {
            meshRenderer.shadowCastingMode = ShadowCastingMode.On;
        }
        else
        {
            meshRenderer.shadowCastingMode = ShadowCastingMode.Off;
        }
    }

    [ClientRpc]
    public void RpcMeatPop()
    {
        if (AudioManager2.instance != null && trans != null)
        {
            AudioManager2.instance.PlaySoundEffect(ResourceStorage.SoundEffectType.Meat_Pop, trans.position);
        }
    }

    [ClientRpc]
    public void RpcMeatLanding()
    {
        if (trans == null || ResourceStorage.instance == null || AudioManager2.instance == null)
            return;

        // The effect is scaled by how much the meat exceeds scale 1: a scale of 1.5 gives an
        // effect of 0.5, and a scale of 1 gives 0.
        float effect_scale = trans.localScale.x - 1f;
        ResourceStorage.instance.PlayEffect(ResourceStorage.instance.meatLandingEffect,
            trans.position, Quaternion.identity,
            new Vector3(effect_scale, effect_scale, effect_scale),
            ResourceStorage.EffectType.Meat);

        AudioManager2.instance.PlaySoundEffect(ResourceStorage.SoundEffectType.Meat_Landing, trans.position);

    }

    /// <summary>
    /// Passes the name of the matching ClientRpc to SendRpcByName, so the server-side code can
    /// trigger it.
    /// </summary>
    public void CallRpcMeatPop()
    {
        SendRpcByName("RpcMeatPop");
    }

    public void CallRpcMeatLanding()
    {
        SendRpcByName("RpcMeatLanding");
    }
}
