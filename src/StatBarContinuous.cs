/*
 * Draws a continuous bar from four RectTransforms placed side by side through their anchors: a
 * regular part, an upgrade back bar with a fore bar over it, and a free remainder. Refresh
 * positions them from RegularValue, UpgradeSpan and UpgradeValue, read as fractions of the parent
 * width. SetValues clamps two of these values and then calls Refresh. Init, named by the
 * InspectorButton attribute on UpdateBtn, also applies the four colors before refreshing.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class StatBarContinuous : MonoBehaviour
{
    public TextMeshProUGUI Label;

    public RectTransform RegularBar;
    public RectTransform UpgradeBarBack;
    public RectTransform UpgradeBarFore;
    public RectTransform FreeBar;

    public Color RegularColor;
    public Color UpgradeableColor;
    public Color UpgradedColor;
    public Color FreeColor;

    public bool UpgradesComeFirst;
    public bool HighlightLastUpgrade;

    public float RegularValue;
    public float UpgradeSpan;
    public float UpgradeValue;

    bool awoken;

    Image regularBarImage;
    Image upgradeBarBackImage;
    Image upgradeBarForeImage;
    Image freeBarImage;

    [InspectorButton("Init")]
    public bool UpdateBtn;

    void Awake()
    {
        regularBarImage = RegularBar.GetComponent<Image>();
        upgradeBarBackImage = UpgradeBarBack.GetComponent<Image>();
        upgradeBarForeImage = UpgradeBarFore.GetComponent<Image>();
        freeBarImage = FreeBar.GetComponent<Image>();

        awoken = true;
    }

    void Init()
    {
        RegularBar.GetComponent<Image>().color = RegularColor;
        UpgradeBarBack.GetComponent<Image>().color = UpgradeableColor;
        UpgradeBarFore.GetComponent<Image>().color = UpgradedColor;
        FreeBar.GetComponent<Image>().color = FreeColor;

        // Turning each bar off and on again runs its OnDisable and OnEnable callbacks once more.
        RegularBar.gameObject.SetActive(false);
        RegularBar.gameObject.SetActive(true);

        UpgradeBarBack.gameObject.SetActive(false);
        UpgradeBarBack.gameObject.SetActive(true);

        UpgradeBarFore.gameObject.SetActive(false);
        UpgradeBarFore.gameObject.SetActive(true);

        FreeBar.gameObject.SetActive(false);
        FreeBar.gameObject.SetActive(true);

        Refresh();
    }

    public void Refresh()
    {
        if (!awoken)
            Awake();

        // Each rect gets x anchors at bar fractions and y anchors from 0 to 1, and zero
        // anchoredPosition and sizeDelta then make it fill that range exactly. Example:
        // RegularValue 0.4, UpgradeSpan 0.3 and UpgradeValue 0.1 give regular 0-0.4, upgrade back
        // 0.4-0.7, upgrade fore 0.4-0.5 and free 0.7-1.
        var anchor = RegularBar.anchorMin;
        anchor.x = 0f;
        anchor.y = 0f;
        RegularBar.anchorMin = anchor;
        anchor.x = RegularValue;
        anchor.y = 1f;
        RegularBar.anchorMax = anchor;

        RegularBar.anchoredPosition = Vector2.zero;
        RegularBar.sizeDelta = Vector2.zero;

        anchor.x = RegularValue;
        anchor.y = 0f;
        UpgradeBarBack.anchorMin = anchor;
        UpgradeBarFore.anchorMin = anchor;
        anchor.x = RegularValue + UpgradeSpan;
        anchor.y = 1f;
        UpgradeBarBack.anchorMax = anchor;
        anchor.x = RegularValue + UpgradeValue;
        anchor.y = 1f;
        // The fore bar starts where the back bar does, so UpgradeValue is measured from
        // RegularValue rather than from 0.
        UpgradeBarFore.anchorMax = anchor;

        UpgradeBarBack.anchoredPosition = Vector2.zero;
        UpgradeBarBack.sizeDelta = Vector2.zero;

        UpgradeBarFore.anchoredPosition = Vector2.zero;
        UpgradeBarFore.sizeDelta = Vector2.zero;

        anchor.x = RegularValue + UpgradeSpan;
        anchor.y = 0f;
        FreeBar.anchorMin = anchor;
        anchor.x = 1f;
        anchor.y = 1f;
        FreeBar.anchorMax = anchor;

        FreeBar.anchoredPosition = Vector2.zero;
        FreeBar.sizeDelta = Vector2.zero;
    }

    public void SetValues(float regularValue, float upgradeValue)
    {
        // Each value is clamped to 0-1 separately; UpgradeSpan is left as it was set.
        RegularValue = Mathf.Clamp01(regularValue);
        UpgradeValue = Mathf.Clamp01(upgradeValue);

        Refresh();
    }

    public void SetLabel(string label)
    {
        Label.text = label;
    }
}
