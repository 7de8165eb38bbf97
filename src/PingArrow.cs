/*
 * Draws a pooled-style on-screen ping: an arrow around the local player pointing at the ping, a
 * marker above the pinged spot and a minimap ping. Setting fills the state and spawns the marker
 * and minimap ping. Update follows the target once its serial resolves and hides the arrow when
 * the ping is near. After Constants.pingDuration it reverses the scaler and releases the marker
 * and minimap ping. OnEnable and OnDisable reset per-use state so a re-enabled instance starts
 * clean and stays registered in GameObjectCache only while active.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Rallaren;
using Util;

public partial class PingArrow : MonoBehaviour 
{
	/// <summary>
	/// Shared by every instance and worked out once on the first Awake from the screen width, so
	/// later resolution changes are not picked up.
	/// </summary>
	static bool isInit;
	static float myCircleDistance;
	static float targetCircleDistance;
	static float arrowVisibleSqrDistance;
	static float targetFindTerm;
	static Vector3 pingMarkerDistance;

	public Image arrowImage;
	public Image IconImage;
	public PingMessage pingInfo;

	Camera mainCamera;
	float startTime;
	bool isDone;
	bool needImageUpdate = true;

	float targetFindStartTime;
	float originScale;

	Transform pingMarker;
	Transform minimapPing;
	Transform pingTargetTrans;
	Transform pingTargetPingTrans;
	Transform trans;
	GameObject pingMarkerPrefab;
	Vector3 pingMarkerPosition;
	Quaternion pingMarkerRotation;
	Util.PopupScaler scaler = new Util.PopupScaler();


	#region MonoBehaviourPun Override
	void Awake()
	{
		if(isInit == false)
		{
			int screenWidth = Screen.currentResolution.width;
			myCircleDistance = screenWidth * 0.1f;
			targetCircleDistance = screenWidth * 0.12f;
			// Squared sum of both radii. At width 1920 the radii are 192 and 230.4, so the arrow
			// shows only when the ping is more than 422.4 pixels (squared 178421.76) from the
			// player on screen.
			arrowVisibleSqrDistance = (myCircleDistance + targetCircleDistance) * (myCircleDistance + targetCircleDistance);
			targetFindTerm = 0.5f;
			pingMarkerDistance = new Vector3(0.0f, screenWidth * 0.1f, 0.0f);
			isInit = true;
		}

		mainCamera = GameObjectCache.instance.mainCamera.GetComponent<Camera>();
		trans = transform;
		originScale = trans.localScale.x;
		pingMarkerPrefab = (GameObject)Resources.Load(StringConstants.UiPingMarker);
		pingMarkerPosition = pingMarkerPrefab.transform.position;
		pingMarkerRotation = pingMarkerPrefab.transform.rotation;
	}


	void OnDisable()
	{
		arrowImage.enabled = true;
		IconImage.enabled = true;
		pingInfo = null;
		startTime = 0.0f;
		targetFindStartTime = 0.0f;
		needImageUpdate = true;
		pingMarker = null;
		minimapPing = null;
		pingTargetTrans = null;
		pingTargetPingTrans = null;

		// Leaves the PingArrow list so code that walks it only sees active arrows.
		GameObjectCache.instance.RemoveObject(ObjectListType.PingArrow, gameObject);
	}


	void OnEnable()
	{
		startTime = Time.time;
		isDone = false;
		targetFindStartTime = Time.time;
		scaler.Start(trans, 0.0f, originScale);

		GameObjectCache.instance.AddObject(ObjectListType.PingArrow, gameObject);
	}
	#endregion

	public void Setting(Color arrowColor, PingMessage message)
	{
		pingInfo = message;

		arrowImage.color = arrowColor;
		IconImage.sprite = Util.UI.GetPingIcon(pingInfo.pingType);

		// A Help ping sent by the local player never shows an arrow. needImageUpdate false also
		// stops target searching, while the marker and minimap ping are still created below.
		if(pingInfo.pingType == PingType.Help
			&& pingInfo.sendPlayer.Equals(PlayerInfo.local.gameObject))
		{
			arrowImage.enabled = false;
			IconImage.enabled = false;
			needImageUpdate = false;
		}


		FindPingTrans();

		//핑 생성
		pingMarker = Lean.Pool.LeanPool.Spawn(pingMarkerPrefab, pingMarkerPosition, pingMarkerRotation, GameObjectCache.instance.mainCanvas.transform).transform;
		pingMarker.GetComponent<Image>().color = arrowColor;
		pingMarker.Find(StringConstants.Icon).GetComponent<Image>().sprite = Util.UI.GetPingIcon(pingInfo.pingType);
		// Kept hidden until Update first places it, so it never flashes at the prefab's position.
		pingMarker.gameObject.SetActive(false);

		//미니맵
		minimapPing = Minimap.instance.CreatePing(arrowColor, pingInfo.pingType, pingInfo.pingPosition);


		AudioManager2.instance.PlaySoundEffect(ResourceStorage.SoundEffectType.Player_Ping, Vector3.zero);
	}


	void Update()
	{
		scaler.Update();

		if(isDone == true)
			return;

		// On expiry the scaler is reversed and isDone blocks further work. Update still runs the
		// scaler so the shrink animation can finish.
		if(isDone == false && Time.time - startTime > Constants.pingDuration)
		{
			scaler.Reverse(destroyWhenDone:true);
			isDone = true;
			if(pingMarker != null)
				Lean.Pool.LeanPool.Despawn(pingMarker.gameObject);

			if(minimapPing != null)
				Minimap.instance.DestroyPing(minimapPing);

			return;
		}

		if(PlayerInfo.local == null)
		{
			return;
		}

		// Looks up an unresolved target no more than once every targetFindTerm (0.5 s). A
		// targetSerial of 0 means there is no target to search for.
		if(needImageUpdate == true
			&& pingTargetTrans == null
			&& pingInfo.targetSerial != 0
			&& Time.time - targetFindStartTime > targetFindTerm)
		{
			FindTarget();
			targetFindStartTime = Time.time;
		}

		Vector3 playerPoint = mainCamera.WorldToScreenPoint(PlayerInfo.localTrans.position);
		Vector3 pingPoint = pingInfo.pingPosition;
		if(pingTargetTrans != null)
		{
			pingPoint = pingTargetTrans.position;
			// Written back so the minimap ping, and the fallback point if the target transform is
			// later lost, follow the moving target.
			pingInfo.pingPosition = pingPoint;
		}
			

		pingPoint = mainCamera.WorldToScreenPoint(pingPoint);

		if(needImageUpdate == true)
		{
			Vector3 arrowDirection = pingPoint - playerPoint;
			// Beyond the visible distance the arrow sits on the player's circle, myCircleDistance
			// pixels toward the ping. Closer in, it is hidden, but its rotation is still updated.
			if(arrowDirection.sqrMagnitude > arrowVisibleSqrDistance)
			{
				trans.position = playerPoint + arrowDirection.normalized * myCircleDistance;
				arrowImage.enabled = true;
				IconImage.enabled = true;
			}
			else
			{
				arrowImage.enabled = false;
				IconImage.enabled = false;
			}

			float degree = Calc.GetDegree(Minimap.defaultArrowDirection, arrowDirection.normalized);
			trans.rotation = Quaternion.Euler(0.0f, 0.0f, degree);
		}

		if(pingMarker != null)
		{
			// With no HUD ping anchor, the marker floats screenWidth × 0.1 pixels above the ping's
			// screen point. Otherwise it sits on the anchor.
			if(pingTargetPingTrans == null)
				pingMarker.position = pingPoint + pingMarkerDistance;
			else
				pingMarker.position = mainCamera.WorldToScreenPoint(pingTargetPingTrans.position);
			
			if(pingMarker.gameObject.activeSelf == false)
				pingMarker.gameObject.SetActive(true);
		}

		if(minimapPing != null)
		{
			Minimap.instance.UpdatePingPosition(minimapPing, pingInfo.pingPosition);
		}
	}
	#region 공용 메서드
	/// <summary>
	/// Matches targetSerial against players, then NPCs, then meat, and stops at the first hit.
	/// Serials are assumed to be unique across these lists.
	/// </summary>
	void FindTarget()
	{
		bool find = false;

		List<GameObject> playerList = GameObjectCache.instance.GetObjectList(ObjectListType.Player);
		int playerListCount = playerList.Count;
		for(int i = 0; i < playerListCount; i++)
		{
			GameObject itemObject = playerList[i];
			PlayerInfo info = itemObject.GetComponent<PlayerInfo>();
			if(info.serial == pingInfo.targetSerial)
			{
				pingInfo.target = itemObject;
				find = true;
				break;
			}
		}

		if(find == false)
		{
			List<GameObject> npcList = GameObjectCache.instance.GetObjectList(ObjectListType.Npc);
			int npcListCount = npcList.Count;
			for(int i = 0; i < npcListCount; i++)
			{
				GameObject itemObject = npcList[i];
				NpcInfo info = itemObject.GetComponent<NpcInfo>();
				if(info.serial == pingInfo.targetSerial)
				{
					pingInfo.target = itemObject;
					find = true;
					break;
				}
			}
		}

		if(find == false)
		{
			List<GameObject> meatList = GameObjectCache.instance.GetObjectList(ObjectListType.Meat);
			int meatCount = meatList.Count;
			for(int i = 0; i < meatCount; i++)
			{
				GameObject itemObject = meatList[i];
				Meat meat = itemObject.GetComponent<Meat>();
				if(meat.serial == pingInfo.targetSerial)
				{
					pingInfo.target = itemObject;
					find = true;
					break;
				}
			}
		}


		if(find == true)
		{
			FindPingTrans();
		}
	}
	#endregion

	public void DestroyUi()
	{
		// Moves the start time back by the full duration, so the next Update in which Time.time
		// has advanced runs the normal expiry path.
		startTime = Time.time - Constants.pingDuration;
	}


	/// <summary>
	/// Finds the target's Hud child, then its PlayerHud or NpcHud, then PingPosition. A miss at any
	/// level leaves pingTargetPingTrans null, so the marker uses the screen offset instead.
	/// </summary>
	void FindPingTrans()
	{
		if(pingInfo.target == null)
			return;
		
		pingTargetTrans = pingInfo.target.transform;
		Transform findHudTrans = pingTargetTrans.Find(StringConstants.Hud);
		if(findHudTrans != null)
		{
			Transform findHudUiTrans = findHudTrans.Find(StringConstants.PlayerHud);
			if(findHudUiTrans == null)
			{
				findHudUiTrans = findHudTrans.Find(StringConstants.NpcHud);
			}
			if(findHudUiTrans != null)
			{
				Transform pingPositionTrans = findHudUiTrans.Find(StringConstants.PingPosition);

				if(pingPositionTrans != null)
				{
					pingTargetPingTrans = pingPositionTrans;
				}
			}
		}
	}
}
