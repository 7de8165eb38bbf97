/*
 * Tips come from six fixed key arrays, one per TipType. SetTipType picks an array and shows its
 * first tip. After that, Update advances the tip on a timer, and the up and down buttons step back
 * or forward. All of these go through UpdateText, which wraps the index, writes the localized text
 * and a one-based counter, and restarts the timer. The on/off choice is read from PlayerPrefs in
 * Start and written by OnChangedToggle. The isStarting, isGameOvering and isSetTip flags are
 * raised around code-driven toggle changes, so those callbacks skip the click sound and, during
 * game over, skip saving.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

// 50글자 정도가 최대인 듯.
/// <summary>
/// Tip panel that cycles through the tips for the current screen every tipChangeTerm seconds
/// and saves the player's on/off choice.
/// </summary>
public partial class Tip : MonoBehaviour
{
    #region Fields
    public Text text;
    public Transform textTrans;
    public Text countText;
    public Toggle toggle;
    public Toggle zoom;
    public Image pannel;
    public RectTransform rectTrans;
    public GameObject upButton;
    public GameObject countPanel;
    public GameObject downButton;
    public GameObject zoomObject;

    private Transform trans;
    private TipType tipType;

    /// <summary>
    /// Index into the current type's key array, kept in range by SetTipIndex.
    /// </summary>
    private int nowTipIndex;
    private float lastTipUpdateTime;
    /// <summary>
    /// 1 shows and cycles tips, and 0 makes Update return at once; read from PlayerPrefs with a
    /// default of 1.
    /// </summary>
    private int gameTip;

    /// <summary>
    /// Set only while code changes a toggle, so the change callbacks can tell that change apart
    /// from a user tap.
    /// </summary>
    private bool isStarting;
    private bool isGameOvering;
    private bool isSetTip;

    /// <summary>
    /// Captured in Start. Zoom doubles these originals rather than the current values, so toggling
    /// zoom repeatedly never compounds.
    /// </summary>
    private float orgY;
    private float orgHeight;
    private float orgTextHeight;
    #endregion

    #region Static Fields
    // New tip을 추가하면 여기에도 키 순서대로 추가.
    private static string[] mainSceneTipKeys = new string[]
    {
        "TipMainScene1",
        "TipMainScene2",
        "TipMainScene3",
        "TipMainScene4"
    };

    private static string[] animalChoiceTipKeys = new string[]
    {
        "TipAnimalChoice1",
        "TipAnimalChoice2",
        "TipAnimalChoice3",
        "TipAnimalChoice4",
    };

    private static string[] skillChoiceTipKeys = new string[]
    {
        "TipSkillChoice1",
    };

    private static string[] flockSceneTipKeys = new string[]
    {
        "TipFlockScene1",
        "TipFlockScene2",
    };

    private static string[] gameSceneTipKeys = new string[]
    {
        "TipGameScene1",
        "TipGameScene2",
        "TipGameScene3",
        "TipGameScene4",
        "TipGameScene5",
        "TipGameScene6",
        "TipGameScene7",
        "TipGameScene8",
        "TipGameScene9",
        "TipGameScene10",
        "TipGameScene11",
        "TipGameScene12",
        "TipGameScene13",
        "TipGameScene14",
        "TipGameScene15",
        "TipGameScene16",
        "TipGameScene17",
        "TipGameScene18",
        "TipGameScene19",
        "TipGameScene20"
    };

    private static string[] gameOverTipKeys = new string[]
    {
        "TipGameOver1",
    };

    /// <summary>
    /// Measured against Time.time, so this is 10 seconds.
    /// </summary>
    private static float tipChangeTerm = 10f;
    #endregion

    #region Unity Event Functions
    private void Start()
    {
        trans = transform;
        orgY = trans.position.y;
        orgHeight = rectTrans.rect.height;
        orgTextHeight = text.rectTransform.rect.height;

        isStarting = true;
        gameTip = PlayerPrefs.GetInt(StringConstants.GameTip, 1);
        // Setting isOn raises the toggle's value-changed event when the value differs; isStarting
        // keeps the click sound out of OnChangedToggle during this.
        toggle.isOn = gameTip == 1 ? true : false;
        isStarting = false;
    }

    private void Update()
    {
        if (gameTip == 0)
        {
            return;
        }

        if (Time.time - lastTipUpdateTime > tipChangeTerm)
        {
            UpdateText(1);
        }

        // The text grows in horizontally from the zero scale set by UpdateText, at 5 per second,
        // reaching 1 after about 0.2 seconds, where it is clamped.
        if (textTrans.localScale.x <= 1f)
        {
            textTrans.localScale = new Vector3(Mathf.Min(textTrans.localScale.x + (5f * Time.deltaTime), 1f), 1f, 1f);
        }
    }
    #endregion

    #region Other Functions
    public void SetTipType(TipType type)
    {
        isSetTip = true;

        tipType = type;
        nowTipIndex = 0;
        UpdateText(0);
        // Game over forces the panel on even if the player turned tips off. isGameOvering stops
        // OnChangedToggle from saving that forced state, and gameTip is set to 1 only in memory,
        // so tips cycle now while the saved preference stays as it was.
        if (tipType == TipType.GameOver)
        {
            isGameOvering = true;
            toggle.isOn = true;
            isGameOvering = false;
            gameTip = 1;
        }

        // Every type change leaves the panel unzoomed; isSetTip silences the click sound in
        // OnChangedZoom.
        zoom.isOn = false;
        isSetTip = false;
    }

    private void UpdateText(int deltaIndex)
    {
        // For a type with no case below, tipCount stays 0 and the text is left unchanged.
        int tipCount = 0;
        switch (tipType)
        {
            case TipType.MainScene:
                tipCount = mainSceneTipKeys.Length;
                SetTipIndex(deltaIndex, tipCount);
                text.text = StringConstants.GetUserString(mainSceneTipKeys[nowTipIndex]);
                break;
            case TipType.AnimalChoice:
                tipCount = animalChoiceTipKeys.Length;
                SetTipIndex(deltaIndex, tipCount);
                text.text = StringConstants.GetUserString(animalChoiceTipKeys[nowTipIndex]);
                break;
            case TipType.SkillChoice:
                tipCount = skillChoiceTipKeys.Length;
                SetTipIndex(deltaIndex, tipCount);
                text.text = StringConstants.GetUserString(skillChoiceTipKeys[nowTipIndex]);
                break;
            case TipType.FlockScene:
                tipCount = flockSceneTipKeys.Length;
                SetTipIndex(deltaIndex, tipCount);
                text.text = StringConstants.GetUserString(flockSceneTipKeys[nowTipIndex]);
                break;
            case TipType.GameScene:
                tipCount = gameSceneTipKeys.Length;
                SetTipIndex(deltaIndex, tipCount);
                text.text = StringConstants.GetUserString(gameSceneTipKeys[nowTipIndex]);
                break;
            case TipType.GameOver:
                tipCount = gameOverTipKeys.Length;
                SetTipIndex(deltaIndex, tipCount);
                text.text = StringConstants.GetUserString(gameOverTipKeys[nowTipIndex]);
                break;
        }

        // The counter is one-based, so index 2 of the 20 game tips shows 3/20.
        StringBuilder sb = new StringBuilder();
        sb.Append((nowTipIndex + 1).ToString()).Append('/').Append(tipCount.ToString());
        countText.text = sb.ToString();

        // Restarting the timer here means a manual step also pushes the next automatic change a
        // full tipChangeTerm away. The zero x scale restarts the grow-in in Update.
        lastTipUpdateTime = Time.time;
        textTrans.localScale = new Vector3(0f, 1f, 1f);
    }

    private void SetTipIndex(int deltaIndex, int length)
    {
        // Wraps only once in either direction, so it relies on the step not exceeding length; with
        // four tips, 3 + 1 gives 0 and 0 - 1 gives 3.
        int index = nowTipIndex + deltaIndex;
        if (index >= length)
        {
            index -= length;
        }
        else if (index < 0)
        {
            index = length + index;
        }

        nowTipIndex = index;
    }
    #endregion

    #region Click Events
    public void OnClickedUpButton()
    {
        UpdateText(-1);

        AudioManager2.instance.OnClickedButton();
    }

    public void OnClickedDownButton()
    {
        UpdateText(1);

        AudioManager2.instance.OnClickedButton();
    }

    public void OnChangedToggle()
    {
        // Turning zoom off first restores the normal size before the panel is shown or hidden.
        if (zoom.isOn)
        {
            zoom.isOn = false;
        }

        bool isActive = toggle.isOn;
        pannel.enabled = isActive;
        text.enabled = isActive;
        upButton.SetActive(isActive);
        countPanel.SetActive(isActive);
        downButton.SetActive(isActive);
        zoomObject.SetActive(isActive);

        // During game over, the forced change is not stored and touches neither gameTip nor the
        // timer.
        if (!isGameOvering)
        {
            gameTip = isActive ? 1 : 0;
            PlayerPrefs.SetInt(StringConstants.GameTip, gameTip);

            lastTipUpdateTime = Time.time;
        }

        if (!isStarting && !isGameOvering)
        {
            AudioManager2.instance.OnClickedButton();
        }
    }

    public void OnChangedZoom()
    {
        bool isActive = zoom.isOn;

        if (!isSetTip)
        {
            AudioManager2.instance.OnClickedButton();
        }

        Vector3 pos = trans.position;
        // Doubles the original world y, not the current one, so toggling back and forth returns
        // the panel to the same place.
        pos.y = orgY * (isActive ? 2 : 1);
        transform.position = pos;

        Vector2 size = rectTrans.sizeDelta;
        size.y = orgHeight * (isActive ? 2 : 1);
        rectTrans.sizeDelta = size;

        Vector2 textSize = text.rectTransform.sizeDelta;
        textSize.y = orgTextHeight * (isActive ? 2 : 1);
        text.rectTransform.sizeDelta = textSize;
    }
    #endregion
}
