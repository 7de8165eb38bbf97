/*
 * Options popup that shows saved settings and writes the user's changes to PlayerPrefs. OnEnable
 * starts the pop-in scale, shows the exit button only when a GameScene exists, localizes the texts
 * and sets isStarting. The next Update then loads the stored values into the controls and clears
 * the flag, so the change handlers triggered by that load save nothing. Start attaches the
 * radio-group listeners. Radio choices are told apart by comparing each toggle's Label text with
 * StringConstants names. The handlers then notify AudioManager2, GameScene or MainMenuScene so the
 * change takes effect.
 */
using UnityEngine;
using UnityEngine.UI;
using Lean.Pool;

public partial class Options : MonoBehaviour {

    public ToggleGroup graphicsQualityToggleGroup;

    public Toggle soundEffectToggle;

    public Toggle bgmToggle;

    public Slider soundVolumeSlider;

    public Toggle gameGuideToggle;

    public ToggleGroup languageToggleGroup;

    public ToggleGroup joystickToggleGroup;

    public GameObject gameExitButton;


    public Text titleText, languageText, graphicsText, soundSetText, soundEffectText, bgmText, tutoText, guideText, volumeText, joystickText, gameExitText;

    


    // 스타팅 효과
    private Util.PopupScaler scaler = new Util.PopupScaler();


    // Start할 때마다 하지안하기위해
    private bool isFirst = true;
    /// <summary>
    /// Stays true from OnEnable until the first Update has loaded the saved values; every change
    /// handler returns early while it is set.
    /// </summary>
    private bool isStarting = false;

    void OnEnable() {
        // 게임 안에서만 게임종료 버튼 보이기
        gameExitButton.SetActive(GameScene.instance != null);

        // Pop-in from scale 0 to 1, advanced by the scaler.Update call in Update.
        scaler.Start(transform, 0, 1);
        isStarting = true;

        LocalizeUI();
    }

    void Start() {
        if(isFirst) { ///> AddListener의 중첩을 막기위해 isFirst사용 
            var toggles = graphicsQualityToggleGroup.ActiveToggles();
            foreach(var toggle in toggles) {
                toggle.onValueChanged.AddListener(OnChangedGraphicsQuality);
            }

            var languageToggles = languageToggleGroup.ActiveToggles();
            foreach(var toggle in languageToggles) {
                toggle.onValueChanged.AddListener(OnChangedLanguage);
            }

            var joystickToggles = joystickToggleGroup.ActiveToggles();
            foreach(var toggle in joystickToggles) {
                toggle.onValueChanged.AddListener(OnChangedJoystickMode);
            }


            isFirst = false;
        }
    }


    void Update() {
        scaler.Update();

        if(isStarting) { ///> OnEnable의 OnChanged 이벤트 호출을 막기 위해 Update에서 값을 조정함. 
            LoadOptionValues();
            isStarting = false;
        }
    }


    // 옵션 값
    private void LoadOptionValues() {
        // GraphicsQuality
        int graphicsQuality = PlayerPrefs.GetInt(StringConstants.GraphicsQuality, (int)GraphicsQualityType.High);

        string toggleName = string.Empty;

	
        // An unrecognised stored number leaves toggleName empty, so the loop below turns every
        // toggle off unless a label is itself empty.
        switch(graphicsQuality) {
        case (int)GraphicsQualityType.High:
            toggleName = StringConstants.High;
            break;
        case (int)GraphicsQualityType.Medium:
            toggleName = StringConstants.Medium;
            break;
        case (int)GraphicsQualityType.Low:
            toggleName = StringConstants.Low;
            break;
        default:

            break;
        }


        var toggles = graphicsQualityToggleGroup.ActiveToggles();
        foreach(var toggle in toggles) {
            var label = toggle.transform.Find(StringConstants.Label).GetComponent<Text>().text;

            if(label == toggleName) { // XXX : Supposed that we don't use translation names yet.
                toggle.isOn = true;
            }
            else {
                toggle.isOn = false;
            }
        }

        // SoundEffect
        int soundEffectEnable = PlayerPrefs.GetInt(StringConstants.SoundEffect, (int)BooleanType.True);
        // A missing key defaults to True, so sound effects start enabled.
        soundEffectToggle.isOn = soundEffectEnable == (int)BooleanType.True;

        // BGM
        int bgmEnable = PlayerPrefs.GetInt(StringConstants.BGM, (int)BooleanType.True);
        bgmToggle.isOn = bgmEnable == (int)BooleanType.True;

        // SoundVolume
        float soundVolume = PlayerPrefs.GetFloat(StringConstants.SoundVolume, 1f);
        // Defaults to 1 when no volume has been saved.
        soundVolumeSlider.value = soundVolume;

        // GameGuide, BooleanType(1 이면 꺼짐)
        int gameGuideDisable = PlayerPrefs.GetInt(StringConstants.GameGuide); // false상태임 실제 로컬에 저장된 값이 없으면 false값
        // The stored value is inverted: the toggle shows on only when the value is False, which
        // includes the case where no key is stored.
        gameGuideToggle.isOn = (gameGuideDisable == (int)BooleanType.False);


        // Language
        int language = PlayerPrefs.GetInt(StringConstants.Language, (int)Language.English);

        string languageName = string.Empty;

        switch(language) {
        case (int)Language.English:
            languageName = StringConstants.English;
            break;
        case (int)Language.Korean:
            languageName = StringConstants.Korean;
            break;
        case (int)Language.Japanese:
            languageName = StringConstants.Japanese;
            break;
        case (int)Language.Chinese:
            languageName = StringConstants.Chinese;
            break;
        default:
            
            break;
        }


        var languageToggles = languageToggleGroup.ActiveToggles();
        foreach(var toggle in languageToggles) {
            var label = toggle.transform.Find(StringConstants.Label).GetComponent<Text>().text;

            if(label == languageName) {
                toggle.isOn = true;
            }
            else {
                toggle.isOn = false;
            }
        }



        // 조이스틱모드
        int joystickMode = PlayerPrefs.GetInt(StringConstants.IsFixedJoyStick, (int)JoystickMode.Fixed);

        string joystickName = string.Empty;

        switch(joystickMode) {
        case (int)JoystickMode.Flexible:
            joystickName = StringConstants.Flexible;
            break;
        case (int)JoystickMode.Fixed:
            joystickName = StringConstants.Fixed;
            break;
        default:
            
            break;
        }


        var joystickToggles = joystickToggleGroup.ActiveToggles();
        foreach(var toggle in joystickToggles) {
            var label = toggle.transform.Find(StringConstants.Label).GetComponent<Text>().text;

            if(label == joystickName) { 
                toggle.isOn = true;
            }
            else {
                toggle.isOn = false;
            }
        }
    }




    public void OnChangedGraphicsQuality(bool isOn) {
        if(isStarting || !isOn) ///> 이벤트 핸들러가 false, true 두번 호출되므로 true일 때만 저장한다.
            return;

        AudioManager2.instance.OnClickedRadio();
        
        
        // Reads the label of whichever toggle is now on; a label matching neither Medium nor Low
        // is saved as High.
        var toggles = graphicsQualityToggleGroup.ActiveToggles();
        string label = string.Empty;

        foreach(var toggle in toggles) {
            if(toggle.isOn) {
                label = toggle.transform.Find(StringConstants.Label).GetComponent<Text>().text;
                break;
            }
        }


        int intValue = (int)GraphicsQualityType.High;

        if(label == StringConstants.Medium) {
            intValue = (int)GraphicsQualityType.Medium;
        }
        else if(label == StringConstants.Low) {
            intValue = (int)GraphicsQualityType.Low;
        }

        PlayerPrefs.SetInt(StringConstants.GraphicsQuality, intValue);

        // Quality is applied at once only inside a game; otherwise the saved value waits in
        // PlayerPrefs.
        if(GameScene.instance != null)
            GameScene.instance.OnChangedGraphicsQuality();
    }


    public void OnChangedSoundEffect() {
        if(isStarting)
            return;

        // These parameterless handlers read the control itself instead of an event argument.
        int intValue = soundEffectToggle.isOn ? (int)BooleanType.True : (int)BooleanType.False;
        PlayerPrefs.SetInt(StringConstants.SoundEffect, intValue);

        AudioManager2.instance.OnClickedToggle();
    }


    public void OnChangedBGM() {
        if(isStarting) 
            return;

        int intValue = bgmToggle.isOn ? (int)BooleanType.True : (int)BooleanType.False;
        PlayerPrefs.SetInt(StringConstants.BGM, intValue);

        AudioManager2.instance.OnClickedToggle();
        // After saving, the audio manager is told to apply the new BGM setting.
        AudioManager2.instance.OnChangedOptionBgm();
    }


    public void OnChangedSoundVolume() {
        if(isStarting)
            return;

        // The raw slider value is saved as a float before the audio manager applies it.
        PlayerPrefs.SetFloat(StringConstants.SoundVolume, soundVolumeSlider.value);

        AudioManager2.instance.OnClickedSliderChange();
        AudioManager2.instance.OnChangedOptionSoundVolume();
    }


    public void OnClickedGameExitBtn() {
        AudioManager2.instance.OnClickedButton();
        // NeedLevelDown is saved as True before leaving the game. OnEnable shows this button only
        // when GameScene.instance exists.
        PlayerPrefs.SetInt(StringConstants.NeedLevelDown, (int)BooleanType.True);
        GameScene.instance.ExitGame(true);
    }
    



    public void OnChangedGameGuide() {
        if(isStarting)
            return;

        // Stored inverted, matching LoadOptionValues: toggle on saves False, toggle off saves
        // True.
        int intValue = gameGuideToggle.isOn ? (int)BooleanType.False : (int)BooleanType.True;
        PlayerPrefs.SetInt(StringConstants.GameGuide, intValue);

        AudioManager2.instance.OnClickedToggle();
    }




    public void OnClickedCloseBtn() {
        AudioManager2.instance.OnClickedButton();
        // Removes the dim overlay, then returns the popup to the pool; the next spawn runs
        // OnEnable again, which reloads the values.
        Util.UI.DetachDimmed();

        LeanPool.Despawn(gameObject, 0); // delay가 있을 시 popupManager의 스택 팝부분을 수정하여 null예외를 막아줘야한다.
    }
    






    public void OnChangedLanguage(bool isOn) {
        if(isStarting || !isOn)
            return;

        AudioManager2.instance.OnClickedRadio();

        var toggles = languageToggleGroup.ActiveToggles();
        string label = string.Empty;

        foreach(var toggle in toggles) {
            if(toggle.isOn) {
                label = toggle.transform.Find(StringConstants.Label).GetComponent<Text>().text;
                break;
            }
        }

        // A label that matches none of the four names is saved as English.
        int intValue = (int)Language.English;

        if(label == StringConstants.English) {
            intValue = (int)Language.English;
        }
        else if(label == StringConstants.Korean) {
            intValue = (int)Language.Korean;
        }
        else if(label == StringConstants.Japanese) {
            intValue = (int)Language.Japanese;
        }
        else if(label == StringConstants.Chinese) {
            intValue = (int)Language.Chinese;
        }


        // setprefs
        PlayerPrefs.SetInt(StringConstants.Language, intValue);

        // local ui
        LocalizeUI();

        if(MainMenuScene.instance != null) {
            MainMenuScene.instance.LocalizeUI();
        }

        if(GameScene.instance != null) {
            GameScene.instance.LocalizeUI();
        }
        
    }



    public void OnChangedJoystickMode(bool isOn) {
        if(isStarting || !isOn)
            return;


        AudioManager2.instance.OnClickedRadio();

        var toggles = joystickToggleGroup.ActiveToggles();
        string label = string.Empty;

        foreach(var toggle in toggles) {
            if(toggle.isOn) {
                label = toggle.transform.Find(StringConstants.Label).GetComponent<Text>().text;
                break;
            }
        }

        // A label that matches neither name is saved as Fixed.
        int intValue = (int)JoystickMode.Fixed;

        if(label == StringConstants.Fixed) {
            intValue = (int)JoystickMode.Fixed;
        }
        else if(label == StringConstants.Flexible) {
            intValue = (int)JoystickMode.Flexible;
        }


        // setprefs
        PlayerPrefs.SetInt(StringConstants.IsFixedJoyStick, intValue);

        // The new joystick mode is pushed to the live joystick only while a game scene exists.
        if(GameScene.instance != null) {
            GameScene.instance.joystick.OnChangedJoystickMode();
        }

    }


    /// <summary>
    /// Runs on every OnEnable and after a language change, fetching each label's text again by its
    /// key.
    /// </summary>
    public void LocalizeUI() {
        titleText.text = StringConstants.GetUserString("o_option");
        languageText.text = StringConstants.GetUserString("o_language");
        graphicsText.text = StringConstants.GetUserString("o_graphics");
        soundSetText.text = StringConstants.GetUserString("o_soundSet");
        soundEffectText.text = StringConstants.GetUserString("o_soundEffect");
        bgmText.text = StringConstants.GetUserString("o_bgm");
        tutoText.text = StringConstants.GetUserString("o_tuto");
        guideText.text = StringConstants.GetUserString("o_guide");
        volumeText.text = StringConstants.GetUserString("o_volume");
        joystickText.text = StringConstants.GetUserString("o_joystick");
        gameExitText.text = StringConstants.GetUserString("o_exit");
    }
}
