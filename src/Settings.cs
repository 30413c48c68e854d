/*
 * Holds player options in memory and persists them to PlayerPrefs. Awake claims the static
 * instance, chooses full or half texture resolution from the screen height, caps the frame rate at
 * 60 and loads stored values. On first run Load falls through to Reset, which writes the defaults
 * and saves them. The Set methods change only memory, so Save must be called for a change to
 * survive a restart.
 */
using UnityEngine;

public class Settings : MonoBehaviour {
	private static Settings instance;

	public static Settings Instance {get{return instance;}}

	public static int BuildVersion = 1;
	public static int VersionCode = 290;

	int buttonLayout;
	
	private int showFps;

	// Input
	int inputMode = 1;
	
	float touchSensitivity = 0.5f;
	float isTouchSensitivity = 0.5f;
	
	// Audio
	float soundVolume = 1f;
	float musicVolume = 0.75f;
	
	// Quality
	int quality = 1;

	int colorGrading = 1;

	bool distortion = true;

	/// <summary>
	/// Blitting and MuzzleFlash live only in memory; neither Load nor Save reads or writes them.
	/// </summary>
	bool blitting = true;
	bool muzzleFlash = true;

	// Public accessors
	public int InputMode { get { return inputMode; } }
	public float TouchSensitivity { get { return touchSensitivity; } }
	public float ISTouchSensitivity { get { return isTouchSensitivity; } }
	public int ButtonLayout { get { return buttonLayout; } }
	public float SoundVolume { get { return soundVolume; } }
	public float MusicVolume { get { return musicVolume; } }
	public int Quality { get { return quality; } }
	public int ColorGrading { get { return colorGrading; } }
	public bool Distortion { get { return distortion; } set { distortion = value; } }
	public int ShowFps { get { return showFps; } set { showFps = value; } }	
	
	public bool Blitting { get { return blitting; } set { blitting = value; } }
	public bool MuzzleFlash { get { return muzzleFlash; } set { muzzleFlash = value; } }

	void Awake () {
		// A second Settings component leaves the first as Instance and returns before touching
		// quality, frame rate or stored values.
		if (instance == null) {
			instance = this;
		}
		else return;
		
		// A 1080-pixel-high screen keeps full-size textures; a 720-pixel one drops one mip level.
		if (Screen.height < 1070) {
			QualitySettings.masterTextureLimit = 1;
		}
		else {
			QualitySettings.masterTextureLimit = 0;
		}
		
		Application.targetFrameRate = 60;

		Load ();
	}
	
	// Setters
	public void SetInputMode (int value) {
		inputMode = value;
	}
	
	public void SetTouchSensitivity (float value) {
		touchSensitivity = value;
	}

	public void SetISTouchSensitivity (float value) {
		isTouchSensitivity = value;
	}
	
	public void SetButtonLayout (int value) {
		buttonLayout = value;
	}
	
	public void SetSoundVolume (float value) {
		soundVolume = value;
	}
	
	public void SetMusicVolume (float value) {
		musicVolume = value;
	}
	
	public void SetQuality (int value) {
		quality = value;
	}
	
	public void SetColorGrading (int value) {
		colorGrading = value;
	}
	
	public void SetDistortion (bool value) {
		distortion = value;
	}
	
	public void SetShowFps (int value) {
		showFps = value;
	}

	/// <summary>
	/// Restores the in-memory defaults and saves them at once, so the stored values match memory.
	/// </summary>
	public void Reset () {
		inputMode = 1;
		touchSensitivity = 0.5f;
		isTouchSensitivity = 0.5f;
		buttonLayout = 0;
		soundVolume = 1f;
		musicVolume = 0.75f;
		quality = 1;
		colorGrading = 1;
		distortion = true;
		showFps = 0;

		Save ();
	}
	
	public void Load () {
		// The settingsExists flag is written by Save, so its absence means nothing has been stored
		// yet.
		if (!PlayerPrefsX.GetBool("settingsExists", false)) {
			Reset ();
		}
		else {
			inputMode = PlayerPrefs.GetInt("inputMode", 1);
			touchSensitivity = PlayerPrefs.GetFloat("touchSensitivity", 0.5f);
			isTouchSensitivity = PlayerPrefs.GetFloat("isTouchSensitivity", 0.5f);
			buttonLayout = PlayerPrefs.GetInt("buttonLayout", 0);
			soundVolume = PlayerPrefs.GetFloat("soundVolume", 1f);
			musicVolume = PlayerPrefs.GetFloat("musicVolume", 1f);
			quality = PlayerPrefs.GetInt("quality", 1);
			colorGrading = PlayerPrefs.GetInt("colorGrading", 1);
			distortion = PlayerPrefsX.GetBool("distortion", true);
			// Each key here must match the key used in Save exactly, including the capital letters
			// in ShowFps.
			showFps = PlayerPrefs.GetInt("ShowFps", 0);
		}
	}
	
	public void Save () {
		PlayerPrefsX.SetBool("settingsExists", true);
		PlayerPrefs.SetInt("inputMode", inputMode);
		PlayerPrefs.SetFloat("touchSensitivity", touchSensitivity);
		PlayerPrefs.SetFloat("isTouchSensitivity", isTouchSensitivity);
		PlayerPrefs.SetInt("buttonLayout", buttonLayout);
		PlayerPrefs.SetFloat("soundVolume", soundVolume);
		PlayerPrefs.SetFloat("musicVolume", musicVolume);
		PlayerPrefs.SetInt("quality", quality);
		PlayerPrefs.SetInt("colorGrading", colorGrading);
		PlayerPrefsX.SetBool("distortion", distortion);
		PlayerPrefs.SetInt("ShowFps", showFps);
	}
}
