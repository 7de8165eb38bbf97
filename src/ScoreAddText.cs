/*
 * Shows a floating "+score" label for a pooled object. SetText builds the label from the score
 * type and delta, makes it fully opaque and restarts the timer. Update then fades it and moves it
 * up over lifeTime seconds before despawning it.
 */
using UnityEngine;
using UnityEngine.UI;
using Rallaren;
using System.Text;
using System.Globalization;

public partial class ScoreAddText : MonoBehaviour
{
	/// <summary>
	/// Must stay matched to the 0.5 fade and rise factors in Update so the label ends faded out at
	/// the top.
	/// </summary>
	static float lifeTime = 2.0f;
	static int maxY = 200;

	Text text;
	Transform trans;
	float startTime;
	Vector3 orgPosition;


	#region MonoBehaviourPun Override
	void Awake()
	{
		text = GetComponent<Text>();
		trans = transform;
		orgPosition = trans.localPosition;
	}
	#endregion


	public void SetText(ScoreType type, int delta)
	{
		StringBuilder sb = new StringBuilder();
		switch(type)
		{
			case ScoreType.Level:
				sb.Append(StringConstants.ScoreLevelText);
				break;

			case ScoreType.Survival:
				sb.Append(StringConstants.ScoreSurvivalText);
				break;

			case ScoreType.NpcKill:
				sb.Append(StringConstants.ScoreNpcKillText);
				break;

			case ScoreType.PlayerKill:
				sb.Append(StringConstants.ScorePlayerKillText);
				break;
		}
		sb.Append(StringConstants.SpacePlus)
			.Append(delta.ToString(StringConstants.ScoreFormat, CultureInfo.InvariantCulture));

		text.text = sb.ToString();
		Color textColor = text.color;
		textColor.a = 1.0f;
		text.color = textColor;

		startTime = Time.time;
	}


	void Update()
	{
		float elapsedTime = Time.time - startTime;
		if(elapsedTime > lifeTime)
		{
			Lean.Pool.LeanPool.Despawn(gameObject);
			return;
		}

		Color textColor = text.color;
		// Alpha runs from 1.0 at 0 s to 0.5 at 1 s and 0 at 2 s. This only works because lifeTime
		// is 2.
		textColor.a = (lifeTime - elapsedTime) * 0.5f;
		text.color = textColor;

		// Rises maxY × elapsed × 0.5 from the start position, so it reaches 200 units up when it
		// despawns.
		trans.localPosition = new Vector3(orgPosition.x, orgPosition.y + maxY * elapsedTime * 0.5f, orgPosition.z);
	}
}
