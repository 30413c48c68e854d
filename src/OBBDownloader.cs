using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security;
using UnityEngine;

/// <summary>
/// Wraps the Google Play OBB downloader and reports results back to InitScene.
/// </summary>
public class OBBDownloader : MonoBehaviour
{

	InitScene initScene;

	bool coroutineStarted = false;

	private IGooglePlayObbDownloader m_obbDownloader;

	//init the downloader, pass the initScene first just to have a reference   
	public bool InitDownloader(InitScene initScene)
	{

		// A null argument keeps the stored InitScene, which the error branch below uses.
		if (initScene != null)
		{

			//store it
			this.initScene = initScene;
		}

		//check if the downloader is available, returns true or false
		if (GooglePlayObbDownloadManager.IsDownloaderAvailable() == false)
		{

			//sorry
			Debug.Log("Downloader not available");

			//show error message
			this.initScene.ShowError("Downloader not available!", null);
			// On false, m_obbDownloader stays unset, so the other methods must not be called.
			return false;
		}

		//if available, init the pointer to the manager
		m_obbDownloader = GooglePlayObbDownloadManager.GetGooglePlayObbDownloader();

		//init the PublicKey first, this is important
		m_obbDownloader.PublicKey = "YOUR_GOOGLE_PLAY_LICENSE_PUBLIC_KEY";

		// The public key is set before any fetch can be started by the other methods.
		return true;
	}

	//check if we need permission for the OBB file
	public bool IsPermissionNeeded()
	{

		bool isPermissionNeeded = false;
		// A null expansion path means external storage cannot be reached, which is treated as
		// needing permission.
		string expansionFilePath = m_obbDownloader.GetExpansionFilePath();

		if (expansionFilePath == null)
		{
			//access problem
			isPermissionNeeded = true;
			Debug.Log("Permission needed, expansion file path is null.");
		}
		else
		{
			try
			{

				string mainPath = m_obbDownloader.GetMainOBBPath();  // External
																	 // Storage path which corresponds to the path at which Google Play will initially save 
																	 // the downloaded file. If this returns a non-null value then the file already exist
																	 // in which case we pick up this file. If this returns a null value, then we figure out
																	 // what the name of this file will be and request Google Play to download this file.
				if (!string.IsNullOrEmpty(mainPath))
				{
					// Opening the file, then disposing it at once, only checks that it is
					// readable. Any of the exceptions below means permission is needed.
					using (var fileStream = new FileStream(mainPath, FileMode.Open, FileAccess.Read))
					{
					} // Close and dispose.
				}
				else
				{

					//access problem
					isPermissionNeeded = true;
					Debug.Log("Permission needed, main obb path is null");
				}
			}
			catch (IOException)
			{
				Debug.Log("Permission needed, IO error when accessing main obb path");
				// Permission to access external storage is required
				isPermissionNeeded = true;
			}
			catch (System.UnauthorizedAccessException)
			{
				// Permission to read is needed
				Debug.Log("Permission needed, UnauthorizedAccess error when accessing main obb path");
				isPermissionNeeded = true;
			}
			catch (SecurityException)
			{
				// Permission to access the given storage directory is needed
				Debug.Log("Permission needed, Security error when accessing main obb path");
				isPermissionNeeded = true;
			}
		}


		return isPermissionNeeded;
	}

	/// <summary>
	/// There are two outcomes. A missing main OBB starts a fetch and the result is checked on
	/// refocus. An existing one finishes loading at once.
	/// </summary>
	public void InitDownload()
	{

		string expansionFilePath = m_obbDownloader.GetExpansionFilePath();

		if (expansionFilePath == null)
		{

			//sorry no sd
			Debug.Log("External storage is not available");

			//show error
			initScene.ShowError("External storage is not available!", OnStorageUnavailableErrorClosed);

			return;
		}

		//get the path to the main OBB
		string path = m_obbDownloader.GetMainOBBPath();
		// Null here means the file is not on storage yet.
		if (path == null)
		{

			Debug.Log("Fetch OBB");

			//this starts the whole process, it should create the OBB file eventually. callback 1
			m_obbDownloader.FetchOBB();

			//let the initScene know
			initScene.MarkAsStartedLoading();

		}
		else
		{

			//we are already done, or we have already downloaded the file, callback 2
			initScene.FullyLoaded();
		}
	}

	/// <summary>
	/// Fetches without checking for an existing main OBB. Used by the retry button.
	/// </summary>
	public void ReInitDownload()
	{

		string expansionFilePath = m_obbDownloader.GetExpansionFilePath();

		if (expansionFilePath == null)
		{

			//sorry no sd
			Debug.Log("External storage is not available");

			//show error
			initScene.ShowError("External storage is not available!", OnStorageUnavailableErrorClosed);

			return;
		}

		Debug.Log("Fetch OBB");

		//this starts the whole process, it should create the OBB file eventually. callback 1
		m_obbDownloader.FetchOBB();

		//let the initScene know
		initScene.MarkAsStartedLoading();
	}

	/// <summary>
	/// Only button id 0 retries. Any other id leaves the flow stopped on this screen.
	/// </summary>
	void OnStorageUnavailableErrorClosed(int id)
	{
		//retry in case is something tmp
		if (id == 0)
		{

			InitDownload();
		}

	}

	/// <summary>
	/// Polls once a second until the main OBB path appears, with no limit on attempts.
	/// </summary>
	IEnumerator CheckIfReadyToStart()
	{

		while (true)
		{

			yield return new WaitForSeconds(1f);

			string mainPath = m_obbDownloader.GetMainOBBPath();
			if (mainPath != null)
			{
				break;
			}

		}

		coroutineStarted = false;

		//we are done with callback 3
		initScene.FullyLoaded();

	}

	/// <summary>
	/// "Downloaded" here only means the downloader reports a non-null main OBB path.
	/// </summary>
	public bool CheckFileDownloaded()
	{

		var mainPath = m_obbDownloader.GetMainOBBPath();

		if (mainPath == null)
		{

			return false;
		}

		return true;
	}
}
