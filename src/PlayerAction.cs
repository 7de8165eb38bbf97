using UnityEngine;
using UnityEngine.Networking;
using Rallaren;

/// <summary>
/// The Action button eats the meat in reach. While it is held the action gauge fills at
/// actionGaugeIncreaseSpeed, and each full gauge is one bite.
/// </summary>
public class PlayerAction : NetworkBehaviour
{
	/// <summary>
	/// Moving the joystick ends an action only after it has run this long, so a press is not lost
	/// to a stray touch of the stick.
	/// </summary>
	public static float actionCancelableTime = 0.5f;
	private const float maxActionGauge = 100f;

	private PlayerInfo playerInfo;
	private PlayerInput playerInput;
	private bool isActing;
	private float actionStartTime;
	private float actionGauge;

	void Awake()
	{
		playerInfo = GetComponent<PlayerInfo>();
		playerInput = GetComponent<PlayerInput>();
	}

	void OnDisable()
	{
		isActing = false;
		actionGauge = 0f;
	}

	void Update()
	{
		if (!isLocalPlayer || !isActing)
		{
			return;
		}

		if (Actionable.overlapActions.Count <= 0)
		{
			EndAction();
			return;
		}

		actionGauge += Constants.actionGaugeIncreaseSpeed * Time.deltaTime;
		if (actionGauge < maxActionGauge)
		{
			return;
		}

		actionGauge -= maxActionGauge;
		Eat(Actionable.overlapActions[0].gameObject, false);
	}

	public void OnActionButtonDown()
	{
		if (isActing || playerInfo.IsDead() || Actionable.overlapActions.Count <= 0)
		{
			return;
		}

		isActing = true;
		actionStartTime = Time.time;
		actionGauge = 0f;
		Util.Animation.SetParamBool(playerInput.animator, AnimatorParamHash.IsActionDone, false);
		playerInput.SetTrigger(AnimatorParamHash.Action);
	}

	public void OnActionButtonUp()
	{
		EndAction();
	}

	public void OnDead()
	{
		EndAction();
	}

	public void CancelAction(float cancelableTime)
	{
		if (isActing && Time.time - actionStartTime > cancelableTime)
		{
			EndAction();
		}
	}

	private void EndAction()
	{
		if (!isActing)
		{
			return;
		}

		isActing = false;
		actionGauge = 0f;
		Util.Animation.SetParamBool(playerInput.animator, AnimatorParamHash.IsActionDone, true);
	}

	public void Eat(GameObject meat, bool isDirect)
	{
		AudioManager2.instance.PlaySoundEffect(ResourceStorage.SoundEffectType.Player_Eat, transform.position);
		CallCmdEat(meat, isDirect);
	}

	/// <summary>
	/// The meat may already be eaten up or expired when the command arrives.
	/// </summary>
	[Command]
	public void CmdEat(GameObject meat, bool isDirect)
	{
		if (meat == null || !meat.activeSelf)
		{
			return;
		}

		if (!meat.GetComponent<Meat>().Eat(playerInfo, isDirect))
		{
			meat.GetComponent<Actionable>().DespawnOnServer();
		}
	}

	public void CallCmdEat(GameObject meat, bool isDirect)
	{
		SendCommandByName("CmdEat", meat, isDirect);
	}
}
