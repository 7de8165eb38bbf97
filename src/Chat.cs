/*
 * Chat bubble that shows a message, scales in, and after 3 seconds reverses its scale once.
 * SetContent restarts that cycle, and disabling clears the text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Util;

public class Chat : MonoBehaviour
{
    public Text text;

    private float startTime;
    private bool isDone = false;

    private PopupScaler scaler = new PopupScaler();

    private void OnDisable()
    {
        startTime = 0.0f;
        text.text = string.Empty;
    }

    public void SetContent(string content)
    {
        text.text = content;
        scaler.Start(transform, 0.0f, 1.0f);
        startTime = Time.time;
        isDone = false;
    }

    private void Update()
    {
        scaler.Update();
        // isDone limits the reverse to once per message.
        if (!isDone && Time.time - startTime > 3.0f)
        {
            scaler.Reverse(true, true);
            isDone = true;
        }
    }
}
