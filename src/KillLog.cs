/*
 * Slides a kill-feed banner in from the left, holds it in place, then hides it. StartMoveAnimation
 * fills the two texts and resets the position. Update then moves the banner right at moveSpeed
 * until it passes its scene position, waits waitTerm seconds and deactivates the object. OnDisable
 * clears all state so the next call starts clean.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class KillLog : MonoBehaviour {

  public Text attackerText;
  public Text defenderText;

  public static float moveSpeed = 2500f;
  public static float waitTerm = 5f;

  private bool isMoveAnimationing = false;
  private bool isRemoveWaiting = false;
  private float animationEndTime = 0.0f;
  private Transform trans;
  private Vector3 orgPosition;
  private Vector3 startPosition;

  private void Start() {
    Initialize();
  }

  /// <summary>
  /// Runs its body only once per object, because trans is cached on the first call. This keeps
  /// orgPosition at the scene-placed position even though the banner is then moved off to x = -650.
  /// Both Start and StartMoveAnimation call it, since Start has not yet run when StartMoveAnimation
  /// is called right after SetActive(true).
  /// </summary>
  private void Initialize() {
    if (trans == null) {
      trans = transform;
      orgPosition = trans.position;
      startPosition = orgPosition;
      startPosition.x = -650f;
      trans.position = startPosition;
    }
  }

  private void OnDisable() {
    isMoveAnimationing = false;
    isRemoveWaiting = false;
    animationEndTime = 0.0f;
    trans.position = startPosition;
  }

  /// <summary>
  /// Restarts the slide from startPosition even if a previous slide or wait is in progress. For
  /// example, level 7 with the name "Wolf" gives the label "Lv.7 Wolf".
  /// </summary>
  public void StartMoveAnimation(int attackerLevel, string attackerName, int defenderLevel, string defenderName) {
    if (!gameObject.activeSelf) {
      gameObject.SetActive(true);
    }
    Initialize();
    var at = new System.Text.StringBuilder();
    at.Append("Lv.").Append(attackerLevel).Append(" ").Append(attackerName);
    attackerText.text = at.ToString();
    var et = new System.Text.StringBuilder();
    et.Append("Lv.").Append(defenderLevel).Append(" ").Append(defenderName);
    defenderText.text = et.ToString();
    isMoveAnimationing = true;
    isRemoveWaiting = false;
    animationEndTime = 0.0f;
    trans.position = startPosition;
  }

  private void Update() {
    if (isMoveAnimationing) {
      Vector3 pos = trans.position;
      // Scaled by frame time, so the speed is the same at any frame rate. At 2500 units per second
      // and 30 fps the banner moves about 83 units per frame.
      pos.x += Time.deltaTime * moveSpeed;
      // On overshoot the banner snaps exactly to orgPosition, so it never rests past its place.
      // The hold timer is measured from this frame.
      if (pos.x > orgPosition.x) {
        trans.position = orgPosition;
        isMoveAnimationing = false;
        isRemoveWaiting = true;
        animationEndTime = Time.time;
      } else {
        trans.position = pos;
      }
    }

    // The activeSelf check prevents repeated SetActive(false) calls. Deactivation runs OnDisable,
    // which clears isRemoveWaiting.
    if (isRemoveWaiting && (Time.time - animationEndTime) > waitTerm && gameObject.activeSelf) {
      gameObject.SetActive(false);
    }
  }

}
