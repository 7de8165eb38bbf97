/*
 * Pooled panel of preset chat buttons. Enabling it registers the static instance and scales it in;
 * a click forwards the button's index to the local player's PlayerSocial and returns the panel to
 * the LeanPool.
 */
using UnityEngine;
using UnityEngine.UI;
using Util;
using Lean.Pool;

public class ChatButtons : MonoBehaviour
{
    public static ChatButtons instance;
    public Text[] buttonTexts;

    private PopupScaler scaler = new PopupScaler();
    /// <summary>
    /// The value -1 forces localization on the first enable; after that, texts are rewritten only
    /// when the saved language has changed.
    /// </summary>
    private int startLanguage = -1;

    private void OnDisable()
    {
        instance = null;
    }

    private void OnEnable()
    {
        instance = this;
        scaler.Start(transform, 0.0f, 1.0f);

        int nowLanguage = PlayerPrefs.GetInt(StringConstants.Language);
        if (startLanguage != nowLanguage)
        {
            LocalizeUI();
            startLanguage = nowLanguage;
        }
    }

    private void Update()
    {
        scaler.Update();
    }

    public void OnButtonClicked(int childIndex)
    {
        if(PlayerSocial.local != null)
            PlayerSocial.local.OnChatButtonClicked(childIndex);

        LeanPool.Despawn(gameObject);
    }

    public void LocalizeUI()
    {
        int count = buttonTexts.Length;
        for (int i = 0; i < count; i++)
        {
            buttonTexts[i].text = StringConstants.GetUserString(@"chat_" + i);
        }
    }
}
