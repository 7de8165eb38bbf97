/*
 * Login dialog that starts the game through the platform social service or as a guest with a typed
 * nickname. Social login shows a progress indicator and waits for OnLogin. On success the game
 * starts under the social user name and the dialog closes; on failure the progress indicator is
 * removed and an error is shown. A guest name must be non-empty and free of filtered words, and a
 * confirmation box then starts the game.
 */
using Crosstales.BWF;
using Crosstales.BWF.Model;
using UnityEngine;
using UnityEngine.UI;
using Util;

public class Login : MonoBehaviour {

  public Text socialButtonText;
  public Text guestNickNameText;
  public Text titleText;
  public Text socialText;
  public Text guestText;
  public Text userNameDescText;
  public Text loginText;

  private PopupScaler scaler = new PopupScaler();

  private void Start() {
    // Scales up to the scale set on the prefab rather than to 1.
    scaler.Start(transform, 0f, transform.localScale.x);
    LocalizeUI();
  }

  private void Update() {
    scaler.Update();
  }

  public void OnClickedSocialBtn() {
    AudioManager2.instance.OnClickedButton();
    UI.AttachProgress(GameObjectCache.instance.mainCanvas);
    // Puts the dimmed backdrop directly beneath the progress indicator, so it also covers this
    // dialog while the login runs.
    UI.dimmed.transform.SetSiblingIndex(UI.progress.transform.GetSiblingIndex() - 1);
    SocialModule.Login(OnLogin);
  }

  public void OnClickedGuestBtn() {
    AudioManager2.instance.OnClickedButton();
    string nickName = guestNickNameText.text;
    if (nickName.Length <= 0) {
      UI.PopupMessageBox(GameObjectCache.instance.mainCanvas, StringConstants.GetUserString("UserNameSize"));
    } else if (BWFManager.Contains(nickName, ManagerMask.All)) {
      UI.PopupMessageBox(GameObjectCache.instance.mainCanvas, StringConstants.GetUserString("UserNameBadWord"));
    } else {
      // The game starts only from the confirm callback of the message box, using the name captured
      // at click time.
      UI.PopupMessageBox(GameObjectCache.instance.mainCanvas, StringConstants.GetUserString("GuestLogin"),
        () => {
          MainMenuScene.instance.StartGame(nickName);
          Destroy(gameObject);
        });
    }
  }

  public void OnLogin(bool success) {
    if (success) {
      MainMenuScene.instance.StartGame(SocialModule.GetUserName());
      Destroy(gameObject);
    } else {
      UI.DetachProgress();
      // Moves the dimmed backdrop back beneath this dialog so the dialog can be used again after a
      // failure.
      UI.dimmed.transform.SetSiblingIndex(transform.GetSiblingIndex() - 1);
      UI.PopupMessageBox(GameObjectCache.instance.mainCanvas, StringConstants.GetUserString("SocialLoginFail"));
    }
  }

  public void OnClickedCloseBtn() {
    AudioManager2.instance.OnClickedButton();
    UI.DetachDimmed();
    Destroy(gameObject);
  }

  public void LocalizeUI() {
    // The title and the login button share one string.
    titleText.text = loginText.text = StringConstants.GetUserString("l_login");
    socialText.text = StringConstants.GetUserString("l_social");
    if (Check.IsIOS()) {
      socialButtonText.text = StringConstants.GetUserString("l_gameCenter");
    } else {
      socialButtonText.text = StringConstants.GetUserString("l_googlePlay");
    }
    guestText.text = StringConstants.GetUserString("l_guest");
    userNameDescText.text = StringConstants.GetUserString("l_userDesc");
  }

}
