/*
 * Fills a bar by moving its right anchor. Value sets anchorMax.x to a 0..1 fraction, so the bar
 * spans that share of its parent's width.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class ProgressBarContinuous : MonoBehaviour
{
    public RectTransform Bar;
    public TextMeshProUGUI Label;
    Vector2 maxSize;

    /// <summary>
    /// Nothing calls Refresh until a value is set, so the bar keeps its scene layout until then.
    /// </summary>
    float curValue = 0.001f;
    public float Value { get { return curValue; } set { SetValue(value); } }

    void Awake()
    {

    }

    public void Refresh()
    {
        Vector2 anchorMax = Bar.anchorMax;
        anchorMax.x = curValue;
        Bar.anchorMax = anchorMax;
    }

    public void SetValue(float value)
    {
        // Clamps to 0..1, so 1.4 draws a full bar and -0.2 an empty one.
        curValue = Mathf.Clamp01(value);
        Refresh();
    }

    public float GetValues()
    {
        return curValue;
    }

    public void SetLabel(string label)
    {
        Label.text = label;
    }
}
