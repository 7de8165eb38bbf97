/*
 * Shows the game-over popup. Awake publishes the instance as a static singleton, and Start hands
 * the popup to a PopupScaler, which Update then ticks every frame. Start also fills the localized
 * labels. Setting writes kill counts and scores into the label arrays, ShowButton reveals the exit
 * button, and clicking it asks GameScene to exit.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Globalization;

public partial class GameOver : MonoBehaviour {

	public static GameOver instance;

	public Text[] playerKillCounts;
	public Text[] npcKillCounts;
	public Text[] scores;

    public Text titleText;
    public Text killCountText;
    public Text scoreText;
    public Text levelJumpText;
    public Text exitButtonText;
    public GameObject exitButtion;

    private Util.PopupScaler scaler = new Util.PopupScaler();

    void Awake () {
		instance = this;
	}

	// Use this for initialization
	void Start () {
        // Passes the scaler this transform, zero and the current x scale.
        scaler.Start(transform, 0f, transform.localScale.x, null);
        LocalizeUI();
        // Moving the popup to first sibling makes Unity UI draw it before, and so beneath, its
        // later siblings.
        transform.SetAsFirstSibling();
    }

	/// <summary>
	/// Settings the specified killInfo and scoreInfo.
	/// </summary>
	/// <param name="killInfo">Kill info.</param>
	/// <param name="scoreInfo">Score info.</param>
	public void Setting(Rallaren.AnimalKillInfo killInfo, Rallaren.ScoreInfo scoreInfo){
		if(killInfo != null) {
			var playerCount = killInfo.players.Length;
			// Each label array needs at least as many entries as the matching count array. A kill
			// count of 5 shows as " X 5".
			for(var i = 0; i < playerCount; i++) {
				playerKillCounts[i].text = " X " + killInfo.players[i].ToString();
			}

			var npcCount = killInfo.npcs.Length;
			for(var i = 0; i < npcCount; i++) {
				npcKillCounts[i].text = " X " + killInfo.npcs[i].ToString();
			}
		}

		if(scoreInfo != null) {
			// Invariant culture keeps number formatting the same on every device locale.
			scores[0].text = scoreInfo.level.ToString(StringConstants.ScoreFormat, CultureInfo.InvariantCulture);
			scores[1].text = scoreInfo.npcKill.ToString(StringConstants.ScoreFormat, CultureInfo.InvariantCulture);
			scores[2].text = scoreInfo.playerKill.ToString(StringConstants.ScoreFormat, CultureInfo.InvariantCulture);
			scores[3].text = scoreInfo.GetTotal().ToString(StringConstants.ScoreFormat, CultureInfo.InvariantCulture);
		}
	}

    private void Update () {
        scaler.Update();
    }

	public void ShowButton() {
		exitButtion.SetActive(true);
	}

    public void OnClickedSaveScore () {
		GameScene.instance.ExitGame (false);
	}

    public void LocalizeUI() {
        titleText.text = StringConstants.GetUserString("g_title");
        killCountText.text = StringConstants.GetUserString("g_animalCount");
        scoreText.text = StringConstants.GetUserString("g_score");
        levelJumpText.text = StringConstants.GetUserString("g_levelJump");
        exitButtonText.text = StringConstants.GetUserString("o_exit");
    }
}
