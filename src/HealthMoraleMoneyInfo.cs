/*
 * A popup that shows at most one of five panels, chosen by a content id: life, level with XP
 * progress, soft currency, hard currency or premium currency. InitInfo stores the id, Refresh
 * hides every panel and fills only the chosen one from Player.Instance, and Show fades the popup
 * in. A panel whose object is unassigned is skipped, so its id shows nothing. The soft and premium
 * buy buttons appear only in the ShowHardCurrency tutorial state, and they switch BaseScreen to
 * its Shop tab. Escape closes the popup unless a critical tutorial is showing.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class HealthMoraleMoneyInfo : MonoBehaviour
{
    public TextMeshProUGUI LifeLabel;

    public TextMeshProUGUI LevelLabel;
    public ProgressBarContinuous LevelBar;

    public TextMeshProUGUI SoftCurrencyLabel;
    public TextMeshProUGUI HardCurrencyLabel;
    public TextMeshProUGUI PremiumCurrencyLabel;

    public GameObject Life;
    public GameObject Level;
    public GameObject SoftCurrency;
    public GameObject HardCurrency;
    public GameObject PremiumCurrency;

    public GameObject BuySoftCurrencyBtn;
    public GameObject BuyPremiumCurrencyBtn;

    public BaseScreen BaseScreen;

    CanvasGroup canvasGroup;
    /// <summary>
    /// 0 is life, 1 level, 2 soft, 3 hard and 4 premium; any other value leaves every panel hidden.
    /// </summary>
    int contentId;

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

    public void InitInfo(int id)
    {
        this.contentId = id;
        this.Refresh();

        this.Show();
    }

    public void Refresh()
    {
        // Everything is hidden first, so switching the id never leaves the previous panel visible.
        if (this.Life != null)
            this.Life.SetActive(false);
        if (this.Level != null)
            this.Level.SetActive(false);
        if (this.SoftCurrency != null)
            this.SoftCurrency.SetActive(false);
        if (this.HardCurrency != null)
            this.HardCurrency.SetActive(false);
        if (this.PremiumCurrency != null)
            this.PremiumCurrency.SetActive(false);

        switch (contentId)
        {
            case 0:
                {
                    // This break leaves the switch, so a missing panel object just leaves nothing
                    // shown.
                    if (this.Life == null)
                        break;
                    this.Life.SetActive(true);
                    this.LifeLabel.text = Player.Instance.LifeString;
                }
                break;
            case 1:
                {
                    if (this.Level == null)
                        break;
                    this.Level.SetActive(true);
                    this.LevelLabel.text = Player.Instance.CurLevel.ToString();
                    if (this.LevelBar != null)
                    {
                        // Past MaxAreaId there is no next span to fill, so the bar is shown full
                        // instead.
                        if (Player.Instance.CurLevel <= Player.Instance.MaxAreaId)
                        {
                            float curXp = Player.Instance.CurXP;
                            float nextXp = Player.Instance.GetNextXPRequirement(0);
                            float prevXp = Player.Instance.GetNextXPRequirement(-1);

                            // For example, prevXp 100, nextXp 300 and curXp 175 give
                            // (175-100)/(300-100) = 0.375 and the label "75/200"; Clamp01 keeps
                            // the bar within 0..1 when XP lies outside the span.
                            this.LevelBar.SetValue(Mathf.Clamp01((curXp - prevXp) / (nextXp - prevXp)));
                            this.LevelBar.SetLabel(Mathf.RoundToInt(Mathf.Clamp(curXp - prevXp, 0, nextXp - prevXp)) + "/" + Mathf.RoundToInt(nextXp - prevXp));
                        }
                        else
                        {
                            this.LevelBar.SetValue(1);
                            this.LevelBar.SetLabel("FULL");
                        }
                    }
                }
                break;
            case 2:
                {
                    if (this.SoftCurrency == null)
                        break;
                    this.SoftCurrency.SetActive(true);
                    this.SoftCurrencyLabel.text = Player.Instance.SoftCurrency.ToString();

                    // The buy button is shown only in this tutorial state; in any other state it
                    // is hidden.
                    this.BuySoftCurrencyBtn.SetActive(Player.Instance.TutorialTabState == GameTutorialTabState.ShowHardCurrency);
                }
                break;
            case 3:
                {
                    if (this.HardCurrency == null)
                        break;
                    this.HardCurrency.SetActive(true);
                    this.HardCurrencyLabel.text = Player.Instance.HardCurrency.ToString();
                }
                break;
            case 4:
                {
                    if (this.PremiumCurrency == null)
                        break;
                    this.PremiumCurrency.SetActive(true);
                    this.PremiumCurrencyLabel.text = Player.Instance.PremiumCurrency.ToString();
                    this.BuyPremiumCurrencyBtn.SetActive(Player.Instance.TutorialTabState == GameTutorialTabState.ShowHardCurrency);
                }
                break;
        }
    }

    public void BuySoftCurrency()
    {
        // Both buy methods open the Shop tab and differ only in the second argument they pass.
        this.BaseScreen.OnTabBtn(BaseScreenTabs.Shop, 3);
    }

    public void BuyPremiumCurrency()
    {
        this.BaseScreen.OnTabBtn(BaseScreenTabs.Shop, 4);
    }

    public void Show()
    {
        this.gameObject.SetActive(true);
        // If activation did not run Awake, for example because a parent is inactive, the component
        // is cached here.
        if (this.canvasGroup == null)
            Awake();
        // Killing a running fade-out stops its OnComplete from deactivating the popup right after
        // it has been reopened.
        this.canvasGroup.DOKill();
        this.canvasGroup.alpha = 0;
        this.canvasGroup.DOFade(1, 0.25f);
        AudioManager.Instance.SetMusicEffect(true);
    }

    public void Hide(bool instant = false)
    {
        if (instant)
            this.gameObject.SetActive(false);
        else
        {
            this.canvasGroup.DOFade(0, 0.25f).OnComplete(this.OnHidden);
            AudioManager.Instance.PlayClickSound();
        }
        AudioManager.Instance.SetMusicEffect(false);
    }
    void OnHidden()
    {
        this.gameObject.SetActive(false);
    }
}
