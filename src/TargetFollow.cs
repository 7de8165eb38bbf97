using UnityEngine;

/// <summary>
/// On the camera. It keeps the offset from the local player, stretched by viewIncreaseRate so a
/// bigger animal sees more of the world.
/// </summary>
public class TargetFollow : MonoBehaviour
{
	public static TargetFollow instance;

	public Transform target;
	public Vector3 offset = new Vector3(0f, 12f, -10f);
	public float viewIncreaseRate = 1f;
	public float shakeDuration = 0.2f;
	public float shakeAmount = 0.3f;

	private Transform trans;
	private float shakeEndTime;

	void Awake()
	{
		instance = this;
		trans = transform;
	}

	void LateUpdate()
	{
		if (target == null)
		{
			return;
		}

		Vector3 position = target.position + offset * viewIncreaseRate;
		if (Time.time < shakeEndTime)
		{
			position += new Vector3(Random.Range(-shakeAmount, shakeAmount), Random.Range(-shakeAmount, shakeAmount), 0f);
		}
		trans.position = position;
	}

	public void StartCameraShake()
	{
		shakeEndTime = Time.time + shakeDuration;
	}
}
