using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Lean.Pool;
using Rallaren;

/// <summary>
/// On the meat. The server counts its lifetime down in whole seconds and removes it at zero. On a
/// client, the local player inside its circle gets the Action button; a meat small enough for the
/// local player is eaten at once.
/// </summary>
public class Actionable : NetworkBehaviour
{
	public static List<Actionable> overlapActions = new List<Actionable>();

	public MeshRenderer circleMeshRenderer;
	[HideInInspector]
	public Color originCircleColor;

	[SyncVar(hook = "OnRemainLifeTimeChanged")]
	public int remainLifeTime;

	private Meat meat;
	private float lastLifeTimeTickTime;

	void Awake()
	{
		meat = GetComponent<Meat>();
		originCircleColor = circleMeshRenderer.material.color;
	}

	void OnDisable()
	{
		if (overlapActions.Remove(this))
		{
			UpdateActionButton();
		}
		remainLifeTime = 0;
	}

	public override void OnStartServer()
	{
		remainLifeTime = (int)Constants.itemLifeTime;
		lastLifeTimeTickTime = Time.time;
	}

	public override void OnStartClient()
	{
		// SyncVar hooks do not run for the spawn state, so it is applied here.
		OnRemainLifeTimeChanged(remainLifeTime);
	}

	void Update()
	{
		if (!isServer || Time.time - lastLifeTimeTickTime < 1f)
		{
			return;
		}

		lastLifeTimeTickTime += 1f;
		remainLifeTime--;
		meat.OnLifeTimeElapsed(remainLifeTime);
		if (remainLifeTime <= 0)
		{
			DespawnOnServer();
		}
	}

	public void DespawnOnServer()
	{
		NetworkServer.UnSpawn(gameObject);
		LeanPool.Despawn(gameObject);
	}

	public void OnRemainLifeTimeChanged(int changed)
	{
		remainLifeTime = changed;
		meat.OnLifeTimeChanged(remainLifeTime);
	}

	void OnTriggerEnter(Collider other)
	{
		if (!isClient)
		{
			return;
		}

		PlayerInfo player = other.GetComponent<PlayerInfo>();
		if (player == null || !player.isLocalPlayer)
		{
			return;
		}

		if (meat.isDirectMeat)
		{
			player.GetComponent<PlayerAction>().Eat(gameObject, true);
			return;
		}

		overlapActions.Add(this);
		UpdateActionButton();
	}

	void OnTriggerExit(Collider other)
	{
		if (!isClient)
		{
			return;
		}

		PlayerInfo player = other.GetComponent<PlayerInfo>();
		if (player == null || !player.isLocalPlayer)
		{
			return;
		}

		if (overlapActions.Remove(this))
		{
			UpdateActionButton();
		}
	}

	private static void UpdateActionButton()
	{
		Button button = Util.UI.GetButton(ButtonType.Action);
		if (overlapActions.Count > 0)
		{
			button.ActiveButton();
		}
		else
		{
			button.DeactiveButton();
		}
	}
}
