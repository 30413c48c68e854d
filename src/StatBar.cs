/*
 * Colors a row of Image items as a segmented bar with regular, upgradeable, upgraded and free
 * parts. UpgradePosition chooses the order of the parts, and the order is mirrored when
 * DirectionRight is false. The setters store counts, recompute percent as (regular + upgraded) /
 * item count and call Refresh, which repaints the items. SetPercent works the other way, turning a
 * fraction into counts without repainting. Awake and Refresh share the awoken flag so that
 * whichever runs first does the one-time setup, and SetLabels writes the separate Labels array in
 * the same direction as the items.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class StatBar : MonoBehaviour
{
    public enum UpgradeablePosition { First, AfterRegular, Last }

    public UpgradeablePosition UpgradePosition = UpgradeablePosition.AfterRegular;

    public Image[] Items;
    public TextMeshProUGUI[] Labels;
    public Color FreeColor;
    public Color RegularColor;
    public Color UpgradeableColor;
    public Color UpgradedColor;
    public Color HighlightColor;

    public bool HighlightNextRegular;
    public bool HighlightLastUpgrade;

    public float HighlightSize = 40;

    [Range(0, 20)]
    public int RegularCount;
    [Range(0, 20)]
    public int UpgradeableCount;
    [Range(0, 20)]
    public int UpgradedCount;

    public bool DirectionRight = true;

    public bool Debug;

    /// <summary>
    /// Filled only in Awake, and only when HighlightLastUpgrade is set at that point; the highlight
    /// code in Refresh reads it.
    /// </summary>
    LayoutElement[] itemLayouts;

    bool awoken;

    float percent;

    public float Percent
    {
        get { return percent; }
        set { SetPercent(value); }
    }

    void Awake()
    {
        // Refresh may call Awake before Unity does, so this guard keeps the setup from running
        // twice.
        if (awoken)
            return;

        awoken = true;

        if (HighlightLastUpgrade)
        {
            var len = Items.Length;
            itemLayouts = new LayoutElement[len];

            for (int i = 0; i < len; i++)
            {
                itemLayouts[i] = Items[i].GetComponent<LayoutElement>();
                // All layouts start disabled; Refresh enables only the highlighted one.
                itemLayouts[i].enabled = false;
            }
        }

        // Example: 10 items with 4 regular and 1 upgraded give 0.5.
        percent = (float)(RegularCount + UpgradedCount) / Items.Length;

        Refresh();
    }

    private void Start()
    {
    }

    public void Refresh()
    {
        if (!awoken)
            Awake();

        if (UpgradePosition == UpgradeablePosition.First)
        {
            if (DirectionRight)
            {
                // Here UpgradeableCount includes the upgraded slots. With 10 items, 1 upgraded, 3
                // upgradeable and 4 regular, item 0 is upgraded, items 1-2 upgradeable, 3-6
                // regular and 7-9 free.
                for (int i = 0; i < UpgradedCount; i++)
                    Items[i].color = UpgradedColor;
                for (int i = UpgradedCount; i < UpgradeableCount; i++)
                    Items[i].color = UpgradeableColor;
                for (int i = UpgradeableCount; i < UpgradeableCount + RegularCount; i++)
                    Items[i].color = RegularColor;
                for (int i = UpgradeableCount + RegularCount; i < Items.Length; i++)
                    Items[i].color = FreeColor;
            }
            else
            {
                // Same parts as above, but index i is painted on item last - i, so the bar fills
                // from the far end.
                var last = Items.Length - 1;

                for (int i = 0; i < UpgradedCount; i++)
                    Items[last - i].color = UpgradedColor;
                for (int i = UpgradedCount; i < UpgradeableCount; i++)
                    Items[last - i].color = UpgradeableColor;
                for (int i = UpgradeableCount; i < UpgradeableCount + RegularCount; i++)
                    Items[last - i].color = RegularColor;
                for (int i = UpgradeableCount + RegularCount; i < Items.Length; i++)
                    Items[last - i].color = FreeColor;
            }
        }
        else if (UpgradePosition == UpgradeablePosition.AfterRegular)
        {
            if (DirectionRight)
            {
                // Regular items come first, then the upgradeable block with its upgraded part at
                // the front. With 10 items, 4 regular, 1 upgraded and 3 upgradeable, items 0-3 are
                // regular, 4 upgraded, 5-6 upgradeable and 7-9 free.
                for (int i = 0; i < RegularCount; i++)
                    Items[i].color = RegularColor;
                for (int i = RegularCount; i < RegularCount + UpgradedCount; i++)
                    Items[i].color = UpgradedColor;
                for (int i = RegularCount + UpgradedCount; i < RegularCount + UpgradeableCount; i++)
                    Items[i].color = UpgradeableColor;
                for (int i = RegularCount + UpgradeableCount; i < Items.Length; i++)
                    Items[i].color = FreeColor;

                if (HighlightLastUpgrade)
                {
                    // The highlighted item is the end of the upgradeable block, index 6 in the
                    // example above. Its LayoutElement is enabled with minHeight HighlightSize,
                    // and every other one is disabled. With no regular or upgradeable items the
                    // index is -1 and nothing is highlighted.
                    var highlightIdon = RegularCount + UpgradeableCount - 1;
                    var len = Items.Length;
                    for (int i = 0; i < len; i++)
                    {
                        if (i != highlightIdon)
                        {
                            itemLayouts[i].enabled = false;
                        }
                        else
                        {
                            itemLayouts[i].enabled = true;
                            itemLayouts[i].minHeight = HighlightSize;
                        }
                    }    
                }
            }
            else
            {
                var last = Items.Length - 1;

                for (int i = 0; i < RegularCount; i++)
                    Items[last - i].color = RegularColor;
                for (int i = RegularCount; i < RegularCount + UpgradedCount; i++)
                    Items[last - i].color = UpgradedColor;
                for (int i = RegularCount + UpgradedCount; i < RegularCount + UpgradeableCount; i++)
                    Items[last - i].color = UpgradeableColor;
                for (int i = RegularCount + UpgradeableCount; i < Items.Length; i++)
                    Items[last - i].color = FreeColor;

                if (HighlightLastUpgrade)
                {
                    // Uses the same logical index as the right-hand case, mapped to item last - i,
                    // so index 6 of 10 lands on item 3.
                    var highlightIdon = RegularCount + UpgradeableCount - 1;
                    var len = Items.Length;
                    for (int i = 0; i < len; i++)
                    {
                        if (i != highlightIdon)
                        {
                            itemLayouts[last - i].enabled = false;
                        }
                        else
                        {
                            itemLayouts[last - i].enabled = true;
                            itemLayouts[last - i].minHeight = HighlightSize;
                        }
                    }
                }
            }
        }
        else if (UpgradePosition == UpgradeablePosition.Last)
        {
            if (DirectionRight)
            {
                // Free items sit between the regular block and the upgradeable block, which fills
                // the tail. With 10 items, 4 regular, 3 upgradeable and 1 upgraded, free is 3:
                // items 0-3 are regular, 4-6 free, 7 upgraded and 8-9 upgradeable.
                var free = Items.Length - RegularCount - UpgradeableCount;
                var nextRegularCount = free < 1 ? 0 : 1; // next highlight iterates one last 'free' item

                for (int i = 0; i < RegularCount; i++)
                    Items[i].color = RegularColor;
                for (int i = RegularCount; i < RegularCount + free; i++)
                    Items[i].color = FreeColor;
                for (int i = RegularCount + free; i < RegularCount + free + UpgradedCount; i++)
                    Items[i].color = UpgradedColor;
                for (int i = RegularCount + free + UpgradedCount; i < Items.Length; i++)
                    Items[i].color = UpgradeableColor;

                if (HighlightNextRegular)
                {
                    // Only the first free item, at index RegularCount, is highlighted, and none is
                    // when free is below 1.
                    for (int i = RegularCount; i < RegularCount + nextRegularCount; i++)
                        Items[i].color = HighlightColor;
                }
            }
            else
            {
                var free = Items.Length - RegularCount - UpgradeableCount;
                // Counted from the end, the not-yet-upgraded part comes first. In the 10-item
                // example, i 0-1 paint items 9-8 upgradeable, i 2 paints item 7 upgraded, i 3-5
                // paint items 6-4 free and i 6-9 paint items 3-0 regular.
                var newUpgradeableCount = UpgradeableCount - UpgradedCount;
                var nextRegularCount = free < 1 ? 0 : 1; // next highlight iterates one last 'free' item
                
                var last = Items.Length - 1;

                for (int i = 0; i < newUpgradeableCount; i++)
                    Items[last - i].color = UpgradeableColor;
                for (int i = newUpgradeableCount; i < UpgradeableCount; i++)
                    Items[last - i].color = UpgradedColor;
                for (int i = UpgradeableCount; i < UpgradeableCount + free; i++)
                    Items[last - i].color = FreeColor;
                for (int i = UpgradeableCount + free; i < Items.Length; i++)
                    Items[last - i].color = RegularColor;

                if (HighlightNextRegular)
                {
                    // The loop covers only i = UpgradeableCount + free - 1, the free item next to
                    // the regular block; in the example that is i 5, item 4.
                    for (int i = UpgradeableCount + free - nextRegularCount; i < UpgradeableCount + free; i++)
                        Items[last - i].color = HighlightColor;
                }
            }
        }
    }

    public void SetRegularValue(int regular)
    {
        RegularCount = regular;

        percent = (float)(RegularCount + UpgradedCount) / Items.Length;

        Refresh();
    }

    public void SetValues(int regular, int upgraded = 0)
    {
        RegularCount = regular;
        UpgradedCount = upgraded;

        percent = (float)(RegularCount + UpgradedCount) / Items.Length;

        Refresh();
    }

    public void SetValues(int regular, int upgraded, int upgradeable)
    {
        RegularCount = regular;
        UpgradedCount = upgraded;
        UpgradeableCount = upgradeable;

        percent = (float)(RegularCount + UpgradedCount) / Items.Length;

        Refresh();
    }

    public void SetPercent(float value)
    {
        percent = value;

        var len = Items.Length;
        // Items beyond the threshold spill into the upgraded count, so the regular count never
        // exceeds the item count minus UpgradeableCount. Example: 10 items, 3 upgradeable and
        // value 0.85 give newCount 8 and threshold 7, so upgraded is 1 and regular 7.
        var threshold = Items.Length - UpgradeableCount;
        var newCount = Mathf.FloorToInt(percent * len);

        if (newCount > threshold)
            UpgradedCount = newCount - threshold;
        else
            UpgradedCount = 0;

        RegularCount = newCount - UpgradedCount;

        // Percent is snapped to whole items, 0.8 in the example; the items are not repainted until
        // Refresh runs.
        percent = (float)(RegularCount + UpgradedCount) / Items.Length;
    }

    public void SetLabels(string[] labels)
    {
        if (DirectionRight)
        {
            // Only as many labels as both arrays share are written; extra entries on either side
            // are ignored.
            var len = Mathf.Min(Labels.Length, labels.Length);

            for (int i = 0; i < len; i++)
            {
                Labels[i].text = labels[i];
            }
        }
        else
        {
            var len = Mathf.Min(Labels.Length, labels.Length);
            // last comes from the shorter length, so with 5 Labels and 3 strings the strings go to
            // Labels 2, 1 and 0.
            var last = len - 1;

            for (int i = 0; i < len; i++)
            {
                Labels[last - i].text = labels[i];
            }
        }
    }

    public void SetLabels(int[] labels)
    {
        if (DirectionRight)
        {
            var len = Mathf.Min(Labels.Length, labels.Length);

            for (int i = 0; i < len; i++)
            {
                var content = labels[i];
                // Negative values are shown as "-".
                Labels[i].text = content >= 0 ? content.ToString() : "-";
            }
        }
        else
        {
            var len = Mathf.Min(Labels.Length, labels.Length);
            var last = len - 1;

            for (int i = 0; i < len; i++)
            {
                var content = labels[i];
                Labels[last - i].text = content >= 0 ? content.ToString() : "-";
            }
        }
    }
}
