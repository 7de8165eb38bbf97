/*
 * An update prompt popup: each enable replays the popup scale animation and refreshes the title
 * and button text from localized strings, and its button opens the store page for the current
 * platform.
 */
using UnityEngine;

using UnityEngine.UI;
using Util;

public class UpdateBox : MonoBehaviour
{
	public Text text;
	public Text titleText;
	public Text buttonText;

	private Transform trans;
	private PopupScaler scaler = new PopupScaler ();

	void Awake ()
	{
		trans = transform;
	}

	void OnEnable ()
	{
		scaler.Start (trans);
		LocalizeUI ();
	}

	void Update ()
	{
		scaler.Update ();
	}

	// 立刻更新游戏按钮
	public void OnClickedUpdateBtn ()
	{
		AudioManager2.instance.OnClickedButton ();
		// On platforms that are neither Android nor iOS, the button only plays the click sound.
		if (Check.IsAndroid ())
			Application.OpenURL ("market://details?id=com.bratevel.animalkingdom");//区分应用和ios地址
		else if (Check.IsIOS ())
			Application.OpenURL ("itms-apps://itunes.apple.com/app/idYOUR_APP_ID");
	}
	// 将界面上的静态文字本地化
	public void LocalizeUI ()
	{
		titleText.text = StringConstants.GetUserString ("u_title");
		buttonText.text = StringConstants.GetUserString ("u_button");
	}
}
