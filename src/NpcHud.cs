/*
 * Billboard HUD over an NPC showing name, level and HP. Each LateUpdate turns it to match the main
 * camera's rotation, and SetHp and SetMaxHp refresh both the text and the bar fill.
 */
using UnityEngine;
using UnityEngine.UI;

public class NpcHud : MonoBehaviour {
  public Text nameText;
  public Text levelText;

  public Text hpText;
  public UIProgressBar hpBar;

  public int maxHp;
  public int hp;

  Transform faceCameraTrans;
  Transform trans;
  void Awake () {
    faceCameraTrans = GameObjectCache.instance.mainCamera.transform;
    trans = transform;
  }

  void LateUpdate () {
    Quaternion cameraRotation = faceCameraTrans.rotation;
    trans.LookAt(trans.position + (cameraRotation * Vector3.forward),
        cameraRotation * Vector3.up);
  }

  public void SetName (string name) {
    nameText.text = name;
  }

  public void SetNameColor (Color color) {
    nameText.color = color;
  }

  public void SetLevel (int level) {
    levelText.text = level.ToString();
  }

  public void SetMaxHp (int maxHp_) {
    maxHp = maxHp_;
    UpdateHpText();
    // Float division, so hp 30 with maxHp 120 fills 0.25 of the bar.
    hpBar.fillAmount = (float)hp / (float)maxHp;
  }

  public void SetHp (int hp_) {
    hp = hp_;
    UpdateHpText();
    hpBar.fillAmount = (float)hp / (float)maxHp;
  }

  void UpdateHpText () {
    // At full health only the max is shown; otherwise hp 30 and maxHp 120 are shown as "30", then
    // StringConstants.Slash, then "120".
    if (maxHp == hp) {
      hpText.text = maxHp.ToString();
    }
    else {
      var sb = new System.Text.StringBuilder();
      sb.Append(hp.ToString()).Append(StringConstants.Slash).Append(maxHp.ToString());
      hpText.text = sb.ToString();
    }
  }
}
