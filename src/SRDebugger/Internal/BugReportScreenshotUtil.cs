using System.Collections;
using UnityEngine;

namespace SRDebugger.Internal
{
    public class BugReportScreenshotUtil
    {
        /// <summary>
        /// Last screenshot that was taken.
        /// </summary>
        public static byte[] ScreenshotData;

        /// <summary>
        /// (Co-routine) Take a screenshot at the end of the frame,
        /// and store it in ScreenshotData. ScreenshotData is null until the co-routine
        /// has completed
        /// </summary>
        public static IEnumerator ScreenshotCaptureCo()
        {
            // Only a warning; the old data is still replaced below.
            if (ScreenshotData != null)
            {
                Debug.LogWarning("[SRDebugger] Warning, overriding existing screenshot data.");
            }

            // ReadPixels must run after the frame has finished rendering, or it reads an
            // incomplete image.
            yield return new WaitForEndOfFrame();

            // Get the screenshot
            Texture2D tex = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            tex.Apply();

            // A previous capture stays readable until this assignment replaces it.
            ScreenshotData = tex.EncodeToPNG();

            // Free the texture.
            Object.Destroy(tex);
        }
    }
}
