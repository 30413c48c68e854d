// Stand-in for the Google Play OBB Downloader plugin: the device's storage is under Application.persistentDataPath; by default the main OBB file is there.
using System.IO;
using UnityEngine;

public interface IGooglePlayObbDownloader
{
    string PublicKey { get; set; }
    void FetchOBB();
    string GetExpansionFilePath();
    string GetMainOBBPath();
}

public class GooglePlayObbDownloadManager
{
    // Knobs a test or the host sets (cleared at StandIn.Engine.Reset).
    internal static bool DownloaderAvailable = true;
    // External storage mounted: when false GetExpansionFilePath (and GetMainOBBPath) return null.
    internal static bool StorageAvailable = true;
    // The main OBB file is on storage: GetMainOBBPath writes it (empty) if missing and returns its path; when false it returns null.
    // As on the device, the file cannot be seen (null) while the storage read permission is not granted (AndroidPermissionsManager).
    internal static bool ObbPresent = true;
    // FetchOBB "downloads" the file (sets ObbPresent, when the fetch ends) when true.
    internal static bool FetchDelivers = true;
    // How many times the game asked for a fetch.
    internal static int FetchCount;

    private const string ReadStoragePermission = "android.permission.READ_EXTERNAL_STORAGE";

    private static StandInObbDownloader downloader;

    static GooglePlayObbDownloadManager()
    {
        StandIn.Engine.Resetting += delegate
        {
            DownloaderAvailable = true;
            StorageAvailable = true;
            ObbPresent = true;
            FetchDelivers = true;
            FetchCount = 0;
            downloader = null;
        };
    }

    public static bool IsDownloaderAvailable()
    {
        return DownloaderAvailable;
    }

    public static IGooglePlayObbDownloader GetGooglePlayObbDownloader()
    {
        if (!DownloaderAvailable)
            return null;
        if (downloader == null)
            downloader = new StandInObbDownloader();
        return downloader;
    }

    private class StandInObbDownloader : IGooglePlayObbDownloader
    {
        public string PublicKey { get; set; }

        public void FetchOBB()
        {
            FetchCount++;
            Debug.Log("GooglePlayObbDownloader: FetchOBB");
            // The downloader comes to the front: the app loses focus, and gets it back when the fetch ends.
            StandIn.Engine.Pause(true);
            SdkLater.Run(1, delegate
            {
                if (FetchDelivers)
                    ObbPresent = true;
                StandIn.Engine.Pause(false);
            });
        }

        public string GetExpansionFilePath()
        {
            if (!StorageAvailable)
                return null;
            return Path.Combine(Application.persistentDataPath, "Android", "obb", Application.identifier);
        }

        public string GetMainOBBPath()
        {
            string dir = GetExpansionFilePath();
            if (dir == null)
                return null;
            string path = Path.Combine(dir, "main.1." + Application.identifier + ".obb");
            if (!ObbPresent)
            {
                if (File.Exists(path))
                    File.Delete(path);
                return null;
            }
            if (!AndroidPermissionsManager.IsPermissionGranted(ReadStoragePermission))
                return null;
            if (!File.Exists(path))
            {
                Directory.CreateDirectory(dir);
                File.WriteAllBytes(path, new byte[0]);
            }
            return path;
        }
    }
}
