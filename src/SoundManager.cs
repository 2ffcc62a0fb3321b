/*
 * Central sound player for the game. Awake publishes the component as the static Instance and adds
 * one AudioSource that every Play method shares. Each Play method pairs an inspector clip with its
 * own 0–1 volume and routes it through PlayOneShot, which overlays the clip, or PlayNormal, which
 * replaces the source's current clip. The construction sounds use PlayNormal, so only one of them
 * plays at a time. Every volume is multiplied by soundValue, which SetSoundOff and SetSoundOn
 * switch between 0 and 1 while also saving the choice through isSoundOn.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour {
	
	
	// AUDIO CLIPS
	public AudioClip start_game;
	public AudioClip battlesounds_a;
	public AudioClip button_big_a;
	public AudioClip button_small;
	public AudioClip diplomacy_morse;
	public AudioClip golddollars_few_b;
	public AudioClip golddollars_many_b;
	public AudioClip revealmap;
	public AudioClip factory_short;
	public AudioClip fortress;
	public AudioClip infantry_build_a;
	public AudioClip tank_build_short;
	public AudioClip inf_forced;
	public AudioClip inf_normal;
	public AudioClip inf_tanks_forced;
	public AudioClip inf_tanks_normal;
	public AudioClip tanks_forced;
	public AudioClip tanks_normal;
	public AudioClip yessir_a;
	
	// AUDIOSOURCE.
	AudioSource audioSource;
	
	/// <summary>
	/// Set by the last Awake to run, and callers such as the click scripts reach the manager
	/// through it. It is null until some SoundManager has woken.
	/// </summary>
	public static SoundManager Instance;
	
	//Volume
	[Range(0, 1)]
	public float start_gameVolume = 1f;
	[Range(0, 1)]
	public float battlesounds_aVolume = 1f;
	[Range(0, 1)]
	public float button_big_aVolume = 1f;
	[Range(0, 1)]
	public float button_smallVolume = 1f;
	[Range(0, 1)]
	public float diplomacy_morseVolume = 1f;
	[Range(0, 1)]
	public float golddollars_few_bVolume = 1f;
	[Range(0, 1)]
	public float golddollars_many_bVolume = 1f;
	[Range(0, 1)]
	public float revealmapVolume = 1f;
	[Range(0, 1)]
	public float factory_shortVolume = 1f;
	[Range(0, 1)]
	public float fortressVolume = 1f;
	[Range(0, 1)]
	public float infantry_build_aVolume = 1f;
	[Range(0, 1)]
	public float tank_build_shortVolume = 1f;
	[Range(0, 1)]
	public float inf_forcedVolume = 1f;
	[Range(0, 1)]
	public float inf_normalVolume = 1f;
	[Range(0, 1)]
	public float inf_tanks_forcedVolume = 1f;
	[Range(0, 1)]
	public float inf_tanks_normalVolume = 1f;
	[Range(0, 1)]
	public float tanks_forcedVolume = 1f;
	[Range(0, 1)]
	public float tanks_normalVolume = 1f;
	[Range(0, 1)]
	public float yessir_aVolume = 1f;
	
	/// <summary>
	/// Cache for isSoundOn, overwritten from PlayerPrefs whenever the "sound" key exists.
	/// </summary>
	private bool isSound = true;
	/// <summary>
	/// Multiplier applied to every playback volume: 1 plays at the configured level and 0 mutes.
	/// Playback follows this field, not isSoundOn.
	/// </summary>
	private int soundValue = 1;
	
	
	//Sound Get/set
	public bool isSoundOn
	{
		get
		{
			// The stored int is converted to bool, so any nonzero value reads as on. Without the
			// key, the cached value (initially true) is returned.
			if (PlayerPrefs.HasKey("sound"))
				isSound = System.Convert.ToBoolean(PlayerPrefs.GetInt("sound"));
			return isSound;
			
		}
		set
		{
			PlayerPrefs.SetInt("sound",System.Convert.ToInt32(value));
			// Save writes the preference to disk right away rather than waiting for the
			// application to exit.
			PlayerPrefs.Save();
			isSound = value;
		}
	}
	
	public void SetSoundOff()
	{
		soundValue = 0;
		// Setting both keeps the live multiplier and the persisted preference in step.
		isSoundOn = false;
	}
		
	public void SetSoundOn()
	{
		soundValue = 1;
		isSoundOn = true;
	}
	
	void Awake()
	{
		Instance = this;
		// The source is added at runtime, so the GameObject needs no AudioSource of its own.
		// Calling a Play method before Awake leaves it null.
		audioSource = this.gameObject.AddComponent<AudioSource>();
	}
	
	public void PlayNormal(AudioClip clip, float volume)
	{
		// Example: volume 0.8 with soundValue 1 gives 0.8, and with soundValue 0 gives 0. The
		// clamp also caps any volume passed in above 1.
		float myVolume = Mathf.Clamp(volume * soundValue, 0, 1);
		// Assigning the clip replaces whatever PlayNormal started before. The clip stays set
		// afterwards, and the construction methods compare against it.
		audioSource.clip = clip;
		audioSource.volume = myVolume;
		audioSource.Play();
	}
	
	public void PlayOneShot(AudioClip clip, float volume)
	{
		float myVolume = Mathf.Clamp(volume * soundValue, 0, 1);
		// One-shots leave audioSource.clip unchanged and can overlap each other and the current
		// clip.
		audioSource.PlayOneShot(clip, myVolume);
	}
	
	public void PlayOnButtonSmallClick()
	{
		PlayOneShot(button_small, button_smallVolume);
	}
	
	public void PlayOnButtonLargeClick()
	{
		PlayOneShot(button_big_a, button_big_aVolume);
	}
	
	public void PlayOnGameStart()
	{
		PlayOneShot(start_game, start_gameVolume);
	}
	
	public void PlayInfantryMove(bool isForced)
	{
		if (isForced) 
			PlayOneShot(inf_forced, inf_forcedVolume);
		else
			PlayOneShot(inf_normal, inf_normalVolume);
	}
	
	public void PlayTankMove(bool isForced)
	{
		if (isForced)
			PlayOneShot(tanks_forced, tanks_forcedVolume);
		else 
			PlayOneShot(tanks_normal, tanks_normalVolume);
	}
	
	public void PlayInfantryTankMove(bool isForced)
	{
		if (isForced)
			PlayOneShot(inf_tanks_forced, inf_tanks_forcedVolume);
		else
			PlayOneShot(inf_tanks_normal, inf_tanks_normalVolume);
	}
	
	public void PlayAttack()
	{
		PlayOneShot(yessir_a, yessir_aVolume);
	}
	
	public void PlayFortress()
	{
		// Three cases. An idle source starts the fortress clip. A different clip that is playing
		// is stopped and replaced. If the fortress clip is already playing, it is left alone, so
		// repeated calls do not restart it.
		if (!audioSource.isPlaying)
			PlayNormal(fortress, fortressVolume);
		else if (audioSource.clip != fortress)
		{
			audioSource.Stop();
			PlayNormal(fortress, fortressVolume);
		}
	}
	
	public void PlayFactory()
	{
		// Same three-way rule as PlayFortress, applied to the factory clip.
		if (!audioSource.isPlaying)
			PlayNormal(factory_short, factory_shortVolume);
		else if (audioSource.clip != factory_short)
		{
			audioSource.Stop();
			PlayNormal(factory_short, factory_shortVolume);
		}
		
	}
	
	public void PlayInfantryTraining()
	{
		// Same rule again, so repeated training requests do not restart the clip.
		if (!audioSource.isPlaying)
			PlayNormal(infantry_build_a, infantry_build_aVolume);
		else if (audioSource.clip != infantry_build_a)
		{
			audioSource.Stop();
			PlayNormal(infantry_build_a, infantry_build_aVolume);
		}
	}
	
	public void PlayTankBuilding()
	{
		// Same rule for the tank building clip.
		if (!audioSource.isPlaying)
			PlayNormal(tank_build_short, tank_build_shortVolume);
		else if (audioSource.clip != tank_build_short)
		{
			audioSource.Stop();
			PlayNormal(tank_build_short, tank_build_shortVolume);
		}
	}
	
	public void PlayDiplomacySound()
	{
		PlayOneShot(diplomacy_morse, diplomacy_morseVolume);
	}
	
	public void PlayRevealMapSound()
	{
		PlayOneShot(revealmap, revealmapVolume);
	}
	
	public void PlayBattleSound()
	{
		PlayOneShot(battlesounds_a, battlesounds_aVolume);
	}
	
	public void PlayManyDollarsSound()
	{
		PlayOneShot(golddollars_many_b, golddollars_many_bVolume);
	}
	
	public void PlayFewDollarsSound()
	{
		PlayOneShot(golddollars_few_b, golddollars_few_bVolume);
	}
	
	public void PlayPremiumSound()
	{
		// Uses the same clip and volume as PlayAttack.
		PlayOneShot(yessir_a, yessir_aVolume);
	}
}
