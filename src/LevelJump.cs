/*
 * Pop-up that raises the local player's level by one, three or five. While it exists, the player
 * is set unhitable and a dimmed backdrop covers the canvas. Each button sends the new level and
 * destroys the pop-up. OnDestroy then makes the player hitable again and removes the backdrop, so
 * the pop-up must always end by being destroyed.
 */
using Util;
using UnityEngine;
using UnityEngine.UI;

public class LevelJump : MonoBehaviour {

  public Text titleText;
  public Text descText;

  private PopupScaler scaler = new PopupScaler();

  private void Start() {
    scaler.Start(transform, 0f, 1f);
    LocalizeUI();

    if (PlayerInfo.local != null) {
      PlayerInfo.local.CallCmdSetUnhitableType(UnhitableType.UnhitableWithImage);
    }
    UI.AttachDimmed(GameObjectCache.instance.mainCanvas);
    // Moved to the last sibling so it draws above the dimmed backdrop that was just attached.
    transform.SetAsLastSibling();
  }

  private void Update() {
    scaler.Update();
  }

  public void OnClicked1Lv() {
    if (PlayerInfo.local != null) {
      // The new level is computed here from the current level and sent as an absolute value.
      PlayerInfo.local.CallCmdSetLevel(PlayerInfo.local.level + 1);
    }

    Destroy(gameObject);
  }

  public void OnClicked3Lv() {
    if (PlayerInfo.local != null) {
      PlayerInfo.local.CallCmdSetLevel(PlayerInfo.local.level + 3);
    }

    Destroy(gameObject);
  }

  public void OnClicked5Lv() {
    if (PlayerInfo.local != null) {
      PlayerInfo.local.CallCmdSetLevel(PlayerInfo.local.level + 5);
    }

    Destroy(gameObject);
  }

  private void OnDestroy() {
    if (PlayerInfo.local != null) {
      PlayerInfo.local.CallCmdSetUnhitableType(UnhitableType.Hitable);
    }
    UI.DetachDimmed();
  }

  public void LocalizeUI() {
    titleText.text = StringConstants.GetUserString("g_levelJump");
    descText.text = StringConstants.GetUserString("lj_desc");
  }

}
