/*
 * Shows the player's life, level, XP progress and three currencies as TextMeshPro labels with
 * sprite-icon prefixes, and flashes a fading, growing highlight when a value changes. Start
 * subscribes to Player.Instance change callbacks only for labels that are assigned, hides every
 * highlight, picks sprite tags by GameScreen, then calls Refresh. OnDestroy unsubscribes under the
 * same null checks. Each handler rebuilds its label from Player.Instance and uses its int argument
 * only for the highlight. Refresh redraws every label without animation.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StatsBar : MonoBehaviour
{
    public TextMeshProUGUI LifeLabel;
    public TextMeshProUGUI LevelLabel;
    public ProgressBarContinuous LevelBar;
    public TextMeshProUGUI SoftCurrencyLabel;
    public TextMeshProUGUI HardCurrencyLabel;
    public TextMeshProUGUI PremiumCurrencyLabel;

    /// <summary>
    /// When set, the soft and hard currency icons use the "W" sprite names; life and premium use
    /// the same sprites either way.
    /// </summary>
    public bool GameScreen;


    [Space(10)]
    public HealthMoraleMoneyInfo HealthMoraleMoneyInfo;
    [Space(10)]
    public TextMeshProUGUI LifeHighlight;
    public TextMeshProUGUI LevelHighlight;
    public TextMeshProUGUI LevelBarHighlight;
    public TextMeshProUGUI SoftCurrencyHighlight;
    public TextMeshProUGUI HardCurrencyHighlight;

    public TextMeshProUGUI PremiumCurrencyHighlight;



    /// <summary>
    /// Tags prepended to label text, assigned in Start; before Start they are null, which string
    /// concatenation treats as empty.
    /// </summary>
    private string lifeSprite;
    private string levelSprite;
    private string softCurrencySprite; 
    private string hardCurrencySprite;
    private string premiumCurrencySprite;

    void Start()
    {
        if (LifeLabel != null)
        {
            Player.Instance.OnLifeChangedCallback += UpdateLifeLabel;
        }
        if (LevelLabel != null)
        {
            Player.Instance.OnLevelChangedCallback += UpdateLevelLabel;
        }
        if (SoftCurrencyLabel != null)
        {
            Player.Instance.OnSoftCurrencyChangedCallback += UpdateSoftCurrencyLabel;
        }
        if (HardCurrencyLabel != null)
        {
            Player.Instance.OnHardCurrencyChangedCallback += UpdateHardCurrencyLabel;
        }
        if (PremiumCurrencyLabel != null)
        {
            Player.Instance.OnPremiumCurrencyChangedCallback += UpdatePremiumCurrencyLabel;
        }

        if (LifeHighlight != null)
        {
            // Highlights stay invisible except during a flash.
            LifeHighlight.alpha = 0f;
        }
        if (LevelHighlight != null)
        {
            LevelHighlight.alpha = 0f;
        }
        if (LevelBarHighlight != null)
        {
            LevelBarHighlight.alpha = 0f;
        }
        if (SoftCurrencyHighlight != null)
        {
            SoftCurrencyHighlight.alpha = 0f;
        }
        if (HardCurrencyHighlight != null)
        {
            HardCurrencyHighlight.alpha = 0f;
        }
        if (PremiumCurrencyHighlight != null)
        {
            PremiumCurrencyHighlight.alpha = 0f;
        }

        if(GameScreen)
        {
            lifeSprite = "<sprite=\"Icons\" name=\"Currency_Health\" tint=1> ";
            levelSprite = string.Empty;
            softCurrencySprite = "<sprite=\"Icons\" name=\"Currency_SoftW\"> ";
            hardCurrencySprite = "<sprite=\"Icons\" name=\"Currency_HardW\"> ";
            premiumCurrencySprite = "<sprite=\"Icons\" name=\"Currency_Premium\"> ";

        }
        else
        {
            lifeSprite = "<sprite=\"Icons\" name=\"Currency_Health\" tint=1> ";
            levelSprite = string.Empty;
            softCurrencySprite = "<sprite=\"Icons\" name=\"Currency_Soft\"> ";
            hardCurrencySprite = "<sprite=\"Icons\" name=\"Currency_Hard\"> ";
            premiumCurrencySprite = "<sprite=\"Icons\" name=\"Currency_Premium\"> ";
        }


        Refresh();

    }

    public void Refresh()
    {
        if (LifeLabel != null)
        {
            LifeLabel.text = lifeSprite + Player.Instance.LifeString;
        }

        if (LevelLabel != null)
        {
            LevelLabel.text = levelSprite + Player.Instance.CurLevel;
        }

        if (LevelBar != null)
        {
            // Up to MaxAreaId, the bar shows progress within the current level; past it, the bar
            // shows full with the label "FULL".
            if(Player.Instance.CurLevel <= Player.Instance.MaxAreaId)
            {
                float curXp = Player.Instance.CurXP;
                float nextXp = Player.Instance.GetNextXPRequirement();
                float prevXp = Player.Instance.GetNextXPRequirement(-1);

                // Progress is the fraction of the span between the previous and next requirement:
                // with prev 100, next 250 and cur 175, it is 75/150 = 0.5 and the label reads
                // "75/150". The clamps keep the bar in 0..1 and the numerator in 0..span.
                LevelBar.SetValue(Mathf.Clamp01((curXp - prevXp) / ((nextXp - prevXp))));
                LevelBar.SetLabel($"{Mathf.RoundToInt(Mathf.Clamp(curXp - prevXp, 0, nextXp - prevXp))}/{Mathf.RoundToInt(nextXp-prevXp)}");

            }
            else
            {
                LevelBar.SetValue(1);
                LevelBar.SetLabel("FULL");
            }
           
            
        }

        if (SoftCurrencyLabel != null)
        {
            SoftCurrencyLabel.text = softCurrencySprite + Player.Instance.SoftCurrency;
        }

        if (HardCurrencyLabel != null)
        {
            HardCurrencyLabel.text = hardCurrencySprite + Player.Instance.HardCurrency;
        }
        if (PremiumCurrencyLabel != null)
        {
            PremiumCurrencyLabel.text = premiumCurrencySprite + Player.Instance.PremiumCurrency;
        }

        if (HealthMoraleMoneyInfo != null)
        {
            // Each refresh also hides the info panel.
            HealthMoraleMoneyInfo.Hide(true);
        }

    }


    public void UpdateLifeLabel(int value)
    {
        if (LifeLabel != null)
        {
            LifeLabel.text = lifeSprite + Player.Instance.LifeString;

            // The flash is skipped while the bar is inactive in the hierarchy; the label itself
            // still updates.
            if (LifeHighlight != null && gameObject.activeInHierarchy)
            {
                // Killing the tweens on the text and its transform stops a running flash, so a
                // quick second change restarts at full alpha and scale 1 instead of stacking.
                LifeHighlight.DOKill();
                LifeHighlight.transform.DOKill();

                // A value of -3 shows "-", the icon and "3"; zero shows "+".
                LifeHighlight.text = (value < 0 ? "-" : "+") + lifeSprite + Mathf.Abs(value);

                LifeHighlight.alpha = 1;
                LifeHighlight.transform.localScale = Vector3.one;

                // Over 0.75 s the highlight fades out while growing to twice its size.
                LifeHighlight.DOFade(0, 0.75f);
                LifeHighlight.DOScale(2, 0.75f);
            }
        }
    }

    public void UpdateLevelLabel(int value)
    {
        if (LevelLabel != null)
        {
            LevelLabel.text = levelSprite + Player.Instance.CurLevel;


            // In this class, the bar is redrawn only here and in Refresh.
            if (LevelBar != null)
            {
                if (Player.Instance.CurLevel <= Player.Instance.MaxAreaId)
                {
                    float curXp = Player.Instance.CurXP;
                    float nextXp = Player.Instance.GetNextXPRequirement();
                    float prevXp = Player.Instance.GetNextXPRequirement(-1);

                    LevelBar.SetValue(Mathf.Clamp01((curXp - prevXp) / ((nextXp - prevXp))));
                    LevelBar.SetLabel($"{Mathf.RoundToInt(Mathf.Clamp(curXp - prevXp, 0, nextXp - prevXp))}/{Mathf.RoundToInt(nextXp - prevXp)}");

                    if (LevelBarHighlight != null && gameObject.activeInHierarchy)
                    {
                        LevelBarHighlight.DOKill();
                        LevelBarHighlight.transform.DOKill();


                        // Copies LevelBar.Label.text after SetLabel, so the flash shows the new
                        // progress text or "FULL".
                        LevelBarHighlight.text = LevelBar.Label.text;

                        LevelBarHighlight.alpha = 1;
                        LevelBarHighlight.transform.localScale = Vector3.one;

                        LevelBarHighlight.DOFade(0, 0.75f);
                        LevelBarHighlight.DOScale(2, 0.75f);
                    }
                }
                else
                {
                    LevelBar.SetValue(1);
                    LevelBar.SetLabel("FULL");

                    if (LevelBarHighlight != null && gameObject.activeInHierarchy)
                    {
                        LevelBarHighlight.DOKill();
                        LevelBarHighlight.transform.DOKill();

                        LevelBarHighlight.text = LevelBar.Label.text;

                        LevelBarHighlight.alpha = 1;
                        LevelBarHighlight.transform.localScale = Vector3.one;

                        LevelBarHighlight.DOFade(0, 0.75f);
                        LevelBarHighlight.DOScale(2, 0.75f);
                    }
                }


            }

            // The level number flashes only when value is at least 1; for 0 or less, the label
            // updates silently.
            if (LevelHighlight != null && gameObject.activeInHierarchy && value >= 1)
            {
                LevelHighlight.DOKill();
                LevelHighlight.transform.DOKill();

                LevelHighlight.text = LevelLabel.text;

                LevelHighlight.alpha = 1;
                LevelHighlight.transform.localScale = Vector3.one;

                LevelHighlight.DOFade(0, 0.75f);
                LevelHighlight.DOScale(2, 0.75f);
            }
        }

    }

    public void UpdateSoftCurrencyLabel(int value)
    {
        if (SoftCurrencyLabel != null)
        {
            SoftCurrencyLabel.text = softCurrencySprite + Player.Instance.SoftCurrency;

            // Unity's implicit bool check on the component, like the != null checks in the other
            // handlers.
            if (SoftCurrencyHighlight && gameObject.activeInHierarchy)
            {
                SoftCurrencyHighlight.DOKill();
                SoftCurrencyHighlight.transform.DOKill();

                SoftCurrencyHighlight.text = (value < 0 ? "-" : "+") + softCurrencySprite + Mathf.Abs(value);

                SoftCurrencyHighlight.alpha = 1;
                SoftCurrencyHighlight.transform.localScale = Vector3.one;

                SoftCurrencyHighlight.DOFade(0, 0.75f);
                SoftCurrencyHighlight.DOScale(2, 0.75f);
            }
        }
    }

    public void UpdateHardCurrencyLabel(int value)
    {
        if (HardCurrencyLabel != null)
        {
            HardCurrencyLabel.text = hardCurrencySprite + Player.Instance.HardCurrency;

            if (HardCurrencyHighlight != null && gameObject.activeInHierarchy)
            {
                HardCurrencyHighlight.DOKill();
                HardCurrencyHighlight.transform.DOKill();

                HardCurrencyHighlight.text = (value < 0 ? "-" : "+") + hardCurrencySprite + Mathf.Abs(value);

                HardCurrencyHighlight.alpha = 1;
                HardCurrencyHighlight.transform.localScale = Vector3.one;

                HardCurrencyHighlight.DOFade(0, 0.75f);
                HardCurrencyHighlight.DOScale(2, 0.75f);
            }
        }
    }

    public void UpdatePremiumCurrencyLabel(int value)
    {
        if (PremiumCurrencyLabel != null)
        {
            PremiumCurrencyLabel.text = premiumCurrencySprite + Player.Instance.PremiumCurrency;

            if (PremiumCurrencyHighlight != null && gameObject.activeInHierarchy)
            {
                PremiumCurrencyHighlight.DOKill();
                PremiumCurrencyHighlight.transform.DOKill();

                PremiumCurrencyHighlight.text = (value < 0 ? "-" : "+") + premiumCurrencySprite + Mathf.Abs(value);

                PremiumCurrencyHighlight.alpha = 1;
                PremiumCurrencyHighlight.transform.localScale = Vector3.one;

                PremiumCurrencyHighlight.DOFade(0, 0.75f);
                PremiumCurrencyHighlight.DOScale(2, 0.75f);
            }
        }
    }


    /// <summary>
    /// Forwards to the info panel and plays the click sound, only when a panel is assigned.
    /// </summary>
    public void InitInfo(int contentId)
    {
        if (HealthMoraleMoneyInfo != null)
        {
            HealthMoraleMoneyInfo.InitInfo(contentId);

            AudioManager.Instance.PlayClickSound(-1);
        }
    }

    /// <summary>
    /// Uses the same conditions as Start, so exactly the subscribed handlers are removed;
    /// Player.Instance must still exist.
    /// </summary>
    private void OnDestroy()
    {
        if (LifeLabel != null)
        {
            Player.Instance.OnLifeChangedCallback -= UpdateLifeLabel;
        }

        if (LevelLabel != null)
        {
            Player.Instance.OnLevelChangedCallback -= UpdateLevelLabel;
        }

        if (SoftCurrencyLabel != null)
        {
            Player.Instance.OnSoftCurrencyChangedCallback -= UpdateSoftCurrencyLabel;
        }

        if (HardCurrencyLabel != null)
        {
            Player.Instance.OnHardCurrencyChangedCallback -= UpdateHardCurrencyLabel;
        }

        if (PremiumCurrencyLabel != null)
        {
            Player.Instance.OnPremiumCurrencyChangedCallback -= UpdatePremiumCurrencyLabel;
        }
    }
}
