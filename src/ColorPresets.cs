/*
 * Stores a palette of named colors as a Unity asset and publishes the most recently enabled asset
 * through a static accessor for shared lookups.
 */
using UnityEngine;

public class ColorPresets : ScriptableObject {
    public Color Regular;
    public Color Regular50;
    public Color Regular25;
    public Color Regular125;
    public Color Regular0625;

    public Color Red;
    public Color Red50;
    public Color Red25;

    public Color Yellow;
    public Color Yellow50;
    public Color Yellow25;

    public Color BrightGreen;
    public Color Green;
    public Color Green75;
    public Color Green50;
    public Color Green25;

    public Color Paper;
    public Color DarkPaper;
    public Color DarkerPaper;
    public Color DarkestPaper;

    public Color White;

    private static ColorPresets instance;
    public static ColorPresets Instance { get { return instance; } }

    /// <summary>
    /// Instance stays null until an asset is loaded and enabled; with several assets, the last one
    /// enabled wins.
    /// </summary>
    private void OnEnable () {
        instance = this;
    }
}
