/*
 * Runs the client side of a game round. Selection popups lead from animal to skill to flock, and
 * OnCreateLocalPlayer then removes them, turns on the controller and starts the guide or the spawn
 * protection. After that it handles pings, kill logs, score popups, attack links, the game-over
 * screen and leaving the game. Start, Update and ShowTip skip their UI work on a server or a bot.
 * Shared state is the current tip type, the attack-link timestamps (added by AddAttackLink,
 * expired in Update) and the child count of pingMarkers, which acts as the ping toggle.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Networking;
using Rallaren;
using Norritec.UltimateTextDamage;
using CodeStage.AntiCheat.Detectors;
using System;
using System.Globalization;
using static Util.UI;
using static Rallaren.Constants;
using static Util.Get;
using static GameObjectCache;
using Lean.Pool;

public partial class GameScene : MonoBehaviour {
    /// <summary>
    /// Set in Awake, so whichever GameScene wakes last is the one other scripts reach through this
    /// field.
    /// </summary>
    public static GameScene instance;
    public Text dashButtonText;
    public Text attackButtonText;
    public Text jumpButtonText;
    public Text eatButtonText;
    public Text scoreText;
    public Transform scoreTrans;
    public RanksAndWorldInfoMessage ranksMessage;
    /// <summary>
    /// Round-trip time from the network client, or -999 when there is no client; CheckLatency
    /// refreshes it every latencyCheckTerm seconds.
    /// </summary>
    public int latency;
    public Material morningSkyBox;
    public Material nightSkyBox;
    public UnityEngine.UI.Button pingButton;
    public Image pingDimmed;
    public FlexibleJoystick joystick;
    public GameObject pingMarkers;
    public GameObject zoomButton;
    public GameObject terrainProps;
    /// <summary>
    /// Counts consecutive checks over the limit. Checks with the counter at 0, 1 and 2 each show a
    /// warning, the fourth over-limit check in a row exits, and any check within the limit resets
    /// it to 0.
    /// </summary>
    int latencyoutCount = 0;
    /// <summary>
    /// Starting one term in the past makes the first latency check run on the first Update once
    /// Time.time is above zero.
    /// </summary>
    float lastLatencyCheckTime = -latencyCheckTerm;

    Transform pingTrans;
    /// <summary>
    /// Maps a player serial to the Time.time of its most recent attack link. AddAttackLink
    /// refreshes entries and Update drops those older than attackLinkDuration.
    /// </summary>
    Dictionary<int, float> attackLinkMap = new Dictionary<int, float>();

    /// <summary>
    /// Prefabs and their poses are cached in Start because the pooled spawns below pass an explicit
    /// position and rotation.
    /// </summary>
    GameObject circleMarkerPrefab;
    Vector3 circleMarkerPosition;
    Quaternion circleMarkerRotation;
    GameObject pingArrowPrefab;
    Vector3 pingArrowPosition;
    Quaternion pingArrowRotation;
    GameObject chatButtonPrefab;
    GameObject markerPrefab;
    GameObject optionsPrefab;

    /// <summary>
    /// Kept even while no tip exists, so the tip ShowTip creates starts with the last type chosen
    /// by ChangeTipType.
    /// </summary>
    TipType tipType;
    GameObject tip;
    KillLog killLog;
    /// <summary>
    /// Once ShowAd sets this, OnApplicationPause returns early and no longer touches NeedLevelDown.
    /// </summary>
    bool isAdShowed = false;
    /// <summary>
    /// Stamped when the app pauses and compared on resume to measure how long it was away.
    /// </summary>
    DateTime lastPauseTime;

    void Awake () {
        instance = this;
    }

    void Start() {        
        // The controller stays hidden through the selection popups; OnCreateLocalPlayer turns it
        // on and EndGame hides it again.
        GameObjectCache.instance.gameController.SetActive(false);
        pingTrans = pingMarkers.transform;

        // 이펙트 프리팹
        circleMarkerPrefab = (GameObject)Resources.Load(StringConstants.UiCircleMarker);
        circleMarkerPosition = circleMarkerPrefab.transform.position;
        circleMarkerRotation = circleMarkerPrefab.transform.rotation;

        chatButtonPrefab = (GameObject)Resources.Load(StringConstants.UiChatButtons);

        markerPrefab = (GameObject)Resources.Load(StringConstants.UiSquareMarker);

        pingArrowPrefab = (GameObject)Resources.Load(StringConstants.UiPingArrow);
        pingArrowPosition = pingArrowPrefab.transform.position;
        pingArrowRotation = pingArrowPrefab.transform.rotation;

        optionsPrefab = (GameObject)Resources.Load(StringConstants.UiOptions);

        // Localized labels, the selection popups, terrain shadows, skybox, music and speed
        // detection are set up only on a player client.
        if(!StartGameServer.isServer && !StartGameBot.isBot) {
            LocalizeUI();
            PopupAnimalChoice();
            SettingTerrainPropsShadows(true);
            SetSkyBox();
            AudioManager2.instance.PlayBgm(ResourceStorage.BgmType.Game);

            // confirm client's speed is normal.
            SpeedHackDetector.StartDetection(DetectedSpeedHack);
        }

        // Runs after PopupAnimalChoice has set the tip type to AnimalChoice, so the new tip starts
        // on that type.
        ShowTip();
    }

    /// <summary>
    /// Callback from SpeedHackDetector: it shows the message and starts the coroutine that forces
    /// the exit.
    /// </summary>
    private void DetectedSpeedHack() {
        PopupMessageBox(gameObject, "You are using Speed hack.");
        StartCoroutine(ExitGameForHack());
    }

    /// <summary>
    /// The two-second wait leaves the message on screen before ExitGame(true). A forced exit also
    /// asks the main menu to show ads unless no-ads was bought.
    /// </summary>
    private IEnumerator ExitGameForHack() {
        yield return new WaitForSeconds(2f);
        ExitGame(true);
        DetectedSpeedHack();
    }

    /// <summary>
    /// On player clients each frame does two things: start a latency check when one term has
    /// passed, and expire old attack links.
    /// </summary>
    void Update() {
        if(StartGameServer.isServer || StartGameBot.isBot)
            return;
        if(Time.time - lastLatencyCheckTime > latencyCheckTerm) {
            StartCoroutine(CheckLatency());
            lastLatencyCheckTime = Time.time;
        }

        if(attackLinkMap.Count > 0) {
            // Expired keys are collected first because removing from a Dictionary while
            // enumerating it throws InvalidOperationException.
            List<int> removingPlayerSerials = new List<int>();
            float curtime = Time.time;
            foreach(var pair in attackLinkMap) {
                // Example: with a duration of 5, a link stamped at 10.0 is still kept at 15.0 and
                // removed at 15.2, when 5.2 is past the duration.
                if(curtime - pair.Value > attackLinkDuration) {
                    removingPlayerSerials.Add(pair.Key);
                }
            }
            int removingPlayerSerialCount = removingPlayerSerials.Count;
            for(int i = 0; i < removingPlayerSerialCount; i++) {
                attackLinkMap.Remove(removingPlayerSerials[i]);
                // After removal the player's attackable UI is refreshed so it reads the new state;
                // a serial whose player is gone gives null and is skipped.
                PlayerInfo player = PlayerFromSerial(removingPlayerSerials[i]);
                if(player != null)
                    player.UpdateAttackableUI();
            }
        }
    }

    /// <summary>
    /// Has no yield before its end, so it finishes in the frame it starts. A missing client gives
    /// -999, which passes the check unless allowedMaxLatency is set below it.
    /// </summary>
    IEnumerator CheckLatency() {
        NetworkClient client = MyNetworkManager.instance.client;
        if(client == null)
            latency = -999;
        else
            latency = client.GetRTT();
        // Over the limit either exits after three earlier warnings or warns and counts; yield
        // break skips the counter reset below.
        if(latency > Util.ClientConfig.instance.allowedMaxLatency) {
            if(latencyoutCount >= 3) {
                ExitGame(false);
            }
            else {
                PopupMessageBox(gameObject, StringConstants.GetUserString("MaxLantency"));
                latencyoutCount++;
            }
            yield break;
        }

        // Reached only for a latency within the limit, so the warnings must come in a row to cause
        // an exit.
        latencyoutCount = 0;
    }

    /// <summary>
    /// First step of the selection chain: animal choice calls OnAnimalChoice, which opens skill
    /// choice, whose OnSkillChoice opens the flock popups.
    /// </summary>
    public void PopupAnimalChoice() {
        AttachDimmed(GameObjectCache.instance.mainCanvas);
        Instantiate(Resources.Load(StringConstants.UiAnimalChoice), GameObjectCache.instance.mainCanvas.transform);
        // GameGuide False means the first-time guide has not been completed. It is set to True only
        // at the end of the game-start guide chain in OnCreateLocalPlayer.
        if(PlayerPrefs.GetInt(StringConstants.GameGuide) == (int)BooleanType.False) {
            PopupMessageBox(gameObject, StringConstants.GetUserString("GuideAnimalSelect"), null, null, StringConstants.GetUserString("Guide"));
        }
        ChangeTipType(TipType.AnimalChoice);
    }
    
    /// <summary>
    /// Animal and skin are handed to the SkillChoice component so the next step can pass them on.
    /// </summary>
    public void PopupSkillChoice(PlayerAnimalType animalType, int skinIndex) {
        AttachDimmed(GameObjectCache.instance.mainCanvas);
        GameObject go = (GameObject)Instantiate(Resources.Load(StringConstants.UiSkillChoice), GameObjectCache.instance.mainCanvas.transform);
        SkillChoice skillChoice = go.GetComponent<SkillChoice>();
        skillChoice.animalType = animalType;
        skillChoice.skinIndex = skinIndex;
        ChangeTipType(TipType.SkillChoice);
    }

    public void OnAnimalChoice(PlayerAnimalType animalType, int skinIndex) {
        PopupSkillChoice(animalType, skinIndex);
    }

    /// <summary>
    /// Opens both flock popups, then shows progress until OnCreateLocalPlayer removes it, and asks
    /// the server for the flock list of this animal. In the guide, the second message opens from
    /// the first one's callback.
    /// </summary>
    public void OnSkillChoice(PlayerAnimalType animalType, int skinIndex, int[] skillTypes) {
        PopupFlockMake(animalType, skinIndex, skillTypes);
        PopupFlockChoice(animalType, skinIndex, skillTypes);

        AttachProgress(GameObjectCache.instance.mainCanvas);
        GetFlockList message = new GetFlockList() { animalType = animalType };
        MyNetworkManager.instance.client.Send((short)GameMsgType.GetFlockList, message);
        if(PlayerPrefs.GetInt(StringConstants.GameGuide) == (int)BooleanType.False) {
            PopupMessageBox(gameObject, StringConstants.GetUserString("GuideFlockMake"),
                delegate {
                    PopupMessageBox(gameObject, StringConstants.GetUserString("GuideFlockSelect"), null, null, StringConstants.GetUserString("Guide"));
                }, null, StringConstants.GetUserString("Guide")
            );
        }

    }

    public void PopupFlockMake(PlayerAnimalType animalType, int skinIndex, int[] skillTypes) {
        // Bots make no flock UI; the same check guards PopupFlockChoice.
        if(StartGameBot.isBot)
            return;
        GameObject go = (GameObject)Instantiate(Resources.Load(StringConstants.UiFlockMake), GameObjectCache.instance.mainCanvas.transform);
        FlockMake flockMake = go.GetComponent<FlockMake>();
        flockMake.playerAnimalType = animalType;
        flockMake.skinIndex = skinIndex;
        flockMake.skillTypes = skillTypes;
    }

    public void PopupFlockChoice(PlayerAnimalType animalType, int skinIndex, int[] skillTypes) {
        if(StartGameBot.isBot)
            return;
        GameObject go = (GameObject)Instantiate(Resources.Load(StringConstants.UiFlockChoice), GameObjectCache.instance.mainCanvas.transform);
        FlockChoice flockChoice = go.GetComponent<FlockChoice>();
        flockChoice.playerAnimalType = animalType;
        flockChoice.skinIndex = skinIndex;
        flockChoice.skillTypes = skillTypes;
        // Only PopupFlockChoice changes the tip; PopupFlockMake is always called just before it
        // and leaves the tip alone.
        ChangeTipType(TipType.FlockScene);
    }

    /// <summary>
    /// Called once the local player exists. It removes progress, dimmer and both flock popups,
    /// turns on the controller, sets the start level, and then runs the guide or the usual start.
    /// </summary>
    public void OnCreateLocalPlayer(GameObject localPlayer) {
        DetachProgress();
        DetachDimmed();
        if(FlockMake.instance != null)
            Destroy(FlockMake.instance.gameObject);
        if(FlockChoice.instance != null)
            Destroy(FlockChoice.instance.gameObject);

        GameObjectCache.instance.gameController.SetActive(true);

        AudioManager2.instance.PlaySoundEffect(ResourceStorage.SoundEffectType.Player_LocalCreate, Vector3.zero);
        Util.Analytics.StartGame(PlayerInfo.local.animalType, PlayerInfo.local.skinIndex);

        // NeedLevelDown is set False right after the start level is sent; OnApplicationQuit and a
        // long pause set it True again.
        PlayerInfo.local.CallCmdSetLevel(StartLevel());
        PlayerPrefs.SetInt(StringConstants.NeedLevelDown, (int)BooleanType.False);

        if(!StartGameBot.isBot) {
            // On a first game the player stays unhitable through all four guide messages. At the
            // end a level-jump buyer gets the popup and keeps that state here, any other player
            // becomes hitable, and GameGuide is saved as True.
            if(PlayerPrefs.GetInt(StringConstants.GameGuide) == (int)BooleanType.False) {
                PlayerInfo.local.CallCmdSetUnhitableType(UnhitableType.UnhitableWithImage);
                PopupMessageBox(gameObject, StringConstants.GetUserString("GuideGameStart1"),
                    delegate {
                        PopupMessageBox(gameObject, StringConstants.GetUserString("GuideGameStart2"),
                            delegate {
                                PopupMessageBox(gameObject, StringConstants.GetUserString("GuideGameStart3"),
                                    delegate {
                                        PopupMessageBox(gameObject, StringConstants.GetUserString("GuideGameStart4"),
                                            delegate {
                                                if(IAP.instance.IsPurchasedProduct(IAP.levelJumpId)) {
                                                    PopupLevelJump();
                                                }
                                                else {
                                                    PlayerInfo.local.CallCmdSetUnhitableType(UnhitableType.Hitable);
                                                }
                                                PlayerPrefs.SetInt(StringConstants.GameGuide, (int)BooleanType.True);
                                            }, null, StringConstants.GetUserString("Guide"));
                                    }, null, StringConstants.GetUserString("Guide"));
                            }, null, StringConstants.GetUserString("Guide"));
                    }, null, StringConstants.GetUserString("Guide"));
            }
            else {
                // Returning players get the level-jump popup if bought, otherwise 2.5 seconds of
                // spawn protection.
                if(IAP.instance.IsPurchasedProduct(IAP.levelJumpId)) {
                    PopupLevelJump();
                }
                else {
                    StartCoroutine(SetUnhitableStateForStart());
                }
            }
        }

        ChangeTipType(TipType.GameScene);

        // Both ticket counts are cleared at every local player creation.
        PlayerPrefs.SetInt(StringConstants.SkinTicket, 0);
        PlayerPrefs.SetInt(StringConstants.SkillTicket, 0);
    }

    /// <summary>
    /// Spawn protection: unhitable with its image for 2.5 seconds, then hitable.
    /// </summary>
    public IEnumerator SetUnhitableStateForStart() {
        PlayerInfo.local.CallCmdSetUnhitableType(UnhitableType.UnhitableWithImage);
        yield return new WaitForSeconds(2.5f);
        PlayerInfo.local.CallCmdSetUnhitableType(UnhitableType.Hitable);
    }

    /// <summary>
    /// ChatButtons.instance being non-null means the panel is open, so the button toggles between a
    /// pooled spawn and a despawn.
    /// </summary>
    public void OnChatButtonClicked() {
        if(ChatButtons.instance == null)
            LeanPool.Spawn(chatButtonPrefab, chatButtonPrefab.transform.position, chatButtonPrefab.transform.rotation, GameObjectCache.instance.mainCanvas.transform);
        else
            LeanPool.Despawn(ChatButtons.instance, 0);
        AudioManager2.instance.OnClickedButton();
    }

    /// <summary>
    /// Markers under pingTrans serve as the toggle state: any child means the ping view is showing.
    /// </summary>
    public void OnPingButtonClicked() {
        if(pingTrans.childCount > 0)
            HidePingMarker();
        else
            ShowPingMarker();
        AudioManager2.instance.OnClickedButton();
    }

    /// <summary>
    /// Spawns a pooled circle marker on the local player (Help), on other players outside the local
    /// flock, on each NPC (Attack), on each meat (Meat) and on each cave (Cave). It then adds the
    /// square marker to the minimap and hides the zoom button.
    /// </summary>
    void ShowPingMarker() {
        int flockSerial = PlayerInfo.local.flockSerial;
        List<GameObject> playerList = GameObjectCache.instance.GetObjectList(ObjectListType.Player);
        int playerCount = playerList.Count;
        for(int i = 0; i < playerCount; i++) {
            GameObject playerGo = playerList[i];
            PlayerInfo playerInfo = playerGo.GetComponent<PlayerInfo>();
            // The local player shares its own flockSerial, so the isLocalPlayer test is what keeps
            // it from being skipped with its flock mates.
            if(!playerInfo.isLocalPlayer && playerInfo.flockSerial == flockSerial) {
                continue;
            }
            GameObject markerGo = LeanPool.Spawn(circleMarkerPrefab, circleMarkerPosition, circleMarkerRotation, pingTrans);

            PingType pingType = PingType.Attack;
            if(playerInfo.isLocalPlayer) {
                pingType = PingType.Help;
            }

            markerGo.GetComponent<CircleMarker>().Setting(playerGo, pingType);
        }

        List<GameObject> npcList = GameObjectCache.instance.GetObjectList(ObjectListType.Npc);
        int npcCount = npcList.Count;
        for(int i = 0; i < npcCount; i++) {
            GameObject markerGo = LeanPool.Spawn(circleMarkerPrefab, circleMarkerPosition, circleMarkerRotation, pingTrans);

            markerGo.GetComponent<CircleMarker>().Setting(npcList[i], PingType.Attack);
        }

        List<GameObject> meatList = GameObjectCache.instance.GetObjectList(ObjectListType.Meat);
        int meatCount = meatList.Count;
        for(int i = 0; i < meatCount; i++) {
            GameObject markerGo = LeanPool.Spawn(circleMarkerPrefab, circleMarkerPosition, circleMarkerRotation, pingTrans);

            markerGo.GetComponent<CircleMarker>().Setting(meatList[i], PingType.Meat);
        }

        GameObject[] cavesGo = GameObjectCache.instance.caves;
        int cavesGoCount = cavesGo.Length;
        for(int i = 0; i < cavesGoCount; i++) {
            GameObject go = LeanPool.Spawn(circleMarkerPrefab, circleMarkerPosition, circleMarkerRotation, pingTrans);

            go.GetComponent<CircleMarker>().Setting(cavesGo[i], PingType.Cave);
        }

        // Parented to the minimap; HidePingMarker finds it again through SquareMarker.instance.
        LeanPool.Spawn(markerPrefab, markerPrefab.transform.position, markerPrefab.transform.rotation, Minimap.instance.transform);
        zoomButton.SetActive(false);
    }

    public void HidePingMarker() {
        // Each child is returned to the pool, which takes it from pingTrans, so the loop runs from
        // the last child. DetachChildren then guarantees childCount is zero, so the next button
        // press shows markers again.
        for(int i = pingTrans.childCount - 1; i >= 0; i--) {
            LeanPool.Despawn(pingTrans.GetChild(i).gameObject, 0);
        }
        pingTrans.DetachChildren();

        if(SquareMarker.instance != null) {
            LeanPool.Despawn(SquareMarker.instance, 0);
        }

        // Ends ping input on the minimap and restores the zoom button, the reverse of what
        // ShowPingMarker changed.
        Minimap.instance.DisablePingInput();
        zoomButton.SetActive(true);
        zoomButton.SendMessage(StringConstants.OnHidePingMarker);
    }

    /// <summary>
    /// Shows an arrow for a received ping, tinted with the sender's flock member color or white if
    /// the sender is not in the local flock. A ping sent by the local player also starts the button
    /// cooldown.
    /// </summary>
    public void OnPing(PingMessage message) {
        if(PlayerFlock.local == null) {
            Debug.LogError("PlayerFlock.local is null.");
            return;
        }
        if(message.sendPlayer == null) {
            Debug.LogError("message.player is null.");
            return;
        }
        List<MemberInfo> members = PlayerFlock.local.members;
        Color memberColor = Color.white;
        int membersCount = members.Count;
        for(int i = 0; i < membersCount; i++) {
            MemberInfo info = members[i];
            // Compares the member's player object with the sender object, so only a ping from a
            // current flock member gets a color.
            if(info.player.Equals(message.sendPlayer)) {
                memberColor = flockMemberColors[info.colorIndex];
                break;
            }
        }

        GameObject go = LeanPool.Spawn(pingArrowPrefab, pingArrowPosition, pingArrowRotation, GameObjectCache.instance.mainCanvas.transform);
        go.GetComponent<PingArrow>().Setting(memberColor, message);

        if(message.sendPlayer.Equals(PlayerInfo.local.gameObject)) {
            StartCoroutine(PingCooltime());
        }
    }

    /// <summary>
    /// Locks the ping button and shows its dimmer for pingDuration seconds.
    /// </summary>
    IEnumerator PingCooltime() {
        pingButton.interactable = false;
        pingDimmed.enabled = true;
        yield return new WaitForSeconds(pingDuration);
        pingButton.interactable = true;
        pingDimmed.enabled = false;
    }

    /// <summary>
    /// Removes the ping arrow whose target is the destroyed object. Arrows with no target are
    /// skipped, and only the first match is removed.
    /// </summary>
    public void OnDestroyObject(GameObject go) {
        List<GameObject> arrowList = GameObjectCache.instance.GetObjectList(ObjectListType.PingArrow);
        int count = arrowList.Count;
        for(int i = 0; i < count; i++) {
            PingArrow pingArrow = arrowList[i].GetComponent<PingArrow>();
            if(pingArrow.pingInfo.target == null) {
                continue;
            }
            if(pingArrow.pingInfo.target.Equals(go)) {
                pingArrow.DestroyUi();
                break;
            }
        }
    }

    /// <summary>
    /// Options open over a dimmed canvas as a pooled object.
    /// </summary>
    public void OnOptionButtonClicked() {
        AttachDimmed(GameObjectCache.instance.mainCanvas);
        LeanPool.Spawn(optionsPrefab, optionsPrefab.transform.position, optionsPrefab.transform.rotation, GameObjectCache.instance.mainCanvas.transform);
        AudioManager2.instance.OnClickedButton();
    }

    /// <summary>
    /// A bot leaves at once. A player gets analytics, the game-over screen and its tip, then either
    /// an ad first or the buttons right away.
    /// </summary>
    public void EndGame(PlayerAnimalType attackerType) {
        if(StartGameBot.isBot) {
            ExitGame(false);
            return;
        }
        GameObjectCache.instance.gameController.SetActive(false);

        PlayerInfo player = PlayerInfo.local;
        Util.Analytics.EndGame(player.level, player.scoreInfo, player.killInfo, player.animalType, attackerType, false);
        GameObject originalGo = (GameObject)Resources.Load(StringConstants.UiGameOver);

        GameObject go = Instantiate<GameObject>(originalGo, GameObjectCache.instance.mainCanvas.transform);
        GameOver gameOver = go.GetComponent<GameOver>();
        gameOver.Setting(player.killInfo, player.scoreInfo);

        ChangeTipType(TipType.GameOver);

        // Players without no-ads get the buttons from ShowAd after the ad; others see them at
        // once.
        if(!IAP.instance.IsPurchasedProduct(IAP.noAdsId)) {
            StartCoroutine(ShowAd());
        }
        else {
            gameOver.ShowButton();
        }
    }

    /// <summary>
    /// The flag is set before the ad starts, so pauses the ad causes no longer change
    /// NeedLevelDown. Buttons appear half a second later, and only if the game-over screen still
    /// exists.
    /// </summary>
    IEnumerator ShowAd() {
        yield return new WaitForSeconds(1f);
        isAdShowed = true;
        UnityAdsHelper.instance.ShowRewardedAd(null);
        yield return new WaitForSeconds(0.5f);
        if(GameOver.instance != null) {
            GameOver.instance.ShowButton();
        }
    }

    /// <summary>
    /// Hands the final score to the main menu when a local player exists, clears client state and
    /// overlapping actions, then stops the client on both paths.
    /// </summary>
    public void ExitGame(bool isForced) {
        if(!StartGameBot.isBot && PlayerInfo.local != null) {
            MainMenuScene.needRegisterScore = true;
            MainMenuScene.score = PlayerInfo.local.scoreInfo.GetTotal();
        }

        ResetOnClient();
        Actionable.overlapActions.Clear();

        if(isForced) {
            if(!IAP.instance.IsPurchasedProduct(IAP.noAdsId)) {
                MainMenuScene.needShowAds = true;
            }
            MyNetworkManager.instance.StopClient();
            return;
        }
        MyNetworkManager.instance.StopClient();
    }


    /// <summary>
    /// Re-applies shadows after a quality change. Passing false lets terrain props switch both on
    /// and off; players, NPCs and meat then update their own shadows.
    /// </summary>
    public void OnChangedGraphicsQuality() {
        SettingTerrainPropsShadows(false);

        List<GameObject> playerList = GameObjectCache.instance.GetObjectList(ObjectListType.Player);
        int playerCount = playerList.Count;
        for(int i = 0; i < playerCount; i++) {
            playerList[i].GetComponent<PlayerInfo>().SettingShadow();
        }

        List<GameObject> npcList = GameObjectCache.instance.GetObjectList(ObjectListType.Npc);
        int npcCount = npcList.Count;
        for(int i = 0; i < npcCount; i++) {
            npcList[i].GetComponent<NpcInfo>().SettingShadow();
        }

        List<GameObject> meatList = GameObjectCache.instance.GetObjectList(ObjectListType.Meat);
        int meatCount = meatList.Count;
        for(int i = 0; i < meatCount; i++) {
            meatList[i].GetComponent<Throwable>().SettingShadow();
        }
    }

    public void SettingTerrainPropsShadows(bool isSceneStart) {
        // High turns terrain-prop shadows on; any other value turns them off. At scene start
        // with High, nothing is changed.
        int quality = PlayerPrefs.GetInt(StringConstants.GraphicsQuality, (int)GraphicsQualityType.High);
        // An unset key reads as High, so on a first run Start leaves the props as the scene has
        // them.
        if(isSceneStart && quality == (int)GraphicsQualityType.High) {
            return;
        }
        if(quality == (int)GraphicsQualityType.High) {
            SetShadow(terrainProps.transform, UnityEngine.Rendering.ShadowCastingMode.On);
        }
        else {
            SetShadow(terrainProps.transform, UnityEngine.Rendering.ShadowCastingMode.Off);
        }
    }

    /// <summary>
    /// Walks the hierarchy depth first, children before their parent, and sets the mode on every
    /// MeshRenderer it finds; recursion depth follows hierarchy depth.
    /// </summary>
    private void SetShadow(Transform root, UnityEngine.Rendering.ShadowCastingMode mode) {
        int count = root.childCount;
        for(int i = 0; i < count; i++) {
            SetShadow(root.GetChild(i), mode);
        }

        MeshRenderer renderer = root.GetComponent<MeshRenderer>();
        if(renderer != null) {
            renderer.shadowCastingMode = mode;
        }
    }

    /// <summary>
    /// The skybox sits on the TargetFollow object, and BgChanger.isMorning picks which material it
    /// shows.
    /// </summary>
    public void SetSkyBox() {
        Skybox skybox = TargetFollow.instance.GetComponent<Skybox>();
        if(BgChanger.isMorning) {
            skybox.material = morningSkyBox;
        }
        else {
            skybox.material = nightSkyBox;
        }
    }

    /// <summary>
    /// Rewrites the total with invariant culture and spawns a pooled text under scoreTrans showing
    /// the score type and the change.
    /// </summary>
    public void OnChangedScore(ScoreType type, int delta) {
        int score = PlayerInfo.local.scoreInfo.GetTotal();
        scoreText.text = score.ToString(StringConstants.ScoreFormat, CultureInfo.InvariantCulture);
        GameObject originalGo = (GameObject)Resources.Load(StringConstants.UiScoreAddText);
        GameObject go = LeanPool.Spawn(originalGo, originalGo.transform.position, Quaternion.identity, scoreTrans);
        ScoreAddText addText = go.GetComponent<ScoreAddText>();
        addText.SetText(type, delta);
    }

    /// <summary>
    /// Creates the tip with the current tip type; servers and bots get none.
    /// </summary>
    public void ShowTip() {
        if(StartGameServer.isServer || StartGameBot.isBot) {
            return;
        }

        GameObject tipGo = (GameObject)Resources.Load(StringConstants.UiTip);
        tip = Instantiate(tipGo, GameObjectCache.instance.mainCanvas.transform);
        tip.GetComponent<Tip>().SetTipType(tipType);
    }

    /// <summary>
    /// With no tip yet, only the type is stored. Otherwise the tip updates and moves to the last
    /// sibling, which draws it above the canvas's other children.
    /// </summary>
    void ChangeTipType(TipType type) {
        tipType = type;
        if(tip != null) {
            tip.GetComponent<Tip>().SetTipType(tipType);
            tip.transform.SetAsLastSibling();
        }
    }

    public void PopupLevelJump() {
        GameObject originalGo = (GameObject)Resources.Load(StringConstants.UiLevelJump);
        Instantiate<GameObject>(originalGo, GameObjectCache.instance.mainCanvas.transform);
    }

    /// <summary>
    /// Stamps every target serial with the current time (a repeated serial just overwrites), then
    /// refreshes the UI of each listed player that exists.
    /// </summary>
    public void AddAttackLink(AttackLinkMessage message) {
        int count = message.targetPlayerSerials.Length;
        for(int i = 0; i < count; i++) {
            int serial = message.targetPlayerSerials[i];
            attackLinkMap[serial] = Time.time;
        }

        List<GameObject> playerList = GameObjectCache.instance.GetObjectList(ObjectListType.Player);
        int playerCount = playerList.Count;
        for(int i = 0; i < playerCount; i++) {
            PlayerInfo player = playerList[i].GetComponent<PlayerInfo>();
            for(int j = 0; j < count; j++) {
                if(player.serial == message.targetPlayerSerials[j]) {
                    player.UpdateAttackableUI();
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Stays true until Update removes the entry once attackLinkDuration has passed.
    /// </summary>
    public bool IsAttackLinkedPlayer(int playerSerial) {
        return attackLinkMap.ContainsKey(playerSerial);
    }

    /// <summary>
    /// Returns -1 for an unlinked player, otherwise the remaining seconds rounded up. Example:
    /// duration 5, linked at 10.0, now 12.3 gives 5 - 2.3 = 2.7, so 3.
    /// </summary>
    public int GetAttackLinkRemainSecond(int playerSerial) {
        float beginTime = 0;
        if(!attackLinkMap.TryGetValue(playerSerial, out beginTime)) {
            return -1;
        }
        return Mathf.CeilToInt(attackLinkDuration - (Time.time - beginTime));
    }

    /// <summary>
    /// Null messages are ignored. The kill log is made once and kept first among the canvas
    /// children, so it draws behind the others; each kill then animates it, plays a sound and puts
    /// a skull on the minimap for KillLog.waitTerm.
    /// </summary>
    public void OnKillLog(KillLogMessage message) {
        if(message == null) {
            return;
        }

        if(killLog == null) {
            GameObject originalGo = (GameObject)Resources.Load(StringConstants.UiKillLog);
            killLog = Instantiate<GameObject>(originalGo, GameObjectCache.instance.mainCanvas.transform).GetComponent<KillLog>();
            killLog.transform.SetAsFirstSibling();
        }
        killLog.StartMoveAnimation(
            message.attackerLevel,
            message.attackerName,
            message.defenderLevel,
            message.defenderName
        );
        AudioManager2.instance.PlaySoundEffect(ResourceStorage.SoundEffectType.KillLog, Vector3.zero);
        if(Minimap.instance != null) {
            Minimap.instance.AddSkullIcon(message.defenderPosition, KillLog.waitTerm);
        }
    }

    /// <summary>
    /// One point per ten defender levels, rounded down, with at least 1. Level 7 gives 1 and level
    /// 25 gives 2. The total is kept in PlayerPrefs, and floating text shows over the local
    /// player's HUD.
    /// </summary>
    public void AddKillPoint(int defenderLevel) {
        int killPoint = Mathf.Max(Mathf.FloorToInt(defenderLevel * 0.1f), 1);
        int totalKillPoint = PlayerPrefs.GetInt(StringConstants.TotalKillPoint, 0);
        PlayerPrefs.SetInt(StringConstants.TotalKillPoint, totalKillPoint + killPoint);

        if(PlayerInfo.local != null) {
            string text = StringConstants.KillPointUpText + killPoint;
            UltimateTextDamageManager.instance.Add(text, PlayerInfo.local.hud.transform, StringConstants.KillPointKey);
        }
    }

    /// <summary>
    /// Quitting marks NeedLevelDown True before leaving the game.
    /// </summary>
    void OnApplicationQuit() {
        PlayerPrefs.SetInt(StringConstants.NeedLevelDown, (int)BooleanType.True);
        ExitGame(false);
    }

    /// <summary>
    /// Pausing marks NeedLevelDown True and stamps the time; resuming within 10 seconds clears it.
    /// A 4-second pause clears it, while a 12-second one leaves it True. After an ad has been
    /// shown, pauses are ignored.
    /// </summary>
    void OnApplicationPause(bool pause) {
        if(isAdShowed) {
            return;
        }

        if(pause) {
            PlayerPrefs.SetInt(StringConstants.NeedLevelDown, (int)BooleanType.True);
            lastPauseTime = DateTime.Now;
        }
        else {
            if((DateTime.Now - lastPauseTime).TotalSeconds < 10) {
                PlayerPrefs.SetInt(StringConstants.NeedLevelDown, (int)BooleanType.False);
            }
        }
    }

    /// <summary>
    /// Fills the four action-button labels from the localized strings; Start calls it only on
    /// player clients.
    /// </summary>
    public void LocalizeUI() {
        dashButtonText.text = StringConstants.GetUserString("dashButton");
        attackButtonText.text = StringConstants.GetUserString("attackButton");
        jumpButtonText.text = StringConstants.GetUserString("jumpButton");
        eatButtonText.text = StringConstants.GetUserString("eatButton");
    }
}
