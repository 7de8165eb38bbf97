/*
 * Popup for founding a flock. It validates the typed name and the optional password, then sends a
 * StartFlockMaster message with the chosen animal, skin and skills and shows a progress overlay.
 * The private toggle controls whether the password field can be edited.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Util;

public class FlockMake : MonoBehaviour
{
    public static FlockMake instance;

    public Rallaren.PlayerAnimalType playerAnimalType;
    public int skinIndex = 0;
    public int[] skillTypes;

    public Text flockNameText;
    public Text passwordText;
    public InputField passwordInputField;
    public Toggle privateToggle;
    public Text titleText;
    public Text flockHolderText;
    public Text privateText;
    public Text passwardHolderText;
    public Text makeText;

    private PopupScaler scaler = new PopupScaler();

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        scaler.Start(transform, 0.0f, transform.localScale.x);
        LocalizeUI();
    }

    private void Update()
    {
        scaler.Update();
    }

    public void OnChangedPrivateToggle()
    {
        // The field follows the toggle, but a typed password is only used if the toggle is on at
        // submit.
        passwordInputField.interactable = privateToggle.isOn;
        AudioManager2.instance.OnClickedSliderChange();
    }

    public void OnClickedMakeBtn()
    {
        string flockName = flockNameText.text;
        // Checks run in order and stop at the first failure with a message box: empty name, then a
        // name matched by BWFManager.Contains, then an empty password on a private flock.
        if (flockName.Length <= 0)
        {
            Util.UI.PopupMessageBox(GameObjectCache.instance.mainCanvas, StringConstants.GetUserString(@"NotInputFlockName"), null, null, string.Empty);
            return;
        }

        if(Crosstales.BWF.BWFManager.Contains(flockName))
        {
            Util.UI.PopupMessageBox(GameObjectCache.instance.mainCanvas, StringConstants.GetUserString(@"FlockNameBadWord"), null, null, string.Empty);
            return;
        }

        // A public flock is sent with an empty password.
        string password = string.Empty;
        if (privateToggle.isOn)
        {
            password = passwordText.text;
            if (password.Length <= 0)
            {
                Util.UI.PopupMessageBox(GameObjectCache.instance.mainCanvas, StringConstants.GetUserString(@"NotInputPassword"), null, null, string.Empty);
                return;
            }
        }

        // A missing client is only logged, and the player sees no message box.
        if (MyNetworkManager.instance.client == null)
        {
            Debug.LogError("network client is null.");
            return;
        }

        StartFlockMasterMessage message = new StartFlockMasterMessage()
        {
            animalType = this.playerAnimalType,
            nickName = MyNetworkManager.instance.nickName,
            skinIndex = this.skinIndex,
            flockName = flockName,
            flockPassword = password,
            skillTypes = this.skillTypes,
        };
        MyNetworkManager.instance.client.Send((short)GameMsgType.StartFlockMaster, message);

        // The popup stays open after sending; only the overlay is added.
        Util.UI.AttachProgress(GameObjectCache.instance.mainCanvas);
        AudioManager2.instance.OnClickedButton();
    }

    public void LocalizeUI()
    {
        titleText.text = StringConstants.GetUserString(@"fm_title");
        flockHolderText.text = StringConstants.GetUserString(@"fm_flock");
        privateText.text = StringConstants.GetUserString(@"fm_private");
        passwardHolderText.text = StringConstants.GetUserString(@"fm_passward");
        makeText.text = StringConstants.GetUserString(@"fm_make");
    }
}
