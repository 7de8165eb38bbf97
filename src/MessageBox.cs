/*
 * Shows a pooled modal message popup with either a single confirm button or a yes/no pair, and
 * runs PopupScaler each Update once it has been started on enable. On its first Update it moves
 * the shared UI.dimmed object to the sibling index one below its own and records the old index.
 * Closing either detaches the dimmed object or restores that index, runs the matching callback,
 * then despawns the box. OnDisable clears text, flags and callbacks so a reused instance starts
 * blank.
 */
using UnityEngine;
using UnityEngine.UI;
using Util;

public partial class MessageBox : MonoBehaviour {
  public Text text;
  public Text title;
  public GameObject okButton;
  public GameObject noButton;
  public GameObject checkButton;
  public bool needDimmedDestroy = false;

  public System.Action okCallback;
  public System.Action noCallback;

  PopupScaler scaler = new PopupScaler();

  Transform trans;

  void Awake () {
    trans = transform;
  }

  void OnDisable () {
    text.text = string.Empty;
    needDimmedDestroy = false;
    firstUpdate = false;
    okCallback = null;
    noCallback = null;
  }

  void OnEnable () {
    scaler.Start(trans, 0, 1);
  }

  public void SetOXBox (bool isOXBox) {
    okButton.SetActive(isOXBox);
    noButton.SetActive(isOXBox);
    checkButton.SetActive(!isOXBox);
  }

  bool firstUpdate;

  int orgDimmedSiblingIndex;

  /// <summary>
  /// firstUpdate is reset in OnDisable, so the dimmed reordering runs once each time the box is
  /// shown.
  /// </summary>
  void Update () {
    if (!firstUpdate) {
      if (UI.dimmed != null) {
        orgDimmedSiblingIndex = UI.dimmed.transform.GetSiblingIndex();
        UI.dimmed.transform.SetSiblingIndex(trans.GetSiblingIndex() - 1);
      }
      firstUpdate = true;
    }
    scaler.Update();
  }

  void EndProcess () {
    Lean.Pool.LeanPool.Despawn(gameObject, 0);
    AudioManager2.instance.OnClickedButton();
  }

  public void OnClickedCheckBtn () {
    if (needDimmedDestroy) {
      UI.DetachDimmed();
    }
    else if (UI.dimmed != null) {
      UI.dimmed.transform.SetSiblingIndex(orgDimmedSiblingIndex);
    }
    if (okCallback != null) {
      okCallback();
    }
    EndProcess();
  }

  public void OnClickedNoBtn () {
    if (needDimmedDestroy) {
      UI.DetachDimmed();
    }
    else if (UI.dimmed != null) {
      UI.dimmed.transform.SetSiblingIndex(orgDimmedSiblingIndex);
    }
    if (noCallback != null) {
      noCallback();
    }
    EndProcess();
  }
}
