/*
 * One row of the flock member list: a coloured arrow, a label with the level and name, and an HP
 * bar. SetLevel and SetName each keep their own value and rebuild the whole label, so they can be
 * called in either order.
 */
using Lean.Pool;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class MemberStatus : MonoBehaviour {

  public Image arrowImage;
  public Text text;
  public UIProgressBar hpBar;

  private int level = 0;
  private string nickName = string.Empty;

  /// <summary>
  /// Color is a struct, so setting alpha here does not change the caller's value.
  /// </summary>
  public void SetArrowColor(Color arrowColor) {
    arrowColor.a = 0.58f;  // 148/255
    arrowImage.color = arrowColor;
  }

  public void SetLevel(int level_) {
    level = level_;

    var builder = new StringBuilder();
    builder.Append(StringConstants.Lv).Append(level.ToString()).Append(StringConstants.Space).Append(nickName);
    text.text = builder.ToString();
  }

  public void SetName(string nickName_) {
    nickName = nickName_;

    var builder = new StringBuilder();
    builder.Append(StringConstants.Lv).Append(level.ToString()).Append(StringConstants.Space).Append(nickName);
    text.text = builder.ToString();
  }

  public void SetHp(int maxHp, int nowHp) {
    // Float division gives the fill fraction; for example, 30 of 120 HP gives 0.25.
    hpBar.fillAmount = (float)nowHp / maxHp;
  }

}
