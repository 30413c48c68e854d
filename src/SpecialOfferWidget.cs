/*
 * Presents an offer panel whose content depends on a starter-pack flag. Init fills the labels,
 * portrait and discount text, then either fades the canvas group in from zero or, if the panel is
 * already shown, snaps it fully opaque. Init also clears the deactivated flag that SetTimedOut and
 * SetPurchased set. Hide and InstaHide both end in OnHidden, which disables the object.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;

public class SpecialOfferWidget : MonoBehaviour
{
    public CanvasGroup CanvasGroup;
    public Image Portrait;
    public TextMeshProUGUI NameLabel;
    public TextMeshProUGUI NameLabel2;
    public TextMeshProUGUI TimerLabel;
    public TextMeshProUGUI DiscountLabel;
    public Sprite[] PortraitSprites;

    bool starterPack;
    bool isDeactivated;

    public bool IsDeactivated { get { return isDeactivated; } }

    public void Init(bool starterPack)
    {
        this.starterPack = starterPack;

        if (starterPack)
        {
            NameLabel.text = "Starter Pack";
            NameLabel2.text = "Starter Pack";

            // PortraitSprites needs at least two entries: index 0 for the starter pack, index 1
            // otherwise.
            Portrait.sprite = PortraitSprites[0];
        }
        else
        {
            NameLabel.text = "Special Offer";
            NameLabel2.text = "Special Offer";

            Portrait.sprite = PortraitSprites[1];
        }

        // A discount of 24.6 becomes "-25%", with the minus sign enlarged through a rich-text size
        // tag.
        DiscountLabel.text = "<size=140%>-</size>" + Mathf.RoundToInt(Player.Instance.SpecialOfferDiscount) + "%";

        if (!base.gameObject.activeInHierarchy)
        {
            TimerLabel.text = string.Empty;
            CanvasGroup.alpha = 0;

            base.gameObject.SetActive(true);

            CanvasGroup.DOFade(1, 0.25f);
        }
        else
        {
            // Killing the fade stops a pending Hide from finishing and disabling the panel that is
            // being shown again.
            CanvasGroup.DOKill();
            CanvasGroup.alpha = 1;
        }

        isDeactivated = false;
    }

    public void SetTimedOut()
    {
        TimerLabel.text = "Expired";
        isDeactivated = true;
    }

    public void SetPurchased()
    {
        TimerLabel.text = "Purchased";
        isDeactivated = true;
    }

    public void Hide()
    {
        CanvasGroup.DOFade(0, 0.25f).OnComplete(OnHidden);
    }

    public void InstaHide()
    {
        CanvasGroup.alpha = 0;
        OnHidden();
    }

    void OnHidden()
    {
        base.gameObject.SetActive(false);
    }

    public void UpdateTimer(string value)
    {
        TimerLabel.text = value;
    }
}
