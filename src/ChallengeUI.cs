/*
 * Drives one row of a challenges list, turning a library item and a progress count into a title, a
 * progress bar with an "n/target" label and a claim button in one of three states. A negative
 * count means the reward was collected, a count at or past the target makes it claimable, and
 * anything else is in progress. Plain rows use the five-argument Init; tiered rows use the
 * six-argument Init and RefreshTier, which measure progress within the current tier. Claim hands
 * the row back to its ChallengesContent.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class ChallengeUI : MonoBehaviour
{
    public TextMeshProUGUI Title;
    public TextMeshProUGUI ClaimBtnText;
    public Button ClaimBtn;

    public ProgressBarContinuous ProgressBar;

    private ChallengesContent challengesContent;
    private CanvasGroup canvasGroup;
    private CanvasGroup claimBtnCanvasGroup;

    /// <summary>
    /// Init may run before Unity calls Awake, since Awake is deferred while the GameObject is
    /// inactive; Init then calls Awake itself, and this flag makes the later engine call a no-op.
    /// </summary>
    private bool awoken;

    /// <summary>
    /// Progress as passed to Init or RefreshTier; a negative value marks the reward as collected,
    /// which is what CheckIfCollected reads.
    /// </summary>
    private int count;
    /// <summary>
    /// Index into WeaponLibrary.Instance whose weapon name replaces "YYY" in the title; a negative
    /// value means no substitution.
    /// </summary>
    private int parameter;

    /// <summary>
    /// Stays -1 for plain rows, which makes MarkAsCompleted show item.Reward rather than an entry
    /// of item.Rewards.
    /// </summary>
    private int tier = -1;
    public int Tier { get { return tier; } set { tier = value; } }

    private bool daily;
    public bool Daily { get { return daily; } set { daily = value; } }

    private int id;
    public int Id
    {
        get
        {
            return id;
        }
    }

    /// <summary>
    /// 1 when claimable, -1 when collected or when there is no item, otherwise the fraction of the
    /// target reached.
    /// </summary>
    private float percentComplete;
    public float PercentComplete
    {
        get
        {
            return percentComplete;
        }
    }

    private ChallengeLibraryItem item;
    public ChallengeLibraryItem Item { get { return item; } }

    void Awake()
    {
        if (awoken)
        {
            return;
        }

        canvasGroup = GetComponent<CanvasGroup>();
        claimBtnCanvasGroup = ClaimBtn.GetComponent<CanvasGroup>();

        awoken = true;
    }

    public void Init(ChallengesContent challengesContent, int id, ChallengeLibraryItem item, int count, int parameter)
    {
        if (!awoken)
        {
            Awake();
        }

        this.challengesContent = challengesContent;
        this.id = id;
        this.item = item;
        this.count = count;
        this.parameter = parameter;

        if (item != null)
        {
            if (parameter >= 0)
            {
                Title.text = item.Name.Replace("YYY", WeaponLibrary.Instance[parameter].Name);
            }
            else
            {
                Title.text = item.Name;
            }

            // The completed test comes before the negative one: with item.Count 10, a count of 12
            // shows "10/10" with a Claim button, while -1 shows "10/10" faded as collected.
            if (count >= item.Count)
            {
                percentComplete = 1f;
                ProgressBar.SetValue(1f);
                ProgressBar.SetLabel(item.Count + "/" + item.Count);
                MarkAsCompleted();
            }
            else if(count < 0)
            {
                percentComplete = -1f;
                ProgressBar.SetValue(1f);
                ProgressBar.SetLabel(item.Count + "/" + item.Count);
                MarkAsCollected();
            }
            else
            {
                // Here 0 <= count < item.Count, so the clamp leaves the value unchanged; count 4
                // of 10 gives 0.4 and the label "4/10".
                count = Mathf.Clamp(count, 0, item.Count);
                percentComplete = ((float)count / item.Count);
                ProgressBar.SetValue(percentComplete);
                ProgressBar.SetLabel(count + "/" + item.Count);
                MarkAsActive();
            }
        }
        else
        {
            Title.text = "None";
            percentComplete = -1f;
            MarkAsCollected();
        }
    }

    public void Init(ChallengesContent challengesContent, int id, ChallengeLibraryItem item, int count, int parameter, int tier)
    {
        if (!awoken)
        {
            Awake();
        }

        this.challengesContent = challengesContent;
        this.id = id;
        this.item = item;
        this.parameter = parameter;

        // RefreshTier stores count and tier and builds all visible state, so a tiered row can
        // later be updated without calling Init again.
        RefreshTier(count, tier);
    }

    public void RefreshTier(int count, int tier)
    {
        this.count = count;
        this.tier = tier;

        // Tiers are clamped to 0..2, so tier 3 or higher shows the last tier as full. Example:
        // Counts {5,10,20}, tier 1, count 8 gives tierCount = 8-5 = 3, shown as 3/10.
        int t = Mathf.Clamp(tier, 0, 2);
        string nextTierString = " ( Tier" + (t + 1) + ")";

        int tierCount = count;

        for (int i = 0; item != null && i < t; i++)
        {
            tierCount -= item.Counts[i];
        }

        if (item != null)
        {
            if (parameter >= 0)
            {
                // "XXX" becomes the current tier's target; with Counts {5,10,20} at tier 1 it
                // becomes 10.
                Title.text = item.Name.Replace("XXX", item.Counts[t].ToString()).Replace("YYY", WeaponLibrary.Instance[parameter].Name);
            }
            else
            {
                Title.text = item.Name.Replace("XXX", item.Counts[t].ToString());
            }

            // A collected tiered row shows the last tier's target as full whatever its tier; with
            // Counts {5,10,20} at tier 1 the label reads "20/20 ( Tier2)".
            if (count < 0)
            {
                percentComplete = -1f;
                ProgressBar.SetValue(1f);
                ProgressBar.SetLabel(item.Counts[2] + "/" + item.Counts[2] + nextTierString);
                MarkAsCollected();
            }
            else if (tierCount >= item.Counts[t])
            {
                // Example: Counts {5,10,20}, tier 0, count 7 gives tierCount 7 >= 5, so the label
                // reads "5/5 ( Tier1)" and the row becomes claimable.
                percentComplete = 1f;
                ProgressBar.SetValue(1f);
                ProgressBar.SetLabel(item.Counts[t] + "/" + item.Counts[t] + nextTierString);
                MarkAsCompleted();
            }
            else
            {
                tierCount = Mathf.Clamp(tierCount, 0, item.Counts[t]);
                percentComplete = ((float)tierCount / item.Counts[t]);
                ProgressBar.SetValue(percentComplete);
                ProgressBar.SetLabel(tierCount + "/" + item.Counts[t] + nextTierString);
                MarkAsActive();
            }
        }
        else
        {
            Title.text = "None";
            percentComplete = -1f;
            MarkAsCollected();
        }
    }

    public bool CheckIfCompleted()
    {
        if (daily)
        {
            // Daily rows compare against item.Count, tiered ones as RefreshTier found them (past
            // the earlier tiers' counts); tier 3 or higher means every tier is done.
            return count >= item.Count;
        }
        else
        {
            if (tier >= 3)
            {
                return false;
            }

            // percentComplete is 1 only after the completed branch ran, so a collected row (-1) or
            // one still in progress returns false.
            return percentComplete >= 1f;
        }
    }

    public bool CheckIfCollected()
    {
        // Only a negative count counts as collected; a null item sets percentComplete to -1 but
        // keeps count as it was passed in.
        return (count < 0);
    }

    public void MarkAsActive()
    {
        canvasGroup.alpha = 1f;
        ClaimBtn.interactable = false;
        ClaimBtnText.text = "<sprite=\"Icons\" name=\"Map_LocationLocked\" tint=1>";
    }

    public void MarkAsCompleted()
    {
        canvasGroup.alpha = 1f;
        ClaimBtn.interactable = true;
        ClaimBtnText.text = "Claim\n";

        // A tiered row pays Rewards at its tier, clamped to 0..2 as in RefreshTier, and a plain
        // row pays item.Reward. RewardType 0 and 1 pick the two currency icons, and any other
        // value shows XP rounded to a whole number.
        if (tier >= 0)
        {
            int t = Mathf.Clamp(tier, 0, 2);

            if (item.RewardType == 0)
            {
                ClaimBtnText.text += "<size=90%><sprite=\"Icons\" name=\"Currency_Soft\"> " + item.Rewards[t] + "</size>";
            }
            else if (item.RewardType == 1)
            {
                ClaimBtnText.text += "<size=90%><sprite=\"Icons\" name=\"Currency_Hard\"> " + item.Rewards[t] + "</size>";
            }
            else
            {
                ClaimBtnText.text += "<size=90%><sprite=\"Icons\" name=\"Currency_XP\"> " + Mathf.RoundToInt(item.Rewards[t]) + "</size>";
            }
        }
        else
        {
            if (item.RewardType == 0)
            {
                ClaimBtnText.text += "<size=90%><sprite=\"Icons\" name=\"Currency_Soft\"> " + item.Reward + "</size>";
            }
            else if (item.RewardType == 1)
            {
                ClaimBtnText.text += "<size=90%><sprite=\"Icons\" name=\"Currency_Hard\"> " + item.Reward + "</size>";
            }
            else
            {
                ClaimBtnText.text += "<size=90%><sprite=\"Icons\" name=\"Currency_XP\"> " + Mathf.RoundToInt(item.Reward) + "</size>";
            }
        }
    }

    public void MarkAsCollected()
    {
        // Fades to half opacity over 0.25 s with DOTween instead of setting alpha directly as the
        // other two states do.
        canvasGroup.DOFade(0.5f, 0.25f);
        ClaimBtn.interactable = false;
        ClaimBtnText.text = "<sprite=\"Icons\" name=\"Menu_Confirm\" tint=1>";
    }

    public void Claim()
    {
        // Passes the row itself, so ChallengesContent has its Id, Item, Tier and state.
        challengesContent.Claim(this);
    }
}
