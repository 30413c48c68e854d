/*
 * Draws a count bar over coloured Image items with marked checkpoints. Refresh colours the first
 * RegularCount items regular and the rest free, then repaints each checkpoint index as reached
 * (below RegularCount) or pending. Going left, both the count and the checkpoint indexes run from
 * the end of the array. Labels take strings, or ints where negatives show as a dash.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class ProgressBarCheckPoint : MonoBehaviour
{
    public bool DirectionRight = true;
    public Image[] Items;
    public TextMeshProUGUI[] Labels;
    public Color FreeColor, RegularColor, CheckpointColor, CheckpointReachedColor;

    [Range(0, 20)]
    public int RegularCount;
    public int[] Checkpoints;

    void Awake()
    {
        // Draws the inspector values as soon as the object wakes.
        Refresh();
    }

    void Start()
    {

    }

    public void Refresh()
    {
        if (DirectionRight)
        {
            for (int i = 0; i < RegularCount; i++)
            {
                Items[i].color = RegularColor;
            }

            for (int i = RegularCount; i < Items.Length; i++)
            {
                Items[i].color = FreeColor;
            }

            // Checkpoints are painted after the base colours so they override them. With
            // RegularCount 4 and checkpoints {2, 6}, item 2 gets the reached colour and item 6 the
            // pending one. Every checkpoint must be a valid item index.
            int cpEnd = Checkpoints.Length;
            for (int i = 0; i < cpEnd; i++)
            {
                var cp = Checkpoints[i];
                if (cp < RegularCount)
                {
                    Items[cp].color = CheckpointReachedColor;
                }
                else
                {
                    Items[cp].color = CheckpointColor;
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
            }

            int cpEnd = Checkpoints.Length;
            for (int i = 0; i < cpEnd; i++)
            {
                var cp = Checkpoints[i];
                if (cp < RegularCount)
                {
                    // Mirrors the index as the base colours do, so with 8 items checkpoint 2
                    // paints item 5.
                    Items[max - cp].color = CheckpointReachedColor;
                }
                else
                {
                    Items[max - cp].color = CheckpointColor;
                }
            }
        }
    }

    /// <summary>
    /// Not clamped, so RegularCount must stay within 0..Items.Length.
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
            // max counts from the labels written, so going left 3 labels over 5 slots fill slots
            // 2, 1 and 0.
            int max = end - 1;

            for (int i = 0; i < end; i++)
            {
                Labels[max - i].text = labels[i];
            }
        }
    }

    public void SetLabels(int[] labels)
    {
        if (DirectionRight)
        {
            int end = Mathf.Min(Labels.Length, labels.Length);

            for (int i = 0; i < end; i++)
            {
                var value = labels[i];
                // Any negative value shows a dash instead of a number.
                Labels[i].text = value >= 0 ? value.ToString() : "-";
            }
        }
        else
        {
            int end = Mathf.Min(Labels.Length, labels.Length);
            int max = end - 1;

            for (int i = 0; i < end; i++)
            {
                var value = labels[i];
                Labels[max - i].text = value >= 0 ? value.ToString() : "-";
            }
        }
    }
}
