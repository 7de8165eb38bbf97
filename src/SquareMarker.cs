/*
 * A pooled marker that animates in on enable and, when pressed, re-enables minimap ping input and
 * despawns itself.
 */
using UnityEngine;

using UnityEngine.EventSystems;
using Lean.Pool;
using Util;

// 方形标记
public class SquareMarker : MonoBehaviour, IPointerDownHandler
{
	public static SquareMarker instance = null;

	private Transform trans;
	private PopupScaler scaler = new PopupScaler ();

	void Awake ()
	{
		trans = transform;
	}

	void OnDisable ()
	{
		// Clearing on disable leaves instance null whenever no marker is active, including after a
		// despawn.
		instance = null;
	}

	void OnEnable ()
	{
		instance = this;
		scaler.Start (trans);
	}

	void Update ()
	{
		scaler.Update ();
	}

	// 点击方形标记
	public void OnPointerDown (PointerEventData eventData)
	{
		Minimap.instance.EnablePingInput ();
		LeanPool.Despawn (gameObject);
	}
}
