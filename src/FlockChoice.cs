/*
 * Popup listing joinable flocks for the chosen animal. SetFlockList rebuilds the scroll view from
 * a FlockListMessage and wires each item's join button to OnClickedJoinBtn. Joining a private
 * flock first opens a PasswordChecker; otherwise a StartFlockMember message with animal, skin,
 * skills, start level and password is sent and a progress overlay is attached. Refresh requests a
 * new list and dims its button for a five-second cooldown that Update lifts. Closing also removes
 * any FlockMake popup and returns to skill choice.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Util;

public class FlockChoice : MonoBehaviour
{
    public const float refreshButtonCooltime = 5.0f;

    public static FlockChoice instance;

    public Rallaren.PlayerAnimalType playerAnimalType;
    public int skinIndex = 0;
    public int[] skillTypes;

    public RectTransform scrollViewContent;
    public UnityEngine.UI.Button refreshButton;
    public Image refreshButtonDimmed;
    public Text titleText;
    public Text nothingText;

    private float refreshClickTime;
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
        // Example: a refresh clicked at 10 s re-enables the button on the first frame after 15 s.
        if(!refreshButton.interactable && Time.time - refreshClickTime > refreshButtonCooltime)
        {
            refreshButton.interactable = true;
            refreshButtonDimmed.enabled = false;
        }
    }

    public void SetFlockList(FlockListMessage listMessage)
    {
        RemoveAllChildrenToScrollView();
       
        GameObject flockListItemPrefab = (GameObject)Resources.Load(StringConstants.UiFlockListItem);
        int count = listMessage.flockInfos.Length;
        for (int i = 0; i < count; i++)
        {
            FlockInfo info = listMessage.flockInfos[i];
            GameObject flockListItemObj = Instantiate(flockListItemPrefab, Vector3.zero, Quaternion.identity, scrollViewContent.transform);
            FlockListItem flockListItem = flockListItemObj.GetComponent<FlockListItem>();
            flockListItem.SetItem(info, playerAnimalType);
            // flockListItem is declared inside the loop, so each closure captures its own item;
            // joins from the list always ask for the password check.
            flockListItem.joinButton.onClick.AddListener(() =>
            {
                OnClickedJoinBtn(flockListItem, true);
            });
        }

        // Removes the progress overlay that OnClickedRefreshBtn attaches, then shows the
        // empty-list text if no items were added.
        Util.UI.DetachProgress();
        nothingText.enabled = scrollViewContent.childCount <= 0;
    }

    private void RemoveAllChildrenToScrollView()
    {
        List<GameObject> childObjs = new List<GameObject>();
        int childCount = scrollViewContent.childCount;
        for (int i = 0; i < childCount; i++)
        {
            Transform child = scrollViewContent.GetChild(i);
            childObjs.Add(child.gameObject);
        }
        // Detaching first drops childCount to 0 at once, because Destroy only takes effect at the
        // end of the frame; without this, the empty-list check in SetFlockList would still count
        // the old items.
        scrollViewContent.DetachChildren();

        childCount = childObjs.Count;
        for (int i = 0; i < childCount; i++)
        {
            Destroy(childObjs[i]);
        }
    }

    public void OnClickedJoinBtn(FlockListItem flockListItem, bool needPasswordCheck, string flockPassword = "")
    {
        // While a password still has to be checked, only the PasswordChecker popup is created and
        // given the item; no message is sent.
        if(needPasswordCheck && flockListItem.isPrivate)
        {
            GameObject passwordCheckerObj = (GameObject)Instantiate(Resources.Load(StringConstants.UiPasswordChecker), GameObjectCache.instance.mainCanvas.transform);
            PasswordChecker passwordChecker = passwordCheckerObj.GetComponent<PasswordChecker>();
            passwordChecker.flockListItem = flockListItem;
            return;
        }

        if(MyNetworkManager.instance.client == null)
        {
            Debug.LogError("network client is null.");
            return;
        }

        StartFlockMemberMessage message = new StartFlockMemberMessage()
        {
            animalType = this.playerAnimalType,
            nickName = MyNetworkManager.instance.nickName,
            skinIndex = this.skinIndex,
            selectedFlockSerial = flockListItem.flockSerial,
            startLevel = Get.StartLevel(),
            skillTypes = this.skillTypes,
            flockPassword = flockPassword,
        };
        MyNetworkManager.instance.client.Send((short)GameMsgType.StartFlockMember, message);

        Util.UI.AttachProgress(GameObjectCache.instance.mainCanvas);
        AudioManager2.instance.OnClickedButton();
    }

    public void OnClickedRefreshBtn()
    {
        GetFlockList message = new GetFlockList()
        {
            animalType = this.playerAnimalType,
        };
        MyNetworkManager.instance.client.Send((short)GameMsgType.GetFlockList, message);

        Util.UI.AttachProgress(GameObjectCache.instance.mainCanvas);
        refreshClickTime = Time.time;
        refreshButton.interactable = false;
        refreshButtonDimmed.enabled = true;

        AudioManager2.instance.OnClickedButton();
    }

    public void OnClickedCloseBtn()
    {
        AudioManager2.instance.OnClickedButton();

        Destroy(this.gameObject);
        if (FlockMake.instance != null)
        {
            Destroy(FlockMake.instance.gameObject);
        }
        // Returns to skill choice with the same animal and skin.
        GameScene.instance.PopupSkillChoice(playerAnimalType, skinIndex);

    }

    public void LocalizeUI()
    {
        titleText.text = StringConstants.GetUserString(@"fc_title");
        nothingText.text = StringConstants.GetUserString(@"fc_nothing");
    }
}
