/*
 * Fills a pop-up leaderboard with the top ranks, the local player's own row and world statistics,
 * and scales it in and out. Setting is called right after spawning and stores the button that
 * opened the board. When that button's dimmed image turns off, Update reverses the scale
 * animation. OnDisable blanks every text so a pooled instance shows nothing stale when it is
 * reused.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Util;

public class LeaderBoard : MonoBehaviour {

  public Text myRankText;
  public Text[] animalTexts;
  public Text[] levelTexts;
  public Text[] nameTexts;
  public Text[] scoreTexts;
  public Text worldInfoText;

  private LeaderBoardButton button;
  private PopupScaler scaler = new PopupScaler();

  private void OnDisable() {
    myRankText.text = string.Empty;
    int len = animalTexts.Length;
    for (int i = 0; i < len; i++) {
      animalTexts[i].text = string.Empty;
      levelTexts[i].text = string.Empty;
      nameTexts[i].text = string.Empty;
      scoreTexts[i].text = string.Empty;
    }
    worldInfoText.text = string.Empty;
  }

  private void OnEnable() {
    scaler.Start(transform, 0.0f, 1.0f);
  }

  private void Update() {
    scaler.Update();
    // The board stays open only while the button's dimmed image is enabled, which the button keeps
    // on between pointer down and pointer up. Releasing the button starts the closing scale.
    if (!button.dimmed.enabled) {
      scaler.Reverse();
    }
  }

  /// <summary>
  /// The button is stored before the null check, so Update can still follow it when no message is
  /// available.
  /// </summary>
  public void Setting(RanksAndWorldInfoMessage message, int latency, LeaderBoardButton button_) {
    button = button_;
    if (message == null) {
      return;
    }

    var myRank = new StringBuilder();
    myRank.Append(StringConstants.Sharp).Append(message.myRank.rank.ToString());
    myRankText.text = myRank.ToString();

    int len = message.top5Ranks.Length;
    // Runs one index past top5Ranks so that the last row receives myRank. Each text array
    // therefore needs at least top5Ranks.Length + 1 entries. With five top ranks, rows 0 to 4 show
    // the top entries and row 5 shows the player's own.
    for (int i = 0; i < len + 1; i++) {
      RankInfo info = null;
      if (i < len) {
        info = message.top5Ranks[i];
      } else {
        info = message.myRank;
      }


      // An entry that is null or has a rank of zero or below leaves its row empty, as OnDisable
      // left it.
      if (info == null || info.rank <= 0) {
        continue;
      }

      animalTexts[i].text = info.animalType.ToString();
      var level = new StringBuilder();
      level.Append(StringConstants.Lv).Append(info.level.ToString());
      levelTexts[i].text = level.ToString();
      nameTexts[i].text = info.name;
      scoreTexts[i].text = info.score;
    }

    var world = new StringBuilder();
    world.Append(StringConstants.PlayerCount).Append(message.playerCount.ToString())
      .Append(StringConstants.FlockCount).Append(message.flockCount.ToString())
      .Append(StringConstants.Ping).Append(latency.ToString()).Append(StringConstants.Ms);
    worldInfoText.text = world.ToString();
  }

}
