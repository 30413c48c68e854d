using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Small helpers shared by the UI and the enemy waves.
/// </summary>
public static class UsefulStuff
{
    /// <summary>
    /// Sets a stretched RectTransform's edges the way the inspector shows them: insets from the
    /// parent's left, top, right and bottom.
    /// </summary>
    public static void SetLeftTopRightBottom(RectTransform rectTransform, float left, float top, float right, float bottom)
    {
        rectTransform.offsetMin = new Vector2(left, bottom);
        rectTransform.offsetMax = new Vector2(-right, -top);
    }

    public static void SetAlpha(this Image image, float alpha)
    {
        Color color = image.color;
        color.a = alpha;
        image.color = color;
    }

    /// <summary>
    /// Shuffles the list in place (Fisher-Yates), so every order is equally likely.
    /// </summary>
    public static void ShuffleArrayBest<T>(List<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            T temp = list[i];
            list[i] = list[j];
            list[j] = temp;
        }
    }
}
