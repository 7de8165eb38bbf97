/*
 * Shows a ping icon that tracks a world object on screen and, when pressed, sends a ping about
 * that object through the network client and then hides the marker. Setting supplies the target
 * and ping type, OnDisable clears them, and Update moves the icon to the target's screen position
 * each frame.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using Util;
using Rallaren;

public partial class CircleMarker : MonoBehaviour, IPointerDownHandler {
    public Image iconImage;
    PingType pingType;
    Camera mainCamera;
    Transform trans, targetTrans;
    GameObject target;
    PopupScaler scaler = new PopupScaler();
    void Awake() {
        trans = transform;
    }
    void OnDisable() {
        target = null;
        targetTrans = null;
    }
    void OnEnable() {
        scaler.Start(transform, 0, 1);
        // The camera is looked up only on the first enable and reused afterwards.
        if(mainCamera == null) {
            mainCamera = GameObjectCache.instance.mainCamera.GetComponent<Camera>();
        }
    }
    public void Setting(GameObject target_, PingType pingType_) {
        target = target_;
        targetTrans = target.transform;
        pingType = pingType_;
        iconImage.sprite = UI.GetPingIcon(pingType);
    }
    void Update() {
        scaler.Update();
        if(target != null) {
            trans.position = mainCamera.WorldToScreenPoint(targetTrans.position);
        }
    }
    public void OnPointerDown(PointerEventData eventData) {
        GameObject t = target;
        // Cave pings send no target object and a serial of 0, only the position.
        if(pingType == PingType.Cave) {
            t = null;
        }
        int serial = 0;
        // The serial comes from the first of PlayerInfo, NpcInfo or Meat found on the target, and
        // stays 0 if none is present.
        if(t != null) {
            PlayerInfo player = t.GetComponent<PlayerInfo>();
            if(player != null) {
                serial = player.serial;
            }
            else {
                NpcInfo npc = t.GetComponent<NpcInfo>();
                if(npc != null) {
                    serial = npc.serial;
                }
                else {
                    Meat meat = t.GetComponent<Meat>();
                    if(meat != null) {
                        serial = meat.serial;
                    }
                }
            }
        }
        PingMessage baseMessage = new PingMessage();
        baseMessage.sendPlayer = Get.LocalPlayer();
        baseMessage.pingType = pingType;
        // This reads targetTrans even for Cave pings, so Setting must have run before a press
        // arrives.
        baseMessage.pingPosition = targetTrans.position;
        baseMessage.target = t;
        baseMessage.targetSerial = serial;
        MyNetworkManager.instance.client.Send(MsgType.Ping, baseMessage);
        GameScene.instance.HidePingMarker();
    }
}
