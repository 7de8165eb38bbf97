/*
 * Press-and-hold button that spawns the leaderboard pop-up from a pool and shows its dimmed image
 * while held. LeaderBoard watches that image to know when to close.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public partial class LeaderBoardButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

  public Image dimmed;

  private GameObject leaderBoardPrefab;
  private Vector3 boardPosition;
  private Quaternion boardRotation;

  private void Start() {
    dimmed.enabled = false;
    leaderBoardPrefab = Resources.Load(StringConstants.UiLeaderBoard) as GameObject;
    boardPosition = leaderBoardPrefab.transform.position;
    boardRotation = leaderBoardPrefab.transform.rotation;
  }

  public void OnPointerDown(PointerEventData eventData) {
    dimmed.enabled = true;
    // Spawned under the main canvas at the prefab's own position and rotation, cached in Start. It
    // is then filled with GameScene's latest ranks message and latency.
    GameObject go = Lean.Pool.LeanPool.Spawn(leaderBoardPrefab, boardPosition, boardRotation, GameObjectCache.instance.mainCanvas.transform);
    go.GetComponent<LeaderBoard>().Setting(GameScene.instance.ranksMessage, GameScene.instance.latency, this);
    AudioManager2.instance.OnClickedButton();
  }

  public void OnPointerUp(PointerEventData eventData) {
    dimmed.enabled = false;
  }

}
