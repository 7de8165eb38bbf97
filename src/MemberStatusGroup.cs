/*
 * Keeps the on-screen flock member list, one MemberStatus row per player serial. OnMemberList
 * rebuilds the whole list: it despawns every row and creates a new one for each usable entry.
 * Later level, HP and death events update or remove rows by serial and ignore serials that have no
 * row. Rows are spawned from a pool under content, using the prefab loaded in Start, so Start must
 * run before any member event.
 */
using System.Collections.Generic;
using Lean.Pool;
using UnityEngine;
using UnityEngine.UI;

public partial class MemberStatusGroup : MonoBehaviour {

  public static MemberStatusGroup instance;

  public RectTransform content;
  public Image flockMasterStarImage;

  /// <summary>
  /// Keyed by player serial. Creating a serial that already exists replaces the stored entry.
  /// </summary>
  private Dictionary<int, MemberStatus> items = new Dictionary<int, MemberStatus>();
  private GameObject memberStatusPrefab;
  private Vector3 statusPosition;
  private Quaternion statusRotation;

  private bool isFirstOnMemberList = true;

  private void Awake() {
    instance = this;
  }

  private void Start() {
    memberStatusPrefab = Resources.Load(StringConstants.UiMemberStatus) as GameObject;
    statusPosition = memberStatusPrefab.transform.position;
    statusRotation = memberStatusPrefab.transform.rotation;
  }

  public void OnMemberList(MemberInfo[] memberInfos) {
    // The flock master star is shown from the first member list onward and never hidden here.
    if (!flockMasterStarImage.enabled) {
      flockMasterStarImage.enabled = true;
    }
    // The count before clearing is compared later with the new array length to detect that a
    // member joined.
    int oldCount = items.Count;

    foreach (var item in items) {
      LeanPool.Despawn(item.Value.gameObject);
    }
    items.Clear();

    int len = memberInfos.Length;
    for (int i = 0; i < len; i++) {
      MemberInfo info = memberInfos[i];

      var player = info.player;
      if (player == null) {
        continue;
      }
      var playerInfo = player.GetComponent<PlayerInfo>();
      if (playerInfo == null) {
        continue;
      }

      // The member colour is picked from a shared palette by the entry's colorIndex. Entries with
      // a null player or no PlayerInfo were skipped above.
      OnMemberCreated(playerInfo.serial, Rallaren.Constants.flockMemberColors[info.colorIndex], playerInfo.nickName);
      OnMemberLevelChanged(playerInfo.serial, playerInfo.level);
      OnMemberHpChanged(playerInfo.serial, playerInfo.hud.GetMaxHp(), playerInfo.hp);
    }

    // The join sound is skipped on the first list, which only fills the initial roster. After that
    // it plays only when the new array is longer than the old list: 3 rows followed by 4 entries
    // plays it, while 4 followed by 4 does not. The array length also counts entries that were
    // skipped.
    if (!isFirstOnMemberList && oldCount < len) {
      AudioManager2.instance.PlaySoundEffect(ResourceStorage.SoundEffectType.Player_MemberIn, Vector3.zero);
    }
    isFirstOnMemberList = false;
  }

  public void OnMemberCreated(int playerSerial, Color memberColor, string name) {
    var go = LeanPool.Spawn(memberStatusPrefab, statusPosition, statusRotation, content);
    var status = go.GetComponent<MemberStatus>();
    status.SetArrowColor(memberColor);
    status.SetName(name);
    items[playerSerial] = status;
  }

  public void OnMemberHpChanged(int playerSerial, int maxHp, int nowHp) {
    MemberStatus status = null;
    if (items.TryGetValue(playerSerial, out status)) {
      status.SetHp(maxHp, nowHp);
    }
  }

  public void OnMemberLevelChanged(int playerSerial, int level) {
    MemberStatus status = null;
    if (items.TryGetValue(playerSerial, out status)) {
      status.SetLevel(level);
    }
  }

  /// <summary>
  /// Removes and despawns the row if it exists. The leave sound plays for any serial except the
  /// local player's, even when no row was found.
  /// </summary>
  public void OnMemberDead(int playerSerial) {
    MemberStatus status = null;
    if (items.TryGetValue(playerSerial, out status)) {
      items.Remove(playerSerial);
      LeanPool.Despawn(status.gameObject);
    }

    if (playerSerial != PlayerInfo.local.serial) {
      AudioManager2.instance.PlaySoundEffect(ResourceStorage.SoundEffectType.Player_MemberOut, Vector3.zero);
    }
  }

}
