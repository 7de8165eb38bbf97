/*
 * Main menu controller. On start it counts launches, sets the language on the first run,
 * configures display and services, reports any pending score and shows a tip. Menu buttons either
 * open pop-ups over a dimmed backdrop or start a game. StartGame connects directly in debug builds
 * and through StartGameClient otherwise. On Android, game data (last level, kill points, unlocks)
 * is saved to and restored from the social cloud, keyed by the social user id. The static fields
 * let another scene leave a score to report and an ad to show for the next time this menu starts.
 */
using System.Collections;
using Lean.Pool;
using Newtonsoft.Json.Linq;
using Rallaren;
using UnityEngine;
using UnityEngine.Networking.Match;
using UnityEngine.UI;
using Util;

public partial class MainMenuScene : MonoBehaviour {

  /// <summary>
  /// Set in Awake so that other objects and callbacks can reach the menu.
  /// </summary>
  public static MainMenuScene instance;

  public static bool needRegisterScore;
  public static int score;
  public static bool needShowAds;

  public Text startLevelText;
  public Text startText;
  public Text optionText;
  public Text exitText;
  public Text noAdsText;
  public Text storeText;
  public Text rankingText;
  public Text purchaseRestoreText;
  public Text adsRewardText;
  public GameObject exitButton;
  public GameObject restoreButton;

  /// <summary>
  /// Launch count kept in PlayerPrefs; a value of 1 marks the first launch.
  /// </summary>
  private int executionCount;

  private void Awake() {
    instance = this;
  }

  private void Start() {
    UI.DetachDimmed();
    UI.DetachProgress();

    // Returns every pooled object left over from a previous scene to its pool.
    LeanPool.DespawnAll();
    executionCount = PlayerPrefs.GetInt(StringConstants.ExecutionCount, 0);
    executionCount += 1;
    PlayerPrefs.SetInt(StringConstants.ExecutionCount, executionCount);

    // Runs only on the first launch. It picks the language from the system language and, on
    // Android, tries to restore data from the cloud.
    if (executionCount == 1) {
      SetLanguage();
      if (Check.IsAndroid()) {
        // Runs as a coroutine so that its 0.2 second delay lets the scene finish starting before
        // the dimmed backdrop and progress indicator are attached.
        StartCoroutine(RestoreGameData());
      }
    }
    LocalizeUI();

    if (Check.IsIOS()) {
      exitButton.SetActive(false);
    } else if (Check.IsAndroid()) {
      restoreButton.SetActive(false);
    }

    if (!Check.IsPC()) {
      SetResolution();
      SocialModule.Init();
    }
    HierarchyScaler.LoadXmls();
    Rallaren.Storage.Get();

    Application.targetFrameRate = 30;
    QualitySettings.vSyncCount = 0;
    AudioManager2.instance.PlayBgm(ResourceStorage.BgmType.MainMenu);

    // The score is reported only once, because the flag and score are cleared right away. On
    // Android the local data is also saved to the cloud at this point.
    if (needRegisterScore && score > 0) {
      SocialModule.ReportScore(score);
      score = 0;
      needRegisterScore = false;
      if (Check.IsAndroid()) {
        SaveGameDataToSocialCloud();
      }
    }
    if (needShowAds) {
      UnityAdsHelper.instance.ShowRewardedAd(null, false);
      needShowAds = false;
    }

    ShowTip();
  }

  private IEnumerator RestoreGameData() {
    yield return new WaitForSeconds(0.2f);
    UI.AttachDimmed(GameObjectCache.instance.mainCanvas);
    UI.AttachProgress(GameObjectCache.instance.mainCanvas);
    SocialModule.Login(OnLogin);
  }

  public void OnLogin(bool success) {
    // Short-circuits, so the cloud load runs only after a successful login. When the load starts,
    // its callback removes the progress indicator and backdrop itself. They are removed here only
    // on login failure or when no load was started.
    if (!success || !LoadGameDataFromSocialCloud()) {
      UI.DetachProgress();
      UI.DetachDimmed();
    }
  }

  /// <summary>
  /// Stores the chosen Language value under the Language key. All three Chinese system values share
  /// one setting.
  /// </summary>
  private void SetLanguage() {
    int lang = 0;
    switch (Application.systemLanguage) {
      case SystemLanguage.Korean:
        lang = (int)Language.Korean;  // 한국어
        break;
      case SystemLanguage.Japanese:
        lang = (int)Language.Japanese;  // 일본어
        break;
      case SystemLanguage.ChineseSimplified:
      case SystemLanguage.ChineseTraditional:
      case SystemLanguage.Chinese:
        lang = (int)Language.Chinese;  // 중국어
        break;
      default:
        lang = (int)Language.English;  // 영어
        break;
    }
    PlayerPrefs.SetInt(StringConstants.Language, lang);
  }

  public void SetResolution() {
    // Fixed 1920x1080 full screen. NeverSleep keeps the screen from dimming while the app runs.
    Screen.SetResolution(1920, 1080, true);
    Screen.sleepTimeout = SleepTimeout.NeverSleep;
  }

  public void ShowTip() {
    var tipPrefab = Resources.Load(StringConstants.UiTip) as GameObject;
    var tip = Instantiate(tipPrefab, GameObjectCache.instance.mainCanvas.transform);
    tip.GetComponent<Tip>().SetTipType(TipType.MainScene);
  }

  /// <summary>
  /// A logged-in social user starts at once under the social name. Otherwise the login dialog opens
  /// above a dimmed backdrop.
  /// </summary>
  public void OnClickedPlayBtn() {
    AudioManager2.instance.OnClickedButton();
    if (SocialModule.IsLogined()) {
      StartGame(SocialModule.GetUserName());
    } else {
      UI.AttachDimmed(GameObjectCache.instance.mainCanvas);
      Instantiate(Resources.Load(StringConstants.UiLogin), GameObjectCache.instance.mainCanvas.transform);
    }
  }

  public void OnClickedOptionsBtn() {
    AudioManager2.instance.OnClickedButton();
    UI.AttachDimmed(GameObjectCache.instance.mainCanvas);
    GameObject prefab = Resources.Load(StringConstants.UiOptions) as GameObject;
    LeanPool.Spawn(prefab, prefab.transform.position, prefab.transform.rotation, GameObjectCache.instance.mainCanvas.transform);
  }

  public void OnClickedExitBtn() {
    AudioManager2.instance.OnClickedButton();
    Application.Quit();
  }

  public void OnClickedRankingBtn() {
    AudioManager2.instance.OnClickedButton();
    SocialModule.ShowLeaderboardUI();
  }

  public void StartGame(string nickName) {
    UI.AttachDimmed(GameObjectCache.instance.mainCanvas);
    UI.AttachProgress(GameObjectCache.instance.mainCanvas);
    // Debug builds skip StartGameClient and start a client directly. The session id is random,
    // from 0 up to int.MaxValue - 1, because the integer Random.Range excludes its maximum.
    if (Debug.isDebugBuild) {
      MyNetworkManager.instance.nickName = nickName;
      MyNetworkManager.instance.playerSessionId = Random.Range(0, int.MaxValue).ToString();
      MyNetworkManager.instance.StartClient(null, Get.NetworkConnectionConfig(false));
    } else {
      GetComponent<StartGameClient>().StartConnection(nickName);
    }
  }

  public void OnClickedRestoreButton() {
    AudioManager2.instance.OnClickedButton();
    GetComponent<IAP>().RestorePurchases();
  }

  public void OnClickedStoreButton() {
    AudioManager2.instance.OnClickedButton();
    UI.AttachDimmed(GameObjectCache.instance.mainCanvas);
    var prefab = Resources.Load(StringConstants.UiStore) as GameObject;
    Instantiate(prefab, GameObjectCache.instance.mainCanvas.transform);
  }

  public void OnClickedAdsRewardButton() {
    AudioManager2.instance.OnClickedButton();
    UI.AttachDimmed(GameObjectCache.instance.mainCanvas);
    var prefab = Resources.Load(StringConstants.UiAdsReward) as GameObject;
    Instantiate(prefab, GameObjectCache.instance.mainCanvas.transform);
  }

  /// <summary>
  /// Does nothing without a social user id. Missing keys fall back to level 1 and zero kill points.
  /// The JSON object is saved under "User_" plus the id, the same key that
  /// LoadGameDataFromSocialCloud reads.
  /// </summary>
  private void SaveGameDataToSocialCloud() {
    string id = SocialModule.GetUserId();
    if (id.Length <= 0) {
      return;
    }

    var data = new JObject();
    data["LastLevel"] = PlayerPrefs.GetInt(StringConstants.LastLevel, 1);
    data["TotalKillPoint"] = PlayerPrefs.GetInt(StringConstants.TotalKillPoint, 0);
    data["UnlockSkins"] = PlayerPrefs.GetString(StringConstants.UnlockSkins);
    data["UnlockSkills"] = PlayerPrefs.GetString(StringConstants.UnlockSkills);
    data["NeedLevelDown"] = PlayerPrefs.GetInt(StringConstants.NeedLevelDown);
    if (Check.IsAndroid()) {
      SocialModule.SaveToCloud("User_" + id, data.ToString());
    }
  }

  /// <summary>
  /// Returns true only when a cloud load was started on Android; the data arrives later in the
  /// callback, which always removes the progress indicator and backdrop. Data starting with '@' is
  /// logged as an error and nothing is changed. Otherwise the four main values overwrite the local
  /// PlayerPrefs, and NeedLevelDown is written only if present, so data saved without that key
  /// still loads.
  /// </summary>
  private bool LoadGameDataFromSocialCloud() {
    string id = SocialModule.GetUserId();
    if (id.Length <= 0) {
      return false;
    }
    if (Check.IsAndroid()) {
      SocialModule.LoadFromCloud("User_" + id,
        (string data) => {
          UI.DetachProgress();
          UI.DetachDimmed();
          if (data.Length > 0) {
            if (data[0] == '@') {
              Debug.LogError("Failed to restore game data. " + data);
            } else {
              JObject json = JObject.Parse(data);
              int lastLevel = json["LastLevel"].ToObject<int>();
              int killPoint = json["TotalKillPoint"].ToObject<int>();
              string unlockSkins = json["UnlockSkins"].ToString();
              string unlockSkills = json["UnlockSkills"].ToString();
              PlayerPrefs.SetInt(StringConstants.LastLevel, lastLevel);
              PlayerPrefs.SetInt(StringConstants.TotalKillPoint, killPoint);
              PlayerPrefs.SetString(StringConstants.UnlockSkins, unlockSkins);
              PlayerPrefs.SetString(StringConstants.UnlockSkills, unlockSkills);
              JToken jsonValue = null;
              if (json.TryGetValue("NeedLevelDown", out jsonValue)) {
                PlayerPrefs.SetInt(StringConstants.NeedLevelDown, jsonValue.ToObject<int>());
              }
              // Refreshes the start level label after the restore, if the menu still exists.
              if (instance != null) {
                startLevelText.text = StringConstants.GetUserString("StartLevel") + Get.StartLevel().ToString();
              }
              UI.PopupMessageBox(GameObjectCache.instance.mainCanvas, StringConstants.GetUserString("RestoreGameData"));
            }
          }
        });
      return true;
    } else {
      return false;
    }
  }

  public void LocalizeUI() {
    startLevelText.text = StringConstants.GetUserString("StartLevel") + Get.StartLevel().ToString();
    startText.text = StringConstants.GetUserString("Start");
    optionText.text = StringConstants.GetUserString("Option");
    exitText.text = StringConstants.GetUserString("Exit");
    noAdsText.text = StringConstants.GetUserString("NoAds");
    storeText.text = StringConstants.GetUserString("Store");
    rankingText.text = StringConstants.GetUserString("Ranking");
    purchaseRestoreText.text = StringConstants.GetUserString("PurchaseRestore");
    adsRewardText.text = StringConstants.GetUserString("AdsReward");
  }

}
