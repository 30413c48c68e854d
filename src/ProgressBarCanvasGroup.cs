/*
 * Draws the same count bar as ProgressBar, using CanvasGroup alpha instead of colour and with no
 * highlight. The first RegularCount items get RegularAlpha and the rest get FreeAlpha, counting
 * from the right end when DirectionRight is false.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class ProgressBarCanvasGroup : MonoBehaviour
{
    public bool DirectionRight = true;
    public CanvasGroup[] Items;
    public TextMeshProUGUI[] Labels;

    [Range(0, 20)]
    public int RegularCount;

    [InspectorButton("Init")]
    public bool UpdateBtn;

    [Range(0, 1)]
    public float FreeAlpha = 0.25f;

    [Range(0, 1)]
    public float RegularAlpha = 1;

    /// <summary>
    /// Refreshes, then toggles the object off and on.
    /// </summary>
    void Init()
    {
        Refresh();

        gameObject.SetActive(false);
        gameObject.SetActive(true);
    }

    public void Refresh()
    {
        if (DirectionRight)
        {
            for (int i = 0; i < RegularCount; i++)
            {
                Items[i].alpha = RegularAlpha;
            }

            for (int i = RegularCount; i < Items.Length; i++)
            {
                Items[i].alpha = FreeAlpha;
            }
        }
        else
        {
            int max = Items.Length - 1;
            for (int i = 0; i < RegularCount; i++)
            {
                Items[max - i].alpha = RegularAlpha;
            }

            for (int i = RegularCount; i < Items.Length; i++)
            {
                Items[max - i].alpha = FreeAlpha;
            }
        }
    }

    /// <summary>
    /// The count is stored without clamping, so it must stay within 0..Items.Length for Refresh to
    /// stay inside the array.
    /// </summary>
    public void SetValues(int regular)
    {
        RegularCount = regular;
        Refresh();
    }

    public void SetLabels(string[] labels)
    {
        if (DirectionRight)
        {
            int end = Mathf.Min(Labels.Length, labels.Length);

            for (int i = 0; i < end; i++)
            {
                Labels[i].text = labels[i];
            }
        }
        else
        {
            int end = Mathf.Min(Labels.Length, labels.Length);
            // Going left, max counts from the number of labels written, not from Labels.Length. So
            // 3 labels over 5 slots fill slots 2, 1 and 0, and slots 3 and 4 keep their text.
            int max = end - 1;

            for (int i = 0; i < end; i++)
            {
                Labels[max - i].text = labels[i];
            }
        }
    }
}
