/*
 * Shared client and server helpers, grouped into static classes. PopupScaler animates a
 * transform's scale along a sine curve, growing in and optionally shrinking out before destroying
 * or despawning the object. ClientConfig holds network tuning values, overwritten key by key from
 * a JSON object. Get.NetworkConnectionConfig copies those values into the client connection
 * config, while the server uses fixed values. The other classes wrap lookups over GameObjectCache
 * and PlayerPrefs, command-line parsing, weighted random choice, pooled UI overlays tracked by
 * static fields, and platform and gameplay predicates.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using System;
using System.Text;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Lean.Pool;
using Rallaren;
using Random = UnityEngine.Random;

namespace Util
{
    /**
     * 표창/힐하우스 스포닝 애니메이션 스케일러
     */
    public class PopupScaler
    {
        /// <summary>
        /// The transform being scaled. Update does nothing while it is null.
        /// </summary>
        Transform target;
        float startScale;
        float endScale;
        bool isDone;
        bool isReversed;
        bool isDestroyWhenReversed;
        bool isDespawn;

        /// <summary>
        /// Each second advances the angle by maxRad * 6.6666, so a full grow from scale 0 takes
        /// about 0.15 s whatever endScale is.
        /// </summary>
        static float animatedTime = 6.6666f;

        /// <summary>
        /// These are angles in radians whose sines are the end and current scales. Update walks
        /// nowRad and shows sin(nowRad), which eases out near the top.
        /// </summary>
        float maxRad;
        float nowRad;

        System.Action doneCallback;

        public PopupScaler()
        {
            
        }

        /// <summary>
        /// Resets the flags and angles for a new forward run; Update must then be called each
        /// frame. An endScale above 1 has no arcsine, so the method logs and returns with the
        /// angles untouched. Example: startScale 0 and endScale 1 give nowRad 0 and maxRad π/2 ≈
        /// 1.571.
        /// </summary>
        public void Start(Transform target_, float startScale_ = 0f, float endScale_ = 1f, System.Action doneCallback_ = null)
        {
            target = target_;
            startScale = startScale_;
            endScale = endScale_;
            doneCallback = doneCallback_;

            if (endScale > 1.0f)
            {
                Debug.LogError("endScale must be equal or lower than 1.");
                return;
            }

            isDone = false;
            isReversed = false;

            maxRad = Mathf.Asin(endScale);
            nowRad = Mathf.Asin(startScale);

            // The z scale starts at 0 and becomes sinScale on the first Update.
            target.localScale = new Vector3(startScale, startScale, 0);
        }

        /// <summary>
        /// Starts the shrink-out, at most once per Start, because isReversed is cleared only there.
        /// If the grow has not finished and destroyWhenDone is set, the object is removed at once
        /// instead of animating down.
        /// </summary>
        public void Reverse(bool destroyWhenDone = true, bool isDespawn_ = true)
        {
            if (isReversed)
                return;

            if (target != null && !isDone && destroyWhenDone)
            {
                if(isDespawn_)
                {
                    LeanPool.Despawn(target.gameObject, 0f);
                }
                else
                {
                    GameObject.Destroy(target.gameObject);
                }
                return;
            }

            isDone = false;

            isReversed = true;

            // Update reads these two values and removes the object only after the scale falls to
            // startScale.
            isDestroyWhenReversed = destroyWhenDone;
            isDespawn = isDespawn_;
        }

        public void Update()
        {
            if (target == null || isDone)
                return;

            float sinScale = 0f;
            // The step scales with maxRad, so a smaller endScale takes the same time. Example at
            // 60 fps with endScale 1: 1.571 * 6.6666 / 60 ≈ 0.175 rad per frame, reaching π/2 in
            // about 9 frames.
            float radStep = maxRad * animatedTime * Time.deltaTime;
            if (!isReversed)
            {
                nowRad += radStep;
            }
            else
            {
                nowRad -= radStep;
            }

            // Overshoot is clamped to maxRad so the final scale equals endScale exactly.
            // doneCallback fires when the forward run ends.
            if(nowRad > maxRad)
            {
                nowRad = maxRad;
                isDone = true;

                sinScale = Mathf.Sin(nowRad);
                if (doneCallback != null)
                {
                    doneCallback();
                }
            }
            else
            {
                sinScale = Mathf.Sin(nowRad);
            }

            // A run ends when the scale reaches startScale, which pins the scale there. If
            // requested, the object is despawned through LeanPool or destroyed, and the scale is
            // then not written.
            if (sinScale <= startScale)
            {
                sinScale = startScale;
                isDone = true;

                if (isDestroyWhenReversed)
                {
                    if (isDespawn)
                    {
                        LeanPool.Despawn(target.gameObject, 0f);
                    }
                    else
                    {
                        GameObject.Destroy(target.gameObject);
                    }
                    return;
                }
            }

            target.localScale = new Vector3(sinScale, sinScale, sinScale);
        }
    }


    /// <summary>
    /// Client network tuning with built-in defaults. Get.NetworkConnectionConfig reads the
    /// instance, so Parse must run before the client config is built for parsed values to take
    /// effect.
    /// </summary>
    public class ClientConfig
    {
        public static ClientConfig instance 	= new ClientConfig();

        /// <summary>
        /// Integer QosType values. Their order decides channel ids, because each AddChannel call
        /// takes the next id.
        /// </summary>
        public int[] channelTypes 					= new int[] 
        	{
        		(int) QosType.Reliable, 
        		(int) QosType.Unreliable, 
        		(int) QosType.UnreliableFragmented, 
        		(int) QosType.AllCostDelivery
        	};
        public int networkDropThreshold 			= 95;
        public int overflowDropThreshold 			= 30;
        public int minUpdateTimeout 				= 10;
        public int packetSize 						= 1470;
        public int fragmentSize 					= 1300;
        /// <summary>
        /// Defaults to 256, unlike the fixed 2048 the server uses.
        /// </summary>
        public int maxSentMessageQueueSize          = 256;

        // server setting
        public bool isEnterableServer 				= true;
        public string noticeMessage 				= String.Empty;

        public int allowedMaxLatency                = 350;

        /// <summary>
        /// Overwrites only the fields whose keys are present; absent keys keep their previous
        /// values. A present channelTypes array replaces the whole list, and an empty array leaves
        /// no channels. ToObject throws when a token cannot convert to the target type.
        /// </summary>
        public void Parse(Newtonsoft.Json.Linq.JObject config)
        {
	        Newtonsoft.Json.Linq.JToken channelTypesToken = null;
            if (config.TryGetValue("channelTypes", out channelTypesToken))
            {
                Newtonsoft.Json.Linq.JArray channelTypesJArray  = channelTypesToken.ToObject<Newtonsoft.Json.Linq.JArray>();
                int length                                      = channelTypesJArray.Count;
                channelTypes                                    = new int[length];
                for (int i = 0; i < length; ++i)
                {
                    channelTypes[i] = channelTypesJArray[i].ToObject<int>();
                }
            }
	        Newtonsoft.Json.Linq.JToken networkDropThresholdToken = null;
            if (config.TryGetValue("networkDropThreshold", out networkDropThresholdToken))
            {
                networkDropThreshold = networkDropThresholdToken.ToObject<int>();
            }
	        Newtonsoft.Json.Linq.JToken overflowDropThresholdToken = null;
            if (config.TryGetValue("overflowDropThreshold", out overflowDropThresholdToken))
            {
                overflowDropThreshold = overflowDropThresholdToken.ToObject<int>();
            }
	        Newtonsoft.Json.Linq.JToken minUpdateTimeoutToken = null;
            if (config.TryGetValue("minUpdateTimeout", out minUpdateTimeoutToken))
            {
                minUpdateTimeout = minUpdateTimeoutToken.ToObject<int>();
            }
	        Newtonsoft.Json.Linq.JToken packetSizeToken = null;
            if (config.TryGetValue("packetSize", out packetSizeToken))
            {
                packetSize = packetSizeToken.ToObject<int>();
            }
	        Newtonsoft.Json.Linq.JToken fragmentSizeToken = null;
            if (config.TryGetValue("fragmentSize", out fragmentSizeToken))
            {
                fragmentSize = fragmentSizeToken.ToObject<int>();
            }
	        Newtonsoft.Json.Linq.JToken queueSizeToken = null;
            // The JSON key is queueSize, not the field's name.
            if (config.TryGetValue("queueSize", out queueSizeToken))
            {
                maxSentMessageQueueSize = queueSizeToken.ToObject<int>();
            }
	        Newtonsoft.Json.Linq.JToken isEnterableServerToken = null;
            if (config.TryGetValue("isEnterableServer", out isEnterableServerToken))
            {
                isEnterableServer = isEnterableServerToken.ToObject<bool>();
            }
	        Newtonsoft.Json.Linq.JToken noticeMessageToken = null;
            if (config.TryGetValue("noticeMessage", out noticeMessageToken))
            {
                noticeMessage = noticeMessageToken.ToString();
            }
	        Newtonsoft.Json.Linq.JToken allowedMaxLatencyToken = null;
            if (config.TryGetValue("allowedMaxLatency", out allowedMaxLatencyToken))
            {
                allowedMaxLatency = allowedMaxLatencyToken.ToObject<int>();
            }
        }
    }

    /// <summary>
    /// Each setter reads the parameter first and writes only when the value differs. Repeated calls
    /// with the same value therefore leave the Animator untouched.
    /// </summary>
    public class Animation
    {
        public static void SetParamBool(Animator animator, int hash, bool value)
        {
            if (animator.GetBool(hash) != value)
            {
                animator.SetBool(hash, value);
            }
        }

        public static void SetParamInt(Animator animator, string name, int value)
        {
            if (animator.GetInteger(name) != value)
            {
                animator.SetInteger(name, value);
            }
        }

        public static void SetParamInt(Animator animator, int hash, int value)
        {
            if (animator.GetInteger(hash) != value)
            {
                animator.SetInteger(hash, value);
            }
        }

        public static void SetParamFloat(Animator animator, int hash, float value)
        {
            // Mathf.Epsilon is the smallest positive float, so the value is written on any nonzero
            // difference.
            if (Math.Abs(animator.GetFloat(hash) - value) > Mathf.Epsilon)
            {
                animator.SetFloat(hash, value);
            }
        }

    }

    public partial class Get
    {
        /// <summary>
        /// The cached local player. A destroyed object also compares equal to null in Unity, which
        /// triggers a rescan.
        /// </summary>
        static GameObject               localPlayer;

        /// <summary>
        /// Clears both cached references so the next LocalPlayer call searches again.
        /// </summary>
        public static void ResetOnClient()
        {
            localPlayer = null;
            MessageHandlerOnClient.localSync = null;
        }

        /// <summary>
        /// Scans the player list only while the cache is empty. Without a break, the last player
        /// flagged isLocalPlayer wins. If none is found, the cache stays null and the next call
        /// scans again. Every player in the list must carry a NetworkIdentity.
        /// </summary>
        public static GameObject LocalPlayer()
        {
            if (localPlayer == null)
            {
                List<GameObject>                players = GameObjectCache.instance.GetObjectList(ObjectListType.Player);
                int                             length  = players.Count;
                for (int i = 0; i < length; ++i)
                {
                    GameObject                  player  = players[i];
                    NetworkIdentity             id      = player.GetComponent<NetworkIdentity>();
                    if (id.isLocalPlayer)
                    {
                        localPlayer = player;
                    }
                }
            }
            return localPlayer;
        }

        /// <summary>
        /// Linear scan that returns the first player whose serial matches, or null. Every player in
        /// the list must carry a PlayerInfo.
        /// </summary>
        public static PlayerInfo PlayerFromSerial(int playerSerial)
        {
            List<GameObject>                players   = GameObjectCache.instance.GetObjectList(ObjectListType.Player);
            int                             length    = players.Count;
            for (int i = 0; i < length; ++i)
            {
                GameObject                  player    = players[i];
                PlayerInfo                  pi        = player.GetComponent<PlayerInfo>();
                if (pi.serial == playerSerial)
                {
                    return pi;
                }
            }

            return null;
        }

        public static GameMode GameModeOnServer()
        {
            return GameMode.instance;
        }

        /// <summary>
        /// Uses the value after the first -port argument, so "-port 9000" gives 9000; otherwise the
        /// port is 7777. int.Parse throws on a non-numeric value.
        /// </summary>
        public static int PortFromCommandLineArgs()
        {
            int                 port    = 7777;
            string[]            args    = System.Environment.GetCommandLineArgs();
            for (int i = 0; i < args.Length; ++i)
            {
                if (args[i] == "-port")
                {
                    port = int.Parse(args[i + 1]);
                    break;
                }
            }
            return port;
        }

        /// <summary>
        /// Returns the argument that follows the first -logFile, or none.txt when the flag is
        /// absent.
        /// </summary>
        public static string LogFilePath()
        {
            string[]            args    = System.Environment.GetCommandLineArgs();
            for (int i = 0; i < args.Length; ++i)
            {
                if (args[i] == "-logFile")
                {
                    return args[i + 1];
                }
            }
            return "none.txt";
        }

        /// <summary>
        /// Server connections use fixed values, while client connections copy
        /// ClientConfig.instance. Both then receive the same timing and ack settings below.
        /// </summary>
        public static ConnectionConfig NetworkConnectionConfig(bool isServer = false)
        {
            ConnectionConfig            config      = new ConnectionConfig();

            if (isServer)
            {
                config.AddChannel       (QosType.Reliable);
                config.AddChannel       (QosType.Unreliable);
                config.AddChannel       (QosType.UnreliableFragmented);
                config.AddChannel       (QosType.AllCostDelivery);
                config.NetworkDropThreshold             = 95;                       // (1 - threshold / 255) * 100 => 62%
                config.OverflowDropThreshold            = 30;   // 10 ~ 30 range
                config.MinUpdateTimeout                 = 10;
                config.PacketSize                       = 1470;
                config.FragmentSize                     = 1300;
                config.MaxSentMessageQueueSize          = 2048;
            }
            else
            {
                ClientConfig                local       = ClientConfig.instance;
                for (int i = 0; i < local.channelTypes.Length; ++i)
                {
                    // Channels are added in list order, so each channel id matches its position in
                    // channelTypes.
                    config.AddChannel       ((QosType)  local.channelTypes[i]);
                }
                // The casts truncate out-of-range values rather than failing; for example, a
                // threshold of 300 becomes (byte) 44.
                config.NetworkDropThreshold             = (byte)    local.networkDropThreshold;
                config.OverflowDropThreshold            = (byte)    local.overflowDropThreshold;
                config.MinUpdateTimeout                 = (uint)    local.minUpdateTimeout;
                config.PacketSize                       = (ushort)  local.packetSize;
                config.FragmentSize                     = (ushort)  local.fragmentSize;
                config.MaxSentMessageQueueSize          = (ushort)  local.maxSentMessageQueueSize;
            }

            config.SendDelay           = 2u;
            config.InitialBandwidth    = 0;
            config.ConnectTimeout      = 2000;
            config.PingTimeout         = 1500;
            config.DisconnectTimeout   = 6000;
            config.AcksType            = ConnectionAcksType.Acks128;
            config.AckDelay            = 1u;
            return config;
        }
        /// <summary>
        /// Reads the last stored level, defaulting to 1. When the level-down flag is set and the
        /// level is above 10, it drops by 10: 15 becomes 5, while 10 stays 10.
        /// </summary>
        public static int StartLevel()
        {
            int         exLevel     = PlayerPrefs.GetInt(StringConstants.LastLevel, 1);
            int         needLevelDown = PlayerPrefs.GetInt(StringConstants.NeedLevelDown, (int)BooleanType.False);
            if (needLevelDown == (int)BooleanType.True && exLevel > 10)
            {
                exLevel -= 10;
            }

            return exLevel; 
        }

        /// <summary>
        /// Returns the stored total kill points minus a fixed price per unlocked skin and per
        /// unlocked skill. The result is not clamped at zero.
        /// </summary>
        public static int CurrentKillPoint()
        {
            int     curKillPoint    = PlayerPrefs.GetInt(StringConstants.TotalKillPoint, 0);
            int[]   skinUnlocklist  = Get.UnlockItemsByKillPoint(StringConstants.UnlockSkins);
            if(skinUnlocklist != null)
            {
                curKillPoint        -= skinUnlocklist.Length * Constants.skinUnlockPayPoint;
            }

            int[]   skillUnlocklist = Get.UnlockItemsByKillPoint(StringConstants.UnlockSkills);
            if(skillUnlocklist != null)
            {
                curKillPoint        -= skillUnlocklist.Length * Constants.skillUnlockPayPoint;
            }

            return curKillPoint;
        }

        /// <summary>
        /// Parses the comma-separated ints stored under the key, returning null when the string is
        /// missing or empty. Empty pieces are skipped, so "3,,7," yields {3, 7}. The first pass
        /// counts the pieces so the array can be sized exactly, and int.Parse throws on any other
        /// non-numeric piece.
        /// </summary>
        public static int[] UnlockItemsByKillPoint(string itemStorageKey)
        {
            string                                  unlockItems     = PlayerPrefs.GetString(itemStorageKey);
            if (unlockItems.Length <= 0)
            {
                return null;
            }

            string[]                                split           = unlockItems.Split(',');
            int                                     count           = 0;
            for (int i = 0; i < split.Length; ++i)
            {
                if (split[i].Length <= 0 
                    || split[i] == ",")
                {
                    continue;
                }
                ++count;
            }

            int[]                                   result          = new int[count];
            int                                     index           = 0;
            for (int i = 0; i < split.Length; ++i)
            {
                if (split[i].Length <= 0 
                    || split[i] == ",")
                {
                    continue;
                }
                result[index++] = int.Parse(split[i]);
            }
            return result;
        }
    }

    public class Calc
    {
        /// <summary>
        /// Makes a weighted choice. A roll in [0, sum] is reduced by each weight in turn, and the
        /// first index that brings it to zero or below wins. Example with {1, 3}: a roll of 2.5
        /// leaves 1.5 after index 0 and -1.5 after index 1, so 1 is returned. The final return
        /// covers rounding left after the loop, and an empty array gives -1.
        /// </summary>
        public static int GetRandomIndex(float[] probabilities)
        {
            float                                       sum                 = 0.0f;
            int                                         probLength          = probabilities.Length;
            for (int i = 0; i < probLength; ++i)
            {
                sum                                     += probabilities[i];
            }
            float                                       inDice              = Random.Range(0.0f, sum);
            for (int i = 0; i < probLength; ++i)
            {
                inDice                                  -= probabilities[i];
                if (inDice <= 0.0f)
                {
                    return i;
                }
            }
            return probabilities.Length - 1;
        }
        public static float GetDegree(Vector3 from, Vector3 to)
        {
            // Atan2 gives degrees in (-180, 180]; doubling and adding 360 maps that into (0, 720].
            // Example: from (0,0) to (0,1) gives 90 * 2 + 360 = 540.
            return Mathf.Atan2(to.y - from.y, to.x - from.x) * 180 / Mathf.PI * 2.0f + 360.0f;
        }

        /// <summary>
        /// Accepts "(x, y, z)" or "x, y, z". Components past the third are ignored, fewer than
        /// three throws, and float.Parse follows the current culture's number format.
        /// </summary>
        public static Vector3 StringToVector3(string sVector)
        {
            // Remove the parentheses
            if (sVector.StartsWith ("(") && sVector.EndsWith (")")) 
            {
                sVector = sVector.Substring(1, sVector.Length-2);
            }

            // split the items
            string[] sArray = sVector.Split(',');

            // store as a Vector3
            Vector3 result = new Vector3(
                float.Parse(sArray[0]),
                float.Parse(sArray[1]),
                float.Parse(sArray[2]));

            return result;
        }

        public static void HudRootScale(Transform hudRootTrans, 
                                        float orgHudRootScale, 
                                        float bodyScaleIncreaseRate)
        {
            // Dividing by the body's growth rate keeps the HUD from growing with the body, while
            // viewIncreaseRate scales it with the view. Example: org 1, body rate 2 and view rate
            // 1 give Constants.hudRootScale / 2.
            float           hudRootScaleRate    = orgHudRootScale * Constants.hudRootScale / bodyScaleIncreaseRate * TargetFollow.instance.viewIncreaseRate;
            hudRootTrans.localScale             = Vector3.one * hudRootScaleRate;
        }
    }

    public partial class UI
    {
        /// <summary>
        /// Single shared instances. A non-null value means one is spawned, and the Attach methods
        /// then refuse to spawn a second.
        /// </summary>
        public static GameObject        dimmed;
        public static GameObject        progress;
        static GameObject               dimmedPrefab;
        static GameObject               progressPrefab;
        static GameObject               messageBoxPrefab;

        /// <summary>
        /// Does nothing when a dimmed overlay exists or in bot mode. The prefab is loaded from
        /// Resources once and reused, and the overlay is spawned from the pool under the canvas.
        /// </summary>
        public static void AttachDimmed(GameObject canvas)
        {
            if(dimmed != null || StartGameBot.isBot)
            {
                return;
            }

            if(dimmedPrefab == null)
            {
                dimmedPrefab                    = (GameObject)Resources.Load(StringConstants.UiDimmed);
            }

            dimmed                              = LeanPool.Spawn(dimmedPrefab, dimmedPrefab.transform.position, dimmedPrefab.transform.rotation, canvas.transform);
        }

        /// <summary>
        /// Returns the overlay to the pool and clears the reference, so a later Attach spawns a
        /// fresh one.
        /// </summary>
        public static void DetachDimmed()
        {
            if(dimmed == null)
            {
                return;
            }

            LeanPool.Despawn(dimmed);
            dimmed                              = null;
        }

        public static void AttachProgress(GameObject canvas)
        {
            if(progress != null || StartGameBot.isBot)
            {
                return;
            }

            if(progressPrefab == null)
            {
                progressPrefab                  = (GameObject)Resources.Load(StringConstants.UiProgress);
            }

            progress                            = LeanPool.Spawn(progressPrefab, progressPrefab.transform.position, progressPrefab.transform.rotation, canvas.transform);
        }

        public static void DetachProgress()
        {
            if(progress == null)
            {
                return;
            }

            LeanPool.Despawn(progress);
            progress                            = null;
        }

        /// <summary>
        /// In bot mode this only logs the message. Otherwise it reuses an existing dimmed overlay,
        /// or attaches one and marks the box as its owner through needDimmedDestroy. Each call
        /// spawns a new box from the pool.
        /// </summary>
        public static void PopupMessageBox(GameObject canvas, string message, Action okCallback = null, Action noCallback = null, string title = "")
        {
            if(StartGameBot.isBot)
            {
                Debug.Log("PopupMessageBox : " + message);
                return;
            }

            bool                        needDimmedDestroy   = false;
            if(dimmed == null)
            {
                AttachDimmed(canvas);
                needDimmedDestroy   = true;
            }

            if(messageBoxPrefab == null)
            {
                messageBoxPrefab                            = (GameObject) Resources.Load(StringConstants.UiMessageBox);
            }

            GameObject                  messageBoxGo        = LeanPool.Spawn(messageBoxPrefab, messageBoxPrefab.transform.position, messageBoxPrefab.transform.rotation, canvas.transform);
            MessageBox                  messageBox          = messageBoxGo.GetComponent<MessageBox>();
                                        messageBox.text.text     = message;
                                        messageBox.needDimmedDestroy = needDimmedDestroy;
                                        messageBox.okCallback   = okCallback;
                                        messageBox.noCallback   = noCallback;
                                        // SetOXBox receives true only when a noCallback is given.
                                        messageBox.SetOXBox     (noCallback != null);

            // An empty title falls back to the localized Notice string.
            if (title.Length > 0)
            {
                messageBox.title.text = title;
            }
            else
            {
                messageBox.title.text = StringConstants.GetUserString("Notice");
            }
        }

        /// <summary>
        /// Maps each listed ping type to its icon in ResourceStorage; any other value returns null.
        /// </summary>
        public static Sprite GetPingIcon(Rallaren.PingType pingType)
        {
            switch (pingType)
            {
            case PingType.Attack:
                return ResourceStorage.instance.pingAttackIcon;
            case PingType.Move:
                return ResourceStorage.instance.PingMoveIcon;
            case PingType.Help:
                return ResourceStorage.instance.PingHelpIcon;
            case PingType.Meat:
                return ResourceStorage.instance.PingMeatIcon;
            case PingType.Cave:
                return ResourceStorage.instance.PingCaveIcon;
            }
            return null;
        }

        /// <summary>
        /// Linear search of the cached buttons for the first one with this buttonType, or null if
        /// none matches. Every entry must carry a Button component.
        /// </summary>
        public static Button GetButton(ButtonType buttonType)
        {
            GameObject[]    buttons     = GameObjectCache.instance.buttons;
            int                                     length  = buttons.Length;
            for (int i = 0; i < length; ++i)
            {
                Button      btn         = buttons[i].GetComponent<Button>();
                if (btn.buttonType == buttonType)
                {
                    return btn;
                }
            }
            return null;
        }
    }

    public class Check
    {
        public static bool IsIOS()
        {
            return Application.platform == RuntimePlatform.IPhonePlayer;
        }

        public static bool IsAndroid()
        {
            return Application.platform == RuntimePlatform.Android;
        }

        /// <summary>
        /// Only the Windows editor and the Windows player count as PC.
        /// </summary>
        public static bool IsPC()
        {
            return Application.platform == RuntimePlatform.WindowsEditor   || 
                   Application.platform == RuntimePlatform.WindowsPlayer;
        }

        /// <summary>
        /// A connection counts only when it is present, connected and ready.
        /// </summary>
        public static bool IsValidConn(NetworkConnection conn)
        {
            return conn != null && conn.isConnected && conn.isReady;
        }

        public static bool IsAttackNpc(NpcAnimalType type)
        {
            return type == NpcAnimalType.Moose || type == NpcAnimalType.Boar;
        }

        /// <summary>
        /// Returns true on the first Ethernet adapter address that is IPv6, not loopback and not
        /// link-local. Other adapter types are skipped, so an IPv6 address found only on a
        /// non-Ethernet adapter gives false.
        /// </summary>
        public static bool IsIPv6Network()
        {
            NetworkInterface[]      networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface adapter in networkInterfaces)
            {
                if (adapter.NetworkInterfaceType != NetworkInterfaceType.Ethernet)
                {
                    continue;
                }

                IPInterfaceProperties       adapterProperties = adapter.GetIPProperties();
                UnicastIPAddressInformationCollection       unicastIPAddresses = adapterProperties.UnicastAddresses;
                foreach (IPAddressInformation unicastIP in unicastIPAddresses)
                {
                    IPAddress           address                 = unicastIP.Address;
                    if (IPAddress.IsLoopback(address))
                    {
                        continue;
                    }

                    if (address.AddressFamily != AddressFamily.InterNetworkV6)
                    {
                        continue;
                    }

                    if (address.IsIPv6LinkLocal)
                    {
                        continue;
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Symmetric, because only the absolute level difference is compared: 12 vs 9 and 9 vs 12
        /// both give a gap of 3.
        /// </summary>
        public static bool IsAttackableLevelRange(int attackerLevel, int defenderLevel)
        {
            int                         levelGap        = Mathf.Abs(attackerLevel - defenderLevel);
            return (levelGap <= Constants.attackablePlayerLevelGap);
        }

        /// <summary>
        /// Returns false when there is no local player. Otherwise it searches the local player's
        /// flock for a member whose player equals this object.
        /// </summary>
        public static bool IsMyFlockMember(GameObject checkPlayer)
        {
            if(PlayerInfo.local == null)
            {
                return false;
            }
            MemberInfo       memberInfo = PlayerInfo.local.playerFlock.members.Find(member => member.player.Equals(checkPlayer));
            return memberInfo != null ? true : false;
        }

        /// <summary>
        /// skillTypes holds ints, so the enum is cast before comparing. A null player counts as
        /// having no skills.
        /// </summary>
        public static bool IsContainSkill(PlayerInfo playerInfo, SkillType skillType)
        {
            if(playerInfo == null)
            {
                return false;
            }

            int length      = playerInfo.skillTypes.Count;
            for (int i = 0; i < length; ++i)
            {
                if (playerInfo.skillTypes[i] == (int)skillType)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
