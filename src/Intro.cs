/*
 * After a one-second wait, picks the menu's starting screen, loads the menu and adds a crates
 * scene on top of it. With no missions played yet, or with a stored cloud-save token, the override
 * is reset to zero.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Intro : MonoBehaviour
{
    private void Start()
    {
        StartCoroutine(OnTimer(1.0f));
    }

    private IEnumerator OnTimer(float time)
    {
        yield return new WaitForSeconds(time);

        int totalMissionsPlayed = PlayerPrefs.GetInt("totalMissionsPlayed", 0);
        string facebookToken = PlayerPrefs.GetString("facebookToken", string.Empty);
        bool isLoggedIntoCloudSave = !string.IsNullOrEmpty(facebookToken);
        if (totalMissionsPlayed == 0 || isLoggedIntoCloudSave)
        {
            UISystem.StartingScreenOverride = 0;
        }

        SceneManager.LoadScene("Menu");
        CrateUnlockScreen.CrateCount += 1;

        // CrateCount is incremented first, so a new count of 1 loads CratesDay and a count of 2
        // loads CratesNight.
        bool isNightTime = CrateUnlockScreen.CrateCount % 2 == 0 ? true : false;
        SceneManager.LoadScene(isNightTime ? "CratesNight" : "CratesDay", LoadSceneMode.Additive);
    }
}
