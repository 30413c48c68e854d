/*
 * Holds one persistent GameManager with the run flags: paused, in progress, level completed,
 * moving and returning after a mission. StartGame resets these flags. CompleteLevel or FailLevel
 * ends the run once, updates Player, and a coroutine switches the UI to the mission-completed
 * state one second later. QuitLevel cancels that pending switch and clears the level's references.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
    static GameManager instance;

    /// <summary>
    /// AddComponent runs Awake at once, and Awake sees no instance yet. So a lazily created manager
    /// also gets DontDestroyOnLoad and assigns itself.
    /// </summary>
    public static GameManager Instance {
        get {
            if (instance == null)
            {
                GameObject gameObject = new GameObject("GameManager");

                instance = gameObject.AddComponent<GameManager>();
            }

            return instance;
        }
    }

    bool isPaused;
    bool isLevelCompleted;

    bool isGameInProgress = true;
    public bool IsGameInProgress { get { return isGameInProgress; } }

public bool IsPaused {
        get { return isPaused; }
    }

    public bool IsLevelCompleted
    {
        get { return isLevelCompleted; }
    }

    bool isGameMoving = true;
    public bool IsGameMoving
    {
        set { isGameMoving = value; }
        get { return isGameMoving; }
    }

    bool isReturningAfterMission;

    public bool IsReturningAfterMission
    {
        set { isReturningAfterMission = value; }
        get { return isReturningAfterMission; }
    }

    private void Awake()
    {
        if (instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            DontDestroyOnLoad(gameObject);
            instance = this;
        }
    }

    public void Pause()
    {
        isPaused = true;
    }

    public void Resume()
    {
        isPaused = false;
    }

    public void StartGame()
    {
        // Stops a pending win or fail coroutine from an earlier run before the flags are reset.
        StopAllCoroutines();

        isPaused = false;
        isGameInProgress = true;
        isLevelCompleted = false;
        isGameMoving = true;
        isReturningAfterMission = false;
    }

    public void CompleteLevel()
    {
        // The in-progress guard lets only one of CompleteLevel or FailLevel act per run. A repeat
        // call, or a failure after a win, does nothing until StartGame sets the flag again.
        if (IsGameInProgress)
        {
            isGameInProgress = false;

            Player.Instance.IncreaseDay(true);
            Player.Instance.IncreaseMissionProgress();
            Player.Instance.SelectedAreaId = -1;

			isLevelCompleted = true;

            isReturningAfterMission = true;

			StartCoroutine(CompleteLevelAfterTimer(1));
            AudioManager.Instance.PlayMissionCompleted();
        }
    }

    /// <summary>
    /// WaitForSeconds counts scaled time, so a slowed Time.timeScale from SetTimeSlow lengthens
    /// this delay. The GameScreen check skips GameEnded when another screen is current.
    /// </summary>
    System.Collections.IEnumerator CompleteLevelAfterTimer(float time)
    {
        yield return new WaitForSeconds(time);

        GameScreen gs = UISystem.Instance.CurScreen as GameScreen;
        if (gs != null) gs.GameEnded();

        UISystem.Instance.SwitchTo((int)UIState.MissionCompleted);
    }

    public void FailLevel()
    {
        if (IsGameInProgress)
        {
            isGameInProgress = false;

            Player.Instance.IncreaseDay(false);
            Player.Instance.MissionFail();

            Player.Instance.SelectedAreaId = -1;
            Player.Instance.DefenseFailed = true;
            isReturningAfterMission = true;

            StartCoroutine(FailLevelAfterTimer(1));
        }
    }

    System.Collections.IEnumerator FailLevelAfterTimer(float time)
    {
        yield return new WaitForSeconds(time);

        GameScreen gs = UISystem.Instance.CurScreen as GameScreen;
        if (gs != null) gs.GameEnded();

        // The fail sound waits for the delay, while the win sound plays at once. Both paths then
        // open the same MissionCompleted state.
        AudioManager.Instance.PlayMissionFailed();
        UISystem.Instance.SwitchTo((int)UIState.MissionCompleted);
    }

    public void QuitLevel()
    {
        // Cancels a pending win or fail screen, as StartGame does, so it can't switch the UI after
        // the level is left.
        StopAllCoroutines();

        isGameInProgress = false;
        Player.Instance.SelectedAreaId = -1;

        Player.Instance.EnemyManager2D = null;
    }

    public void Quit()
    {
        Application.Quit();
    }
}
