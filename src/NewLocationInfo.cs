/*
 * Explains what the player must still do to open the next locked location. Init picks one of three
 * layouts: final extraction point, capped location, or ordinary locked location. Each layout sets
 * the portrait sprite, its alpha, the texts and the panel height. Init then fills two goals:
 * missions done in the reached area against MissionsToComplete, and XP progress between the
 * previous and current area requirements, before fading in. Hide runs the hide callback at once
 * and deactivates the panel after the fade. Refresh only forwards to the refreshParent action
 * given to Init.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NewLocationInfo : MonoBehaviour
{
    public Image Portrait;
    public TextMeshProUGUI TitleLabel;
    public TextMeshProUGUI DescriptionLabel;

    public TextMeshProUGUI Goal0Label;
    public ProgressBar Goal0Stat;
    public GameObject[] Goal0StatDots;
    public TextMeshProUGUI Goal1Label;
    public ProgressBarContinuous Goal1Stat;

    public Sprite[] PortraitSprites;
    private CanvasGroup canvasGroup;

    private System.Action hideCallback;
    private System.Action refreshParent;
    bool isFinalMission;

    public bool Visible { get { return this.gameObject.activeInHierarchy && this.canvasGroup.alpha >= 0; } }

    void Awake()
    {
        this.canvasGroup = this.GetComponent<CanvasGroup>();
    }

    void Update()
    {
        if (TutorialSystem.Instance.TutorialShownCritical)
            return;

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Hide();
        }
    }

    public void Init(System.Action refreshParent = null, System.Action hideCallback = null, bool isFinalMission = false, bool isCapped = false)
    {
        this.refreshParent = refreshParent;
        this.hideCallback = hideCallback;
        this.isFinalMission = isFinalMission;

        // isFinalMission is checked first, so it wins when both flags are true.
        if (isFinalMission)
        {
            // PortraitSprites needs at least two entries: index 1 is used for the final mission
            // and index 0 for every other layout.
            this.Portrait.sprite = this.PortraitSprites[1];
            UsefulStuff.SetAlpha(this.Portrait, 1);
            this.TitleLabel.text = "Extraction point is locked";
            this.DescriptionLabel.text = "To unlock the extraction point, complete the following goals:";
            // The width is kept and only the height changes; the capped layout below is 30 units
            // taller than the other two.
            this.transform.GetComponent<RectTransform>().sizeDelta = new Vector3(this.transform.GetComponent<RectTransform>().sizeDelta.x, 380);
        }
        else if (isCapped)
        {
            this.Portrait.sprite = this.PortraitSprites[0];
            UsefulStuff.SetAlpha(this.Portrait, 0.25f);
            this.TitleLabel.text = "This location is coming soon";
            this.DescriptionLabel.text = "Complete the following goals to unlock this location when it becomes available:";
            this.transform.GetComponent<RectTransform>().sizeDelta = new Vector3(this.transform.GetComponent<RectTransform>().sizeDelta.x, 410);
        }
        else
        {
            this.Portrait.sprite = this.PortraitSprites[0];
            UsefulStuff.SetAlpha(this.Portrait, 1);
            this.TitleLabel.text = "This location is locked";
            this.DescriptionLabel.text = "To unlock this location, complete the following goals:";
            this.transform.GetComponent<RectTransform>().sizeDelta = new Vector3(this.transform.GetComponent<RectTransform>().sizeDelta.x, 380);
        }

        int nextLocationId = Player.Instance.ReachedAreaId;

        int locationProgressGoal = MissionContent.MissionsToComplete;
        // The area level is clamped to 0..goal; for example, goal 5 and area level 7 give 5.
        int curLocationProgress = Mathf.Clamp(Player.Instance.GetAreaLevel(nextLocationId), 0, locationProgressGoal);

        int goalsCount = this.Goal0StatDots.Length;
        // Only the first locationProgressGoal dots are shown; for example, 8 dots with a goal of 5
        // show dots 0-4 and hide dots 5-7.
        for (int i = 0; i < goalsCount; i++)
        {
            if (i < locationProgressGoal)
            {
                this.Goal0StatDots[i].SetActive(true);
            }
            else
            {
                this.Goal0StatDots[i].SetActive(false);
            }
        }

        this.Goal0Stat.SetValues(curLocationProgress);

        // This is the same ReachedAreaId as nextLocationId; the XP span runs from its previous id
        // to it.
        int curLocationId = Player.Instance.ReachedAreaId;
        int prevLocationId = curLocationId - 1;

        float xp = Player.Instance.CurXP;
        float xpRequirement1 = Player.Instance.GetXPRequirementForLevel(curLocationId);
        float xpRequirement0 = Player.Instance.GetXPRequirementForLevel(prevLocationId);

        // For example, requirements 1000 and 1500 with 1200 XP give 200/500 = 0.4 and the label
        // "200/500"; 900 XP clamps to 0 and gives "0/500".
        this.Goal1Stat.SetValue(Mathf.Clamp(xp - xpRequirement0, 0, xpRequirement1 - xpRequirement0) / (xpRequirement1 - xpRequirement0));
        this.Goal1Stat.SetLabel(Mathf.RoundToInt(Mathf.Clamp(xp - xpRequirement0, 0, xpRequirement1 - xpRequirement0)) + "/" + Mathf.RoundToInt(xpRequirement1 - xpRequirement0));

        this.Show();
    }

    public void Refresh()
    {
        if (this.refreshParent != null)
            this.refreshParent();
    }

    public void Show()
    {
        this.gameObject.SetActive(true);
        this.canvasGroup.alpha = 0;
        this.canvasGroup.DOFade(1, 0.25f);
        AudioManager.Instance.SetMusicEffect(true);
    }

    void QuickHide()
    {
        this.Hide();
    }

    public void Hide(bool instant = false)
    {
        if (instant)
            this.gameObject.SetActive(false);
        else
        {
            // The panel stays active until the 0.25 s fade completes.
            this.canvasGroup.DOFade(0, 0.25f).OnComplete(this.OnHidden);
            AudioManager.Instance.PlayClickSound();
        }
        AudioManager.Instance.SetMusicEffect(false);

        // The callback runs when Hide is called, not when the fade-out finishes.
        if (this.hideCallback != null)
            this.hideCallback();
    }
    void OnHidden()
    {
        this.gameObject.SetActive(false);
    }
}
