/*
 * Colours a row of Image items as a count bar. The first RegularCount items take RegularColor and
 * the rest take FreeColor, counting from the right end when DirectionRight is false. An optional
 * HighlightItem is moved onto the first free item and fades in and out there. Refresh restarts
 * that fade only when the highlight moves, and OnDisable and OnEnable stop and restart it with the
 * object. SetValues is the clamped way to change the count.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class ProgressBar : MonoBehaviour
{
    public bool DirectionRight = true;
    public Image[] Items;
    public TextMeshProUGUI[] Labels;
    public Image HighlightItem;
    public Color FreeColor, RegularColor;

    [Range(0, 20)]
    public int RegularCount;

    [InspectorButton("Init")]
    public bool UpdateBtn;

    /// <summary>
    /// The running fade. It is killed before each restart and on disable, so only one fade drives
    /// HighlightItem.
    /// </summary>
    Tween highlightTween;
    Color highlightStartColor;

    /// <summary>
    /// Item index that held the highlight after the last Refresh, or -1 for none. Refresh compares
    /// against it so an unmoved highlight keeps its fade running.
    /// </summary>
    int highlightId = -1;

    /// <summary>
    /// Refreshes, then toggles the object off and on so OnDisable and OnEnable restart the
    /// highlight fade.
    /// </summary>
    void Init()
    {
        Refresh();

        gameObject.SetActive(false);
        gameObject.SetActive(true);
    }

    void Awake()
    {
        if (HighlightItem != null)
        {
            // Captures the full-opacity colour that the fade starts from and that every stop
            // resets to.
            highlightStartColor = HighlightItem.color;
        }
    }

    void OnEnable()
    {
        // Restarts the fade after re-enabling, since OnDisable killed it. With no highlight slot
        // (-1), nothing runs.
        if (HighlightItem != null && highlightId >= 0)
        {
            if (highlightTween != null)
            {
                highlightTween.Kill();
            }
            HighlightItem.color = highlightStartColor;
            highlightTween = HighlightItem.DOFade(0f, 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
        }
    }

    void OnDisable()
    {
        if (HighlightItem != null && highlightTween != null)
        {
            highlightTween.Kill();
            HighlightItem.color = highlightStartColor;
        }
    }

    /// <summary>
    /// hId ends on the first free item. With 6 items and RegularCount 2, it is 2 going right and 5
    /// - 2 = 3 going left. When every item is regular, the free loops never run and hId stays -1,
    /// which hides the highlight. A RegularCount above Items.Length would index past the array, so
    /// SetValues clamps it.
    /// </summary>
    public void Refresh()
    {
        int hId = -1;

        if (DirectionRight)
        {
            for (int i = 0; i < RegularCount; i++)
            {
                Items[i].color = RegularColor;
            }

            for (int i = RegularCount; i < Items.Length; i++)
            {
                Items[i].color = FreeColor;
                if (i == RegularCount)
                {
                    hId = i;
                }
            }
        }
        else
        {
            int max = Items.Length - 1;
            for (int i = 0; i < RegularCount; i++)
            {
                Items[max - i].color = RegularColor;
            }

            for (int i = RegularCount; i < Items.Length; i++)
            {
                Items[max - i].color = FreeColor;
                if (i == RegularCount)
                {
                    hId = max - i;
                }
            }
        }


        if (HighlightItem != null)
        {
            if (hId >= 0 && highlightId != hId) // Different from before
            {
                HighlightItem.gameObject.SetActive(true);

                // Parents the highlight to the item and zeroes its anchored position so it sits on
                // that item.
                HighlightItem.transform.SetParent(Items[hId].transform);
                HighlightItem.rectTransform.anchoredPosition = Vector2.zero;

                if (highlightTween != null)
                {
                    highlightTween.Kill();
                }

                HighlightItem.color = highlightStartColor;
                highlightTween = HighlightItem.DOFade(0f, 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
            }
            else if (hId < 0) // No highlight available
            {
                if (highlightTween != null)
                {
                    highlightTween.Kill();
                }
                HighlightItem.gameObject.SetActive(false);
            }

            highlightId = hId;
        }
    }

    /// <summary>
    /// Kills the fade and forgets the slot, so the next Refresh restarts it even at the same item.
    /// The colour stays wherever the fade left it.
    /// </summary>
    public void StopHighlight()
    {
        if (HighlightItem != null)
        {
            if (highlightTween != null) { highlightTween.Kill(); }
            highlightId = -1;
        }
    }

    public void SetValues(int regular)
    {
        RegularCount = Mathf.Clamp(regular, 0, Items.Length);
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
            // Label i goes to slot max - i, as the items do, so with 3 labels and 5 slots the
            // labels fill slots 4, 3, 2.
            int max = Labels.Length - 1;

            for (int i = 0; i < end; i++)
            {
                Labels[max - i].text = labels[i];
            }
        }
    }
}
