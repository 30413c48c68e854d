using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;

/// <summary>
/// Drives the startup flow. With a split binary it checks storage permission, finds or fetches the
/// main OBB file, then opens the menu. Without one it goes straight to the menu.
/// </summary>
public class InitScene : MonoBehaviour
{

	const string STORAGE_PERMISSION = "android.permission.READ_EXTERNAL_STORAGE";

	public CanvasGroup LoadingGroup;
	public CanvasGroup PermissionGroup;
	public CanvasGroup PermissionDeniedGroup;
	public GameObject LoadingRetryBtn;

	public Image LoadingIndicator;

	public ErrorWindow ErrorWindow;

	public OBBDownloader OBBDownloader;

	//some additional variables
	bool permissionDeniedDontAsk = false;
	bool loggedOBBMessageShown = false;
	bool loggedOBBContinueButton = false;
	bool startedLoading = false;

	//whether the build uses a split binary (OBB) or not
	public bool IsBinarySplit = true;

	// Use this for initialization
	void Start()
	{

		// When false, the permission and download steps are skipped and the menu opens at once.
		if (IsBinarySplit)
		{

			//first, we init the OBBDownloader which does all the process
			var isDownloaderAvailable = OBBDownloader.InitDownloader(this);
			// On false, an error window has already been shown.
			if (isDownloaderAvailable)
			{

				//second, we have to check for storage first
				if (OBBDownloader.IsPermissionNeeded())
				{

					//start the permission process if we need to
					this.CheckForPermission();
				}
				else
				{

					//initiate with loading
					this.ShowLoading(true, true);

					//start loading the patch now
					this.StartLoading();
				}
			}
		} else
		{
			// Load game now without any patch or delta
			FullyLoaded();
		}
	}

	public void ShowError(string text, System.Action<int> onErrorResolved)
	{

		//show the text error message
		this.ErrorWindow.Init(text, onErrorResolved);
	}

	//UI management
	void ShowLoading(bool instant = false, bool showRetryBtn = false)
	{

		// The indicator turns green when the file is found and red when it is missing. Gray marks
		// the neutral state for every new attempt.
		this.LoadingIndicator.color = Color.gray;
		// Instant mode kills tweens before setting alpha. Otherwise a running fade could overwrite
		// the new value or deactivate the group after it is shown.
		if (instant)
		{
			//kill any active tween
			LoadingGroup.DOKill();

			//set to visible
			LoadingGroup.alpha = 1f;

			//set to active
			LoadingGroup.gameObject.SetActive(true);

			//hide other things
			PermissionGroup.DOKill();
			PermissionGroup.alpha = 0f;
			PermissionGroup.gameObject.SetActive(false);

			PermissionDeniedGroup.DOKill();
			PermissionDeniedGroup.alpha = 0f;
			PermissionDeniedGroup.gameObject.SetActive(false);

		}
		else
		{

			//set to active
			LoadingGroup.gameObject.SetActive(true);

			//kill any active tween
			LoadingGroup.DOKill();

			//go to visible
			LoadingGroup.DOFade(1f, 0.25f);


			// Fade out only groups that are visible. A fade on an inactive group would be
			// invisible and would still fire its OnComplete.
			if (PermissionGroup.gameObject.activeSelf)
			{

				PermissionGroup.DOKill();
				PermissionGroup.DOFade(0f, 0.25f).OnComplete(delegate
				{

					PermissionGroup.gameObject.SetActive(false);
				});
			}

			if (PermissionDeniedGroup.gameObject.activeSelf)
			{

				PermissionDeniedGroup.DOKill();
				PermissionDeniedGroup.DOFade(0f, 0.25f).OnComplete(delegate
				{

					PermissionDeniedGroup.gameObject.SetActive(false);
				});
			}
		}
	}

	/// <summary>
	/// Same pattern as ShowLoading: exactly one of the three groups is meant to end up visible.
	/// </summary>
	void ShowPermission(bool instant = false)
	{

		if (instant)
		{
			//kill any active tween
			LoadingGroup.DOKill();

			//set to invisible
			LoadingGroup.alpha = 0f;

			//set to inactive
			LoadingGroup.gameObject.SetActive(false);

			//show the permission group, hide other things
			PermissionGroup.DOKill();
			PermissionGroup.alpha = 1f;
			PermissionGroup.gameObject.SetActive(true);

			PermissionDeniedGroup.DOKill();
			PermissionDeniedGroup.alpha = 0f;
			PermissionDeniedGroup.gameObject.SetActive(false);

		}
		else
		{

			// Each fade-out deactivates its group only on completion. A later DOKill on the same
			// group cancels that step.
			if (LoadingGroup.gameObject.activeSelf)
			{

				LoadingGroup.DOKill();
				LoadingGroup.DOFade(0f, 0.25f).OnComplete(delegate
				{

					LoadingGroup.gameObject.SetActive(false);
				});
			}

			//set to active
			PermissionGroup.gameObject.SetActive(true);

			//kill any active tween
			PermissionGroup.DOKill();

			//go to visible
			PermissionGroup.DOFade(1f, 0.25f);


			if (PermissionDeniedGroup.gameObject.activeSelf)
			{

				PermissionDeniedGroup.DOKill();
				PermissionDeniedGroup.DOFade(0f, 0.25f).OnComplete(delegate
				{

					PermissionDeniedGroup.gameObject.SetActive(false);
				});
			}
		}
	}

	/// <summary>
	/// This screen is used once the user has blocked further permission prompts.
	/// </summary>
	void ShowPermissionDenied(bool instant = false)
	{

		if (instant)
		{
			//kill any active tween
			LoadingGroup.DOKill();

			//set to invisible
			LoadingGroup.alpha = 0f;

			//set to inactive
			LoadingGroup.gameObject.SetActive(false);

			//hide other things
			PermissionGroup.DOKill();
			PermissionGroup.alpha = 0f;
			PermissionGroup.gameObject.SetActive(false);

			PermissionDeniedGroup.DOKill();
			PermissionDeniedGroup.alpha = 1f;
			PermissionDeniedGroup.gameObject.SetActive(true);

		}
		else
		{

			if (LoadingGroup.gameObject.activeSelf)
			{

				LoadingGroup.DOKill();
				LoadingGroup.DOFade(0f, 0.25f).OnComplete(delegate
				{

					LoadingGroup.gameObject.SetActive(false);
				});
			}

			if (PermissionGroup.gameObject.activeSelf)
			{

				PermissionGroup.DOKill();
				PermissionGroup.DOFade(0f, 0.25f).OnComplete(delegate
				{

					PermissionGroup.gameObject.SetActive(false);
				});
			}

			//set to active
			PermissionDeniedGroup.gameObject.SetActive(true);

			//kill any active tween
			PermissionDeniedGroup.DOKill();

			//go to visible
			PermissionDeniedGroup.DOFade(1f, 0.25f);
		}
	}

	//starts the permission process or not
	public void CheckForPermission()
	{

		//check this once first
		var isGranted = AndroidPermissionsManager.IsPermissionGranted(InitScene.STORAGE_PERMISSION);
		// When the permission is already granted, the prompt screen is never shown.
		if (isGranted)
		{

			//initiate with loading
			this.ShowLoading(true, true);

			//start loading the patch now
			this.StartLoading();
		}
		else
		{

			// Once the user chose "don't ask again", a new request would not show a system dialog,
			// so only the denied screen is shown.
			if (this.permissionDeniedDontAsk)
			{

				//don't ask again
				this.ShowPermissionDenied(true);
			}
			else
			{

				//go in to wait mode waiting for user permission
				this.ShowPermission(true);

				// The flag makes this event log at most once per scene instance, even if the
				// prompt is shown again after a denial.
				if (loggedOBBMessageShown == false)
				{

					//notify our analytics of these events
					FlurryWrapper.LogOBBMessageShown();
					UnityAnalyticsWrapper.LogOBBMessageShown();
					loggedOBBMessageShown = true;
				}
			}
		}
	}

	//didn't have permission, had to ask
	public void AskPermission()
	{

		// Logged once, however many times the user presses continue.
		if (loggedOBBContinueButton == false)
		{

			//notify our analytics of these events
			FlurryWrapper.LogOBBContinueButton();
			UnityAnalyticsWrapper.LogOBBContinueButton();
			loggedOBBContinueButton = true;
		}

		// The three callbacks map to granted, denied with asking still allowed, and denied
		// permanently.
		AndroidPermissionsManager.RequestPermission(new[] { InitScene.STORAGE_PERMISSION }, new AndroidPermissionCallback(OnPermissionGranted, OnPermissionDenied, OnPermissionDeniedDontAsk));
	}

	//hook up for permission for the storage
	void OnPermissionGranted(string value)
	{

		//initiate with loading
		this.ShowLoading(true, true);

		//start loading the patch now
		this.StartLoading();
	}

	/// <summary>
	/// A plain denial keeps asking possible, so the prompt is shown again with a fade.
	/// </summary>
	void OnPermissionDenied(string value)
	{

		//reset the flag
		this.permissionDeniedDontAsk = false;

		this.ShowPermission();
	}

	/// <summary>
	/// After this, CheckForPermission shows the denied screen instead of the prompt.
	/// </summary>
	void OnPermissionDeniedDontAsk(string value)
	{

		//set the flag
		this.permissionDeniedDontAsk = true;

		//just show a screen that's not a message screen
		this.ShowPermissionDenied();
	}

	//hook up for the main code to start downloading
	public void StartLoading(bool asARetry = false)
	{

		//start loading
		if (asARetry)
		{
			// A retry always fetches again, even if a path exists. InitDownload skips the fetch
			// when the main OBB path is already known.
			OBBDownloader.ReInitDownload();
		}
		else
		{
			OBBDownloader.InitDownload();
		}

		//someone might had clicked this, 
		//repurpose for retry if needed
		this.LoadingRetryBtn.SetActive(false);
	}

	//the download activity was started, we need to double check once the app gets the focus back
	public void MarkAsStartedLoading()
	{

		// The fetch runs outside the app. This flag lets OnApplicationFocus tell a return from the
		// download from any other focus change.
		this.startedLoading = true;
	}

	/// <summary>
	/// The flag is cleared before checking, so each fetch is checked only once. A failed check
	/// waits for a retry.
	/// </summary>
	void OnApplicationFocus(bool value)
	{

		//is the app coming to focus from a previous download activity
		if (this.startedLoading == true && value == true)
		{

			//we've just return from the download process
			startedLoading = false;
			// The check runs in a coroutine so it can wait before looking for the file.
			StartCoroutine(CheckIfFullyLoaded());
		}
	}

	IEnumerator CheckIfFullyLoaded()
	{

		//give a second just in case
		yield return new WaitForSeconds(1f);

		// Success loads build scene index 1. Failure leaves the user on this screen with the retry
		// button.
		if (OBBDownloader.CheckFileDownloaded () == true)
		{

			//ready to continue
			this.ShowLoading(true, false);
			this.LoadingIndicator.color = Color.green;

			//we are finally done 
			SceneManager.LoadScene(1);
		}
		else
		{

			//show the retry button
			this.LoadingRetryBtn.SetActive(true);
			this.LoadingIndicator.color = Color.red;
		}
	}

	//when everything is finished
	public void FullyLoaded()
	{

		//show the loading screen
		this.ShowLoading(true);

		//don't just switch, lets have the animation a bit go through for a little nicer effect
		StartCoroutine(OnTimer(.1f));
	}

	/// <summary>
	/// Waits briefly so the loading screen can show, then picks the menu's starting screen and the
	/// crate scene.
	/// </summary>
	IEnumerator OnTimer(float time)
	{

		yield return new WaitForSeconds(time);

		// StartingScreenOverride is reset to 0 for players with no missions played, or with a
		// stored Facebook token.
		int totalMissionsPlayed = PlayerPrefs.GetInt("totalMissionsPlayed", 0);
		string facebookToken = PlayerPrefs.GetString("facebookToken", string.Empty);
		bool isLoggedIntoCloudSave = !string.IsNullOrEmpty(facebookToken);
		if (totalMissionsPlayed == 0 || isLoggedIntoCloudSave)
		{
			UISystem.StartingScreenOverride = 0;
		}
		// Menu replaces this scene. The crate scene is then added on top of it, so the load order
		// matters.
		SceneManager.LoadScene("Menu");

		// The counter goes up before its parity is read. An even result gives the night scene, an
		// odd one the day scene, so the two alternate across launches.
		CrateUnlockScreen.CrateCount++;
		bool isNightTime = CrateUnlockScreen.CrateCount % 2 == 0 ? true : false;
		SceneManager.LoadScene(isNightTime ? "CratesNight" : "CratesDay",  LoadSceneMode.Additive);
	}
}
