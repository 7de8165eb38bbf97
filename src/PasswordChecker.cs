/*
 * Shows a password popup for joining a private flock. It grows in when it starts and puts the
 * shared dimmed overlay just behind itself. On join it passes the typed password to FlockChoice,
 * then closes and sends the overlay back to the first sibling slot.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Rallaren;

public class PasswordChecker : MonoBehaviour
{
	public FlockListItem flockListItem;
	public Text titleText;
	public Text holderText;
	public Text buttonText;
	public Text passwordText;

	Util.PopupScaler scaler = new Util.PopupScaler();

	#region MonoBehaviourPun Override
	void Start()
	{
		Transform trans = transform;
		// Grows the popup from zero to the scale it was placed with. Update must keep ticking the
		// scaler for the animation to play.
		scaler.Start(trans, 0.0f, trans.localScale.x);

		LocalizeUI();

		if(Util.UI.dimmed != null)
			Util.UI.dimmed.transform.SetSiblingIndex(trans.GetSiblingIndex() - 1);
	}


	void Update()
	{
		scaler.Update();
	}
	#endregion

	public void OnClickedCloseBtn()
	{
		Destroy(gameObject);

		if(Util.UI.dimmed != null)
			Util.UI.dimmed.transform.SetAsFirstSibling();

		AudioManager2.instance.OnClickedButton();
	}


	public void OnClickedJoinBtn()
	{
		string inputPassword = passwordText.text;
		// An empty entry shows a message and leaves the popup open, so no join is attempted.
		if(inputPassword.Length <= 0)
		{
			Util.UI.PopupMessageBox(GameObjectCache.instance.mainCanvas, StringConstants.GetUserString("NotInputPassword"), null, null, string.Empty);
			return;
		}

		FlockChoice.instance.OnClickedJoinBtn(flockListItem, needPasswordCheck:false, flockPassword:inputPassword);

		// Closing comes after the join call, so the popup destroys itself and restores the overlay
		// once the request is handed off.
		OnClickedCloseBtn();
	}

	public void LocalizeUI()
	{
		titleText.text = StringConstants.GetUserString("fm_private");
		holderText.text = StringConstants.GetUserString("fm_passward");
		buttonText.text = StringConstants.GetUserString("fc_join");
	}
}
