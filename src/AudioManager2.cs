/*
 * Plays background music and sound effects for the local client, reading the on/off switches and
 * volume from PlayerPrefs on each call, and returns early on server or bot processes. PlayBgm sets
 * the music volume and then starts a looping clip. PlaySoundEffect drops effects that are outside
 * a hearing radius around the local player. The OnChanged and OnClicked methods are entry points
 * for option screens and UI controls.
 */
using UnityEngine;
using UnityEngine.UI;

public class AudioManager2 : MonoBehaviour
{
	public static AudioManager2 instance;

	public AudioSource bgmSource;	
	public AudioSource effectSource;

	void Awake()
	{	
		// Each Awake overwrites the static reference, so other code reaches the instance that woke
		// up most recently.
		instance = this;

	}

	public void PlayBgm(ResourceStorage.BgmType type)
	{
		if (StartGameServer.isServer || StartGameBot.isBot)
		{			
			return;
		}

		int soundBgmOn = PlayerPrefs.GetInt(StringConstants.BGM, (int)BooleanType.True);
		if ((int)BooleanType.False == soundBgmOn)
		{			
			return;
		}
		AudioClip clip = ResourceStorage.instance.GetBgm(type);
		if(null == clip)
			return;
	
		OnChangedOptionSoundVolume ();
		bgmSource.clip = clip;
		bgmSource.loop = true;
		bgmSource.Play ();
	}

	public void StopBgm()
	{		
		bgmSource.Stop ();
	}

	public void PlaySoundEffect(ResourceStorage.SoundEffectType type, Vector3 soundPosition)
	{
		if (StartGameServer.isServer || StartGameBot.isBot)
		{			
			return;
		}

		int soundEffectOn = PlayerPrefs.GetInt(StringConstants.SoundEffect, (int)BooleanType.True);
		if ((int)BooleanType.False == soundEffectOn)
		{			
			return;
		}

        // A zero position skips the range check, which is why the UI click handlers below always
        // play; comparing squared distances avoids a square root.
        if ((null != PlayerInfo.local) && (soundPosition.sqrMagnitude > 0.0f))
        {
			// A larger local scale widens the radius, but a smaller one never shrinks it below the
			// default: with a radius of 10, scale.x 2 gives 20 and 0.5 gives 10.
			float distance = Mathf.Max(global::Rallaren.Constants.defaultSoundCircleRadius * PlayerInfo.local.deltaScale.x, global::Rallaren.Constants.defaultSoundCircleRadius);
			float dist2 = distance * distance;

            float sqrMagnitude = (soundPosition - PlayerInfo.localTrans.position).sqrMagnitude;
            if (sqrMagnitude > dist2)
            {
                return;
            }
        }

        AudioClip clip = ResourceStorage.instance.GetSoundEffectType(type);
		if(null == clip)
			return;

		float volume = PlayerPrefs.GetFloat(StringConstants.SoundVolume, 1.0f);

		effectSource.PlayOneShot (clip, volume);

	}

	public void OnChangedOptionBgm()
	{			
		int soundBgmOn = PlayerPrefs.GetInt(StringConstants.BGM, (int)BooleanType.True);
		// Acts only when the switch and the playing state disagree, picking the game track when a
		// GameScene exists and the main menu track otherwise.
		if ((int)BooleanType.True == soundBgmOn && false == bgmSource.isPlaying)
		{
			if(null == GameScene.instance)
			{
				PlayBgm (ResourceStorage.BgmType.MainMenu);
			}
			else
			{
				PlayBgm (ResourceStorage.BgmType.Game);
			}
		}
		else if((int)BooleanType.False == soundBgmOn && bgmSource.isPlaying)			
		{
			StopBgm ();
		}		
	}

	public void OnChangedOptionSoundVolume()
	{
		float volume = PlayerPrefs.GetFloat (StringConstants.SoundVolume, 1.0f);
		// Music plays at one fifth of the stored volume, so a setting of 1.0 gives 0.2, while
		// effects use the full stored value.
		bgmSource.volume = volume * 0.2f;
	}

	public void OnClickedButton()
	{
		PlaySoundEffect (ResourceStorage.SoundEffectType.UI_Click, Vector3.zero);
	}

  public void OnClickedRadio()
  {
    PlaySoundEffect(ResourceStorage.SoundEffectType.UI_RadioClick, Vector3.zero);
  }

  public void OnClickedToggle()
  {
    PlaySoundEffect(ResourceStorage.SoundEffectType.UI_ToggleClick, Vector3.zero);
  }

  public void OnClickedSliderChange()
	{
		PlaySoundEffect (ResourceStorage.SoundEffectType.UI_SliderChange, Vector3.zero);
	}
}
