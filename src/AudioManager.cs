/*
 * Plays the game's music and sound: two music layers (menu and action) crossfaded by mixer
 * snapshots, stored volume settings converted to decibels on the main mixer, rain and heartbeat on
 * an effects mixer, and one-shot sounds, most through UISource. Start applies the saved volumes
 * instantly, plays the first menu clip and starts a coroutine chain that picks another clip each
 * time the current one ends. SelectMusicType stops the running chains and starts one for the
 * chosen layer, and TransitionComplete stops the other source once the 4-second snapshot fade is
 * over. The volume setters share soundVolume, musicVolume and the mute flag, so muting just
 * reapplies the stored sound volume.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class AudioManager : MonoBehaviour
{
	/// <summary>
	/// Returns the first AudioManager whose Awake ran, or null before any has.
	/// </summary>
	public static AudioManager Instance
	{
		get
		{
			return instance;
		}
	}

	public AudioMixer Mixer;
	public AudioMixerSnapshot MenuSnapshot;
	public AudioSource MenuMusic;
	/// <summary>
	/// Must not be empty: Start plays element 0 and the rotation takes its length modulo.
	/// </summary>
	public AudioClip[] MenuMusicClip;
	public AudioMixerSnapshot ActionSnapshot;
	public AudioSource ActionMusic;
	/// <summary>
	/// Must not be empty: Start picks a random element.
	/// </summary>
	public AudioClip[] ActionMusicClip;
	public AudioClip MissionCompletedSound;
	public AudioClip MissionFailedSound;

	public AudioClip Stinger0;
	public AudioClip Stinger1;
	public AudioSource StingerSource;


	[Space(10)]
	public AudioMixer EffectsMixer;
	public AudioSource RainSource;
	public AudioSource HeartBeatSource;

	[Space(10)]
	public AudioClip ClickSound;
	public AudioClip Click0Sound;
	public AudioClip Click1Sound;

	[Space(10)]
	public AudioClip Loot0Sound;
	public AudioClip Loot1Sound;

	[Space(10)]
	public AudioClip[] PaperSounds;

	[Space(10)]
	public AudioClip[] ArmorySounds;

	[Space(10)]
	public AudioClip[] UpgradesSounds;

	[Space(10)]
	public AudioClip[] ShopSounds;

	[Space(10)]
	public AudioClip XPSound;

	[Space(10)]
	public AudioClip KillSound;
	public AudioClip HeadshotSound;

	public AudioClip CriticalSound;

	[Space(10)]
	public AudioClip ZoomOnCrate;
	[Space(10)]
	public AudioClip Crate0OpenSound;
	public AudioClip Crate0CloseSound;
	public AudioClip Crate1OpenSound;
	public AudioClip Crate1CloseSound;
	public AudioClip Crate2OpenSound;
	public AudioClip Crate2CloseSound;
	public AudioClip Crate3OpenSound;
	public AudioClip Crate3CloseSound;
	public AudioClip CrateLightSpike;

	[Space(10)]
	public AudioClip[] DebriefingCoinzSounds;
	public AudioClip[] DebriefingProgressionBarFill;
	public AudioClip DebriefingProgressionSlotFill;
	public AudioClip DebriefingProgressionBarFull;

	[Space(10)]
	public AudioSource UISource;

	[Space(10)]
	public RandomSound EnemyBreakThroughSound;

	[Space(10)]
	public AudioClip LocationUnlockedSound;
	public AudioClip LocationUnderAttackSound;

	[Space(10)]
	public AudioClip[] WatchAdSounds;

	private static AudioManager instance;

	private float soundVolume = 1.0f;
	private float musicVolume = 1.0f;
	private float soundEffectVolumeMultiplier = 1.0f;
	private float musicEffectVolumeMultiplier = 1.0f;
	/// <summary>
	/// minVolume is the rain fade-out target in dB; muteVolume is the -80 dB silence level.
	/// </summary>
	private float minVolume = -35;
	private float volumeSpan = 35;
	private float muteVolume = -80;

	private bool isSoundMutedInternally = false;

	private void Awake()
	{
		// A second instance does not replace the first. It still runs Start, but only the first
		// subscribes to sceneLoaded.
		if (instance == null)
		{
			instance = this;
		} else if (instance != this)
		{
			return;
		}
	}

	// Use this for initialization
	void Start()
	{

		// Start runs after every Awake, so Settings.Instance has to be ready by then.
		this.soundVolume = Settings.Instance.SoundVolume;
		this.musicVolume = Settings.Instance.MusicVolume;

		this.SetSoundVolume(this.soundVolume);
		// Instant, so the scene starts at the saved level instead of tweening to it over a second.
		this.SetMusicVolume(this.musicVolume, true);

		Mixer.SetFloat("MusicLowpass", 5000);
		// Weather stays silent until Rain(true) fades it up.
		EffectsMixer.SetFloat("WeatherVolume", muteVolume);

		// A duplicate that lost the singleton check does not subscribe, so one scene load switches
		// music only once.
		if (instance == this)
		{
			SceneManager.sceneLoaded += OnSceneLoaded;
		}

		MenuMusic.clip = MenuMusicClip[0];
		MenuMusic.Play();

		// The handle is kept so SelectMusicType can stop this chain.
		curMenuTrackEnumerator = StartCoroutine(MenuClipComplete(MenuMusic.clip.length));

		// Also seeds curActionTrack, from which ActionClipComplete steps to the next track.
		curActionTrack = Random.Range(0, ActionMusicClip.Length);
		ActionMusic.clip = ActionMusicClip[curActionTrack];
	}

	private void OnDestroy()
	{
		SceneManager.sceneLoaded -= OnSceneLoaded;
	}

	void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		musicEffectRequests = 0;

		// Only the "Game" scene switches to action music; returning to menu music is left to
		// callers of SelectMusicType(0).
		if (scene.name == "Game")
		{
			SelectMusicType(1);
		}
	}

	private int musicType = 0;
	private float musicTypeValue = 0;
	private int musicEffectRequests = 0;
	private int curMenuTrack = 0;
	private float curMenuTime = 0;
	private int curActionTrack = 0;
	private float curActionTime = 0;
	private Coroutine curMenuTrackEnumerator;
	private Coroutine curActionTrackEnumerator;

	/// <summary>
	/// 0 selects menu music; any other value selects action music.
	/// </summary>
	public void SelectMusicType(int type)
	{
		musicType = type;

		if (musicType == 0)
		{
			MenuMusic.clip = MenuMusicClip[Random.Range(0, MenuMusicClip.Length)];
			MenuMusic.Play();

			// The 4-second fade matches the wait in TransitionComplete, so the old source stops
			// only once it is inaudible.
			MenuSnapshot.TransitionTo(4f);
			StingerSource.PlayOneShot(Stinger0);

			// TransitionComplete reads musicType after its wait, not its argument, so a second
			// call within 4 seconds decides which source is stopped.
			StartCoroutine(TransitionComplete(type));

			// Stops both track chains so that only one coroutine keeps changing clips.
			if (curActionTrackEnumerator != null)
			{
				StopCoroutine(curActionTrackEnumerator);
			}
			if (curMenuTrackEnumerator != null)
			{
				StopCoroutine(curMenuTrackEnumerator);
			}
			curMenuTrackEnumerator = StartCoroutine(MenuClipComplete(MenuMusic.clip.length));
		}
		else
		{
			ActionMusic.clip = ActionMusicClip[Random.Range(0, ActionMusicClip.Length)];
			ActionMusic.Play();

			ActionSnapshot.TransitionTo(4f);
			StingerSource.PlayOneShot(Stinger1);

			StartCoroutine(TransitionComplete(type));

			StopCoroutine(curMenuTrackEnumerator);
			if (curActionTrackEnumerator != null)
			{
				StopCoroutine(curActionTrackEnumerator);
			}
			// The chain waits the full clip length before moving to the next track.
			curActionTrackEnumerator = StartCoroutine(ActionClipComplete(ActionMusic.clip.length));
		}
	}

	private IEnumerator TransitionComplete(int type)
	{
		// Uses scaled time, so with Time.timeScale at 0 the old source keeps playing until time
		// resumes.
		yield return new WaitForSeconds(4f);

		if (musicType == 0)
		{
			ActionMusic.Stop();
		}
		else
		{

			MenuMusic.Stop();
		}
	}

	private IEnumerator MenuClipComplete(float time)
	{
		// Realtime, because the clip keeps playing while Time.timeScale is 0.
		yield return new WaitForSecondsRealtime(time);

		// Steps ahead by 1 to Length-2 tracks, so the current track never repeats; with 4 clips
		// from track 0 the next is 1 or 2.
		curMenuTrack = (curMenuTrack + Random.Range(1, MenuMusicClip.Length - 1)) % MenuMusicClip.Length;

		MenuMusic.clip = MenuMusicClip[curMenuTrack];
		MenuMusic.Play();

		// Each coroutine starts its successor and stores its handle, so stopping the stored handle
		// ends the whole chain.
		curMenuTrackEnumerator = StartCoroutine(MenuClipComplete(MenuMusic.clip.length));
	}

	private IEnumerator ActionClipComplete(float time)
	{
		yield return new WaitForSecondsRealtime(time);

		// Same stepping rule as the menu chain, over ActionMusicClip.
		curActionTrack = (curActionTrack + Random.Range(1, ActionMusicClip.Length - 1)) % ActionMusicClip.Length;

		ActionMusic.clip = ActionMusicClip[curActionTrack];
		ActionMusic.Play();

		curActionTrackEnumerator = StartCoroutine(ActionClipComplete(ActionMusic.clip.length));
	}

	public void SetMusicEffect(bool value)
	{
	}

	public void SetSoundVolume(float value, bool instant = false)
	{
		this.soundVolume = value;


		//in here we need to take into consideration the soundeffect multiplier
		float soundMixerValue = this.soundVolume * this.soundEffectVolumeMultiplier * (this.isSoundMutedInternally == true ? 0 : 1);

		float volumeDb = -80f;
		if (soundMixerValue > 0f)
		{
			// 20·log10(v²) equals 40·log10(v): v = 1 gives 0 dB, v = 0.5 gives about -12 dB.
			volumeDb = 20 * Mathf.Log10(soundMixerValue * soundMixerValue);
		}

		if (instant)
		{
			Mixer.SetFloat("SoundVolume", volumeDb);
		}
		else
		{
			// SetUpdate(true) runs the one-second tween on unscaled time, so it still completes
			// while the game is paused.
			Mixer.DOSetFloat("SoundVolume", volumeDb, 1.0f).SetUpdate(true);
		}
	}

	public void SetMusicVolume(float value, bool instant = false)
	{
		this.musicVolume = value;

		//in here we need to take into consideration the music effect multiplier
		float normalisedVolume = this.musicVolume * this.musicEffectVolumeMultiplier * 0.5f;

		float volumeDb = -80f;
		if (normalisedVolume > 0f)
		{
			volumeDb = 20 * Mathf.Log10(normalisedVolume * normalisedVolume);
		}

		if (instant)
		{
			Mixer.SetFloat("MusicVolume", volumeDb);
		}
		else
		{
			Mixer.DOSetFloat("MusicVolume", volumeDb, 1.0f).SetUpdate(true);
		}

	}

	/// <summary>
	/// Negative toggles the flag, 0 unmutes, and positive mutes; either way the stored sound volume
	/// is reapplied with a tween.
	/// </summary>
	public void ToggleMuteSoundInternally(int value = -1)
	{

		//toggle
		if (value < 0)
		{

			//switch it
			this.isSoundMutedInternally = !this.isSoundMutedInternally;
		}
		else
		{

			//switch it
			if (value == 0)
			{

				//switch it
				this.isSoundMutedInternally = false;
			}
			else if (value > 0)
			{

				//switch it
				this.isSoundMutedInternally = true;
			}
		}

		//just sound needs update
		SetSoundVolume(this.soundVolume);

	}

	public void PlaySound(AudioClip clip)
	{
		UISource.PlayOneShot(clip);
	}

	public void Rain(bool needed)
	{
		if (needed)
		{
			RainSource.Play();
			// Fades weather up to 0 dB over half a second on unscaled time.
			EffectsMixer.DOSetFloat("WeatherVolume", 0, 0.5f).SetUpdate(true);
		}
		else
		{
			// Fades to minVolume (-35 dB), and only then stops the rain source through
			// OnRainTween.
			EffectsMixer.DOSetFloat("WeatherVolume", minVolume, 0.5f).OnComplete(OnRainTween).SetUpdate(true);
		}
	}

	void OnRainTween()
	{
		RainSource.Stop();
	}

	public void HeartBeat(bool needed = true)
	{
		// Plays the source's own clip at a 1.25 volume scale, or stops it.
		if (needed)
		{
			HeartBeatSource.PlayOneShot(HeartBeatSource.clip, 1.25f);
		}
		else
		{
			OnHeartBeatTween();
		}
	}

	void OnHeartBeatTween()
	{
		HeartBeatSource.Stop();
	}

	public void PlayClickSound(int id = -1)
	{
		// Negative and zero ids both play ClickSound at 0.75; positive ids play nothing.
		if (id < 0)
		{
			UISource.PlayOneShot(ClickSound, 0.75f);

		}
		else if (id == 0)
		{

			UISource.PlayOneShot(ClickSound, 0.75f);
		}
	}

	public void PlayZoomOnCrateSound()
	{
		UISource.PlayOneShot(ZoomOnCrate);
	}

	public void PlayCrateLightSpikeSound()
	{
		UISource.PlayOneShot(CrateLightSpike);
	}

	public void PlayLootSound(int id = -1)
	{
		if (id < 0)
		{
			// Range(0, 2) with ints yields 0 or 1.
			id = Random.Range(0, 2);
		}

		// Any id other than 0 plays Loot1Sound.
		UISource.PlayOneShot((id == 0) ? Loot0Sound : Loot1Sound, 0.75f);
	}

	public void PlayPaperSound()
	{
		// PaperSounds must not be empty, or Range(0, 0) returns 0 and the index throws.
		int id = Random.Range(0, PaperSounds.Length);

		UISource.PlayOneShot(PaperSounds[id]);
	}

	public void PlayArmorySound(int id = -1)
	{
		if (id < 0)
		{
			// Only negative ids are randomised; explicit ids index the array directly and throw
			// when out of range.
			id = UnityEngine.Random.Range(0, ArmorySounds.Length);
		}

		UISource.PlayOneShot(ArmorySounds[id], 0.75f);
	}

	public void PlayUpgradeSound(int id = -1)
	{
		if (id < 0)
		{
			id = UnityEngine.Random.Range(0, UpgradesSounds.Length);
		}

		// Index 0 plays at 0.7; every other upgrade sound plays at 0.45.
		if (id == 0)
		{
			UISource.PlayOneShot(UpgradesSounds[id], 0.7f);
		}
		else
		{
			UISource.PlayOneShot(UpgradesSounds[id], 0.45f);
		}
	}

	public void PlayShopSound(int id = -1)
	{
		if (id < 0)
		{
			id = UnityEngine.Random.Range(0, ShopSounds.Length);
		}

		UISource.PlayOneShot(ShopSounds[id], 0.75f);
	}

	public void PlayXPSound()
	{
		UISource.PlayOneShot(XPSound);
	}

	/// <summary>
	/// Ids 0 to 3 pick a crate; any other id plays nothing.
	/// </summary>
	public void PlayCrateSound(int id, bool open)
	{
		if (open)
		{

			if (id == 0)
			{
				UISource.PlayOneShot(Crate0OpenSound);
			}
			else if (id == 1)
			{
				UISource.PlayOneShot(Crate1OpenSound);
			}
			else if (id == 2)
			{
				UISource.PlayOneShot(Crate2OpenSound);
			}
			else if (id == 3)
			{
				UISource.PlayOneShot(Crate3OpenSound);
			}

		}
		else
		{


			if (id == 0)
			{
				UISource.PlayOneShot(Crate0CloseSound);
			}
			else if (id == 1)
			{
				UISource.PlayOneShot(Crate1CloseSound);
			}
			else if (id == 2)
			{
				UISource.PlayOneShot(Crate2CloseSound);
			}
			else if (id == 3)
			{
				UISource.PlayOneShot(Crate3CloseSound);
			}
		}
	}

	public void PlayDebriefingCoinzSound(int id)
	{
		// id indexes DebriefingCoinzSounds directly and throws when out of range.
		UISource.PlayOneShot(DebriefingCoinzSounds[id]);
	}

	public void PlayDebriefingProgressionSlotFillSound()
	{
		UISource.PlayOneShot(DebriefingProgressionSlotFill);
	}

	public void PlayDebriefingProgressionBarFillSound(int id)
	{
		// id indexes DebriefingProgressionBarFill directly and throws when out of range.
		UISource.PlayOneShot(DebriefingProgressionBarFill[id]);
	}

	public void PlayDebriefingProgressionBarFullSound()
	{
		UISource.PlayOneShot(DebriefingProgressionBarFull);
	}

	//--------------------------------

	public void PlayKillSound(bool headshot)
	{
		UISource.PlayOneShot(headshot ? HeadshotSound : KillSound);
	}

	public void PlayCriticalSound()
	{
		UISource.PlayOneShot(CriticalSound);
	}

	public void PlayRicochetSound()
	{
		Debug.LogWarning("No Ricochet Sound");
	}

	public void PlayEnemyBreakThroughSound()
	{
		EnemyBreakThroughSound.PlaySound(-1);
	}

	public void PlayLocationUnlockedSound()
	{
		UISource.PlayOneShot(LocationUnlockedSound);
	}

	public void PlayLocationUnderAttack()
	{
		UISource.PlayOneShot(LocationUnderAttackSound);
	}

	public void PlayMissionCompleted()
	{
		UISource.PlayOneShot(MissionCompletedSound);
	}

	public void PlayMissionFailed()
	{
		UISource.PlayOneShot(MissionFailedSound);
	}

	public void PlayWatchAdSound(int id)
	{
		// id indexes WatchAdSounds directly and throws when out of range.
		UISource.PlayOneShot(WatchAdSounds[id]);
	}
}
