/*
 * Keeps a UI minimap in step with the world by scaling world x/z positions into mapRect
 * coordinates. It shows member arrows, pings, NPC flock markers, a golden rabbit marker and
 * short-lived skull icons. Start computes mapRatioByWorld and loads the arrow and ping prefabs, so
 * the spawning methods must only run after it. Position updates store a target angle for each
 * arrow in traceDegrees, and Update eases each arrow toward that angle. In ping input mode the map
 * zooms, and a pointer press on it is turned back into a world position and sent to the network
 * client as a move ping.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using Lean.Pool;
using Rallaren;

public partial class Minimap : MonoBehaviour, IPointerDownHandler {
    /// <summary>
    /// Assigned in Awake; if several minimaps exist, the last one to wake is the one other code
    /// reaches.
    /// </summary>
    public static Minimap instance = null;

    public RectTransform mapRect;
    /// <summary>
    /// World width that spans the full width of mapRect; together with the rect width it fixes the
    /// scale for every marker.
    /// </summary>
    public float worldMaxWidth = 1000;

    private float mapRatioByWorld;

    // 밝기 변화
    public Image backGroundImage;
    public Image mapImage;
    /// <summary>
    /// Starting x scale of this object, used by Zoom as the scale the popup animation begins from.
    /// </summary>
    private float originScale;
    private bool isPingInputMode;
    /// <summary>
    /// Background alpha captured at Start so Unzoom can restore the dimmed look after Zoom has set
    /// both images to opaque white.
    /// </summary>
    private float imageOriginAlpha;


    void Awake() {
        instance = this;
    }

    void Start() {
        // Example: a rect 200 wide with worldMaxWidth 1000 gives 0.2, so world x 500 lands at map
        // x 100.
        mapRatioByWorld = mapRect.rect.width / worldMaxWidth;
        originScale = transform.localScale.x;

        imageOriginAlpha = backGroundImage.color.a;

        // The prefabs' own position and rotation are cached and reused as the spawn pose for every
        // arrow and ping.
        arrowPrefab = (GameObject)Resources.Load(StringConstants.UiMinimapArrow);
        arrowPosition = arrowPrefab.transform.position;
        arrowRotation = arrowPrefab.transform.rotation;

        pingPrefab = (GameObject)Resources.Load(StringConstants.UiMinimapPing);
        pingPosition = pingPrefab.transform.position;
        pingRotation = pingPrefab.transform.rotation;
    }

    /// <summary>
    /// Multiplier on deltaTime for LerpAngle; at 60 fps each frame covers about 4/60 ≈ 0.067 of the
    /// remaining angle.
    /// </summary>
    private const float arrowRotationSpeed = 4;
    private GameObject arrowPrefab, pingPrefab;
    private Vector3 arrowPosition, pingPosition;
    private Quaternion arrowRotation, pingRotation;

    /// <summary>
    /// Drives the zoom scale animation; it only advances because Update calls it every frame.
    /// </summary>
    private Util.PopupScaler scaler = new Util.PopupScaler();

    void Update() {
        scaler.Update();

        // Only arrows that have received a position change have a target angle here, and
        // OnMemberDead removes a serial from both dictionaries so this lookup stays valid.
        foreach(var pair in traceDegrees) {
            Transform trans = arrows[pair.Key];

            float origin = trans.rotation.eulerAngles.z;

            // Once the raw Euler z is within half a degree of the target, the arrow is left alone.
            float diff = Mathf.Abs(pair.Value - origin);
            if(diff < 0.5f)
                continue;

            float res = Mathf.LerpAngle(origin, pair.Value, Time.deltaTime * arrowRotationSpeed);

            trans.localRotation = Quaternion.Euler(0, 0, res);
        }


        // Four seconds after the golden rabbit spawn animation started, the marker scale is forced
        // back to 1; zero means no animation is pending.
        if(lastGoldenRabbitAnimationTime > 0 && Time.time - lastGoldenRabbitAnimationTime > 4) {
            if(goldenRabbitMarkerTrans != null) {
                goldenRabbitMarkerTrans.localScale = new Vector3(1, 1, 1);
            }
            lastGoldenRabbitAnimationTime = 0;
        }

    }




    //---------------------- 화살표 ----------------------

    public Dictionary<int, Transform> arrows = new Dictionary<int, Transform>();
    /// <summary>
    /// Target z angle for each player serial; OnMemberPositionChanged writes it and Update consumes
    /// it.
    /// </summary>
    private Dictionary<int, float> traceDegrees = new Dictionary<int, float>();
    /// <summary>
    /// Direction the arrow sprite points at rest, straight down the map; rotation angles are
    /// measured from it.
    /// </summary>
    public static Vector3 defaultArrowDirection = new Vector3(0, -1, 0);


    public bool IsExistArrow(int playerSerial) {
        return arrows.ContainsKey(playerSerial);
    }


    /// <summary>
    /// One arrow per serial, so a repeated call is ignored. The arrow is parented under mapRect,
    /// which makes its localPosition map coordinates.
    /// </summary>
    public void CreateArrow(int playerSerial, Color arrowColor, Vector3 position) {
        if(IsExistArrow(playerSerial)) return;

        GameObject go = LeanPool.Spawn(arrowPrefab, arrowPosition, arrowRotation, mapRect.transform);
        go.GetComponent<Image>().color = arrowColor;
        Transform trans = go.transform;
        trans.localPosition = WorldPositionToMapPosition(position);

        arrows.Add(playerSerial, trans);
    }




    // 월드에서 맹의 화살표가 움직일 때 호출해준다.
    public void OnMemberPositionChanged(int playerSerial, Vector3 position) {
        Transform arrow = null;
        // Serials without an arrow are ignored, so CreateArrow has to come first.
        if(!arrows.TryGetValue(playerSerial, out arrow)) {
            return;
        }

        Vector3 pos = WorldPositionToMapPosition(position);

        Vector3 diff = pos - arrow.localPosition;
        // Steps shorter than about 0.22 map units (the square root of 0.05) are dropped entirely,
        // so neither position nor heading changes on small jitter.
        if(diff.sqrMagnitude < 0.05f) {
            return;
        }

        diff.Normalize();

        // The angle comes from the normalized step direction against defaultArrowDirection; moving
        // straight down the map matches the rest direction.
        float degree = Util.Calc.GetDegree(diff, defaultArrowDirection);

        // 회전시키고 
        traceDegrees[playerSerial] = degree;

        // 옮긴다.
        arrow.localPosition = pos;
    }



    public void OnMemberDead(int playerSerial) {
        if(!IsExistArrow(playerSerial)) return;

        // Both dictionary entries are removed before the despawn, so Update never rotates an
        // object that is back in the pool.
        Transform trans = arrows[playerSerial];
        arrows.Remove(playerSerial);
        traceDegrees.Remove(playerSerial);

        LeanPool.Despawn(trans.gameObject, delay: 0);
    }





    // 월드의 위치를 화면의 위치로 반환 (canvas)
    // 월드 축소맵 이라서 월드 x, z를 맵 x, y로 변환되는것을 주의한다.
    private Vector3 WorldPositionToMapPosition(Vector3 worldPosition) {
        // The world y height is discarded; at ratio 0.2, world (100, 7, 50) becomes map (20, 10,
        // 0).
        return new Vector3(worldPosition.x * mapRatioByWorld
                           , worldPosition.z * mapRatioByWorld, 0);
    }

    private Vector3 MapPositionToWorldPosition(Vector3 mapPosition) {
        // This is the inverse mapping with world y set to 0; at ratio 0.2, map (20, 10) becomes
        // world (100, 0, 50).
        return new Vector3(mapPosition.x / mapRatioByWorld, 0, mapPosition.y / mapRatioByWorld);
    }





    public void EnablePingInput() {
        // Ping mode and zoom switch together; DisablePingInput reverses both.
        isPingInputMode = true;
        Zoom();

    }

    public void DisablePingInput() {
        isPingInputMode = false;
        Unzoom();
    }


    public void OnPointerDown(PointerEventData eventData) {
        // Presses count only while ping input mode is on.
        if(!isPingInputMode) return;

        // The pointer position is brought into mapRect's local space, the space that
        // WorldPositionToMapPosition writes, so dividing by the ratio gives a world x/z.
        Vector3 pos = mapRect.InverseTransformPoint(eventData.position);
        Vector3 worldPos = MapPositionToWorldPosition(pos);

        PingMessage pingMessage = new PingMessage();
        pingMessage.sendPlayer = Util.Get.LocalPlayer();
        pingMessage.pingType = PingType.Move;
        pingMessage.pingPosition = worldPos;
        pingMessage.target = null;
        pingMessage.targetSerial = 0;

        // The sender and position are set here; target stays empty for a move ping.
        MyNetworkManager.instance.client.Send(MsgType.Ping, pingMessage);

        // After sending, only the ping marker is hidden; ping input mode stays on until
        // DisablePingInput.
        GameScene.instance.HidePingMarker();
    }





    /// <summary>
    /// The caller keeps the returned transform and passes it to UpdatePingPosition and DestroyPing.
    /// The icon child is found by name and given the sprite for the ping type.
    /// </summary>
    public Transform CreatePing(Color pingColor, PingType pingType, Vector3 pingWorldPosition) {
        GameObject go = LeanPool.Spawn(pingPrefab, pingPosition, pingRotation, mapRect);
        go.GetComponent<Image>().color = pingColor;

        Transform pingTrans = go.transform;

        pingTrans.Find(StringConstants.Icon).GetComponent<Image>().sprite = Util.UI.GetPingIcon(pingType);

        pingTrans.localPosition = WorldPositionToMapPosition(pingWorldPosition);

        return pingTrans;
    }


    public void UpdatePingPosition(Transform ping, Vector3 pingWorldPosition) {
        ping.localPosition = WorldPositionToMapPosition(pingWorldPosition);
    }


    public void DestroyPing(Transform ping) {
        LeanPool.Despawn(ping.gameObject);
    }

    public void Zoom() {

        // The isZooming flag makes repeated calls no-ops, so the scaler is not restarted partway
        // through its animation.
        if(isZooming)
            return;

        isZooming = true;

        // Scales from originScale with 0.9 as the second value, and shows both images fully opaque
        // while zoomed.
        scaler.Start(transform, originScale, 0.9f);
        mapImage.color = Color.white;
        backGroundImage.color = Color.white;
    }

    public void Unzoom() {
        if(!isZooming)
            return;

        isZooming = false;

        // Plays the scale animation back, then restores the alpha captured in Start.
        scaler.Reverse(false);

        var color = Color.white;
        color.a = imageOriginAlpha;
        mapImage.color = color;
        backGroundImage.color = color;
    }





    //-------------------- npc --------------------

    public RectTransform npcFlockMarkersTrans;

    /// <summary>
    /// The first flockCount entries follow the flocks, and the last entry is the golden rabbit
    /// marker.
    /// </summary>
    private List<Transform> npcFlockMarkers = new List<Transform>();

    bool isZooming;
    public void OnNpcFlockPosition(NpcFlockPositionMessage message) {

        int flockCount = message.flockInfos.Length;

        // The markers are built only once, on the first message; for 3 flocks that is 4 markers
        // with index 3 for the golden rabbit. Later messages index this list with their own
        // flockCount.
        if(npcFlockMarkers.Count <= 0) {
            GameObject npcFlockMarkerPrefab = (GameObject)Resources.Load(StringConstants.UiNpcFlockMarker);

            for(int i = 0; i < flockCount + 1; ++i) {
                GameObject marker = LeanPool.Spawn(npcFlockMarkerPrefab, Vector3.zero, Quaternion.identity, npcFlockMarkersTrans);

                if(i < flockCount) {
                    marker.transform.GetComponent<Image>().sprite = ResourceStorage.instance.GetNpcIcon(message.flockInfos[i].animalType);
                }
                else {
                    marker.transform.GetComponent<Image>().sprite = ResourceStorage.instance.goldenRabbitIcon;
                    marker.SetActive(false);
                    goldenRabbitMarkerTrans = marker.transform;
                }


                npcFlockMarkers.Add(marker.transform);
            }
        }

        for(int i = 0; i < flockCount; ++i) {
            npcFlockMarkers[i].localPosition = WorldPositionToMapPosition(message.flockInfos[i].flockPosition);
        }





        // golden rabbit

        if(message.goldenRabbitFlockPosition.x <= 0) {
            npcFlockMarkers[flockCount].gameObject.SetActive(false);
        }
        else {
            GameObject goldenMarker = npcFlockMarkers[flockCount].gameObject;

            // The spawn effect (scale 15, shrink coroutine, sound, timestamp) plays only when the
            // marker goes from hidden to shown.
            if(!goldenMarker.activeSelf) {
                goldenMarker.transform.localScale = new Vector3(15, 15, 1);
                StartCoroutine(GoldenRabbitMarkerAnimation(goldenMarker.transform));
                AudioManager2.instance.PlaySoundEffect(ResourceStorage.SoundEffectType.GoldenRabbit_Gen, Vector3.zero);
                lastGoldenRabbitAnimationTime = Time.time;
            }

            goldenMarker.SetActive(true);
            goldenMarker.transform.localPosition = WorldPositionToMapPosition(message.goldenRabbitFlockPosition);
        }
    }

    float lastGoldenRabbitAnimationTime;

    Transform goldenRabbitMarkerTrans;

    /// <summary>
    /// Shrinks the scale by 4.5 per second; going from 15 to 1 takes about 3.1 s, which is inside
    /// the 4 s reset in Update.
    /// </summary>
    IEnumerator GoldenRabbitMarkerAnimation(Transform markerTrans) {
        Vector3 scale;

        while(true) {
            yield return waitFrame;
            scale = markerTrans.localScale;
            scale.x = scale.y = scale.x - Time.deltaTime * 4.5f;
            if(scale.x <= 1) {
                scale.x = scale.y = 1;
                markerTrans.localScale = scale;
                break;
            }
            markerTrans.localScale = scale;
        }
    }

    public void AddSkullIcon(Vector3 worldPosition, float duration) {
        // Each call loads the flock marker prefab, tints it blue, swaps in the skull sprite,
        // starts it at scale 3 and despawns it after the given duration.
        GameObject prefab = (GameObject)Resources.Load(StringConstants.UiNpcFlockMarker);
        var spawn = LeanPool.Spawn(prefab, Vector3.zero, Quaternion.identity, npcFlockMarkersTrans);
        var trans = spawn.transform;
        trans.GetComponent<Image>().sprite = ResourceStorage.instance.skullIcon;
        trans.GetComponent<Image>().color = new Color(0.239f, 0.498f, 1, 1);
        trans.localPosition = WorldPositionToMapPosition(worldPosition);
        trans.localScale = new Vector3(3,3,3);

        StartCoroutine(SkullIconAnimation(trans, duration));
    }

    /// <summary>
    /// Shrinks by 2 per second, so from 3 down to 1 in one second, then holds at 1. The expiry
    /// check runs before scaling, so with a duration of 0 the icon still lasts one frame.
    /// </summary>
    IEnumerator SkullIconAnimation(Transform markerTrans, float duration) {
        Vector3 scale;
        float spawnTime = Time.time;

        while(true) {
            if(Time.time - spawnTime > duration) {
                LeanPool.Despawn(markerTrans.gameObject);
                break;
            }

            scale = markerTrans.localScale;
            scale.x = scale.y = scale.x - Time.deltaTime * 2;
            if(scale.x <= 1) {
                scale.x = scale.y = 1;
                markerTrans.localScale = scale;
            }
            else {
                markerTrans.localScale = scale;
            }
            yield return waitFrame;
        }
    }

    /// <summary>
    /// A single shared yield instruction that both marker coroutines reuse every frame.
    /// </summary>
    private static WaitForEndOfFrame waitFrame = new WaitForEndOfFrame();
}
