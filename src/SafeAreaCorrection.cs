/*
 * Fits the attached RectTransform to the screen's safe area by converting the safe area's pixel
 * rectangle into normalised anchors, and can also shrink the rect uniformly. Awake runs this once
 * from Screen.safeArea. Two inspector context-menu actions replay the same math from a stored
 * normalised safe area and resolution, and restore full-screen anchors and unit scale.
 */
using UnityEngine;

public class SafeAreaCorrection : MonoBehaviour
{
    /// <summary>
    /// When set, the rect is scaled by the safe area's height ratio instead of only being stretched
    /// to fit the safe area.
    /// </summary>
    public bool AffectScale;

    /// <summary>
    /// When set, the safe area's vertical inset is dropped and the rect keeps the full screen
    /// height; with AffectScale this also makes the scale exactly 1.
    /// </summary>
    public bool IgnoreVertical;

    // simulation data
    [ContextMenuItem("Simulate", "SimulatePhone")]
    [ContextMenuItem("Reset", "ResetSimulation")]
    public int SimulatePhoneId;
    /// <summary>
    /// The Simulate action uses SimulatePhoneId: 1 and 2 select the tables below, and any other
    /// value gives a full-screen safe area. SimulateDebug, if assigned, receives the unscaled
    /// anchors.
    /// </summary>
    public RectTransform SimulateDebug;

    private RectTransform panel;
    /// <summary>
    /// Starts as an empty rect, so the first Refresh applies any non-empty safe area; a later call
    /// with an equal safe area is skipped.
    /// </summary>
    private Rect lastSafeArea = new Rect(0, 0, 0, 0);

    Vector2[] resolution_iPhoneX =
    {
        new Vector2(1125, 2436),
        new Vector2(2436, 1125),
    };
    /// <summary>
    /// Safe areas stored as fractions of the screen. Index 0 is the portrait entry and index 1 the
    /// landscape one, matching the resolution array above; only index 1 is read.
    /// </summary>
    Rect[] nsa_iPhoneX =
    {
        new Rect(0, 34 / 812f, 1, 734 / 812f),
        new Rect(44 / 812f, 21 / 375f, 724 / 812f, 354 / 375f),
    };
    Vector2[] resolution_iPhoneXsMax =
    {
        new Vector2(1242, 2688),
        new Vector2(2688, 1242),
    };
    Rect[] nsa_iPhoneXsMax =
    {
        new Rect(0, 34 / 896f, 1, 818 / 896f),
        new Rect(44 / 896f, 21 / 414f, 808 / 896f, 393 / 414f),
    };

    void Awake() {
        panel = GetComponent<RectTransform>();
        Refresh();
    }

    void Refresh()
    {
        Rect safeArea = Screen.safeArea;

        if (safeArea != lastSafeArea)
            ApplySafeArea(safeArea);
    }

    void ApplySafeArea(Rect safeArea)
    {
        lastSafeArea = safeArea;

        Vector2 screenResolution = new Vector2(Screen.width, Screen.height);

        if (IgnoreVertical)
        {
            safeArea.y = 0;
            safeArea.height = screenResolution.y;
        }

        // Convert safe area rectangle from absolute pixels to normalised anchor coordinates
        Vector2 anchorMin = safeArea.position / screenResolution;
        Vector2 anchorMax = (safeArea.position + safeArea.size) / screenResolution;
        if (AffectScale)
        {
        Vector2 pos = safeArea.center / screenResolution;
            Vector2 size = safeArea.size / screenResolution;

            // Example: a 2436 px tall screen with a 2202 px tall safe area gives a scale of
            // 2202/2436 ≈ 0.904.
            float scale = safeArea.height / screenResolution.y;

            RectTransform _this = (RectTransform)transform;
            _this.localScale = new Vector3(scale, scale, 1);

            // The anchor span is the safe area's normalised size divided by scale, centred on the
            // safe area's centre, so shrinking it by localScale brings its drawn size back to the
            // safe area. Vertically in the example, 0.904/0.904 spans the full height of 1.0.
            anchorMin = pos - size * 0.5f / scale;
            anchorMax = pos + size * 0.5f / scale;

            _this.anchorMin = anchorMin;
            _this.anchorMax = anchorMax;
        }
        else {
            RectTransform _this = (RectTransform)transform;
            _this.anchorMin = anchorMin;
            _this.anchorMax = anchorMax;
        }
    }

    void SimulatePhone()
    {
        Vector2 screenResolution = new Vector2(Screen.width, Screen.height);
        Rect simulatedSafeArea = new Rect();
        switch (SimulatePhoneId)
        {
            default:
                simulatedSafeArea.Set(0, 0, 1, 1);
                break;
            case 1:
                screenResolution = resolution_iPhoneX[1];
                simulatedSafeArea = nsa_iPhoneX[1];
                break;
            case 2:
                screenResolution = resolution_iPhoneXsMax[1];
                simulatedSafeArea = nsa_iPhoneXsMax[1];
                break;
        }

        print($"Screen:{screenResolution.x} : {screenResolution.y}");

        // Converts the stored fractions back to pixels. For the landscape iPhoneX entry:
        // 2436×44/812 = 132, 1125×21/375 = 63, 2436×724/812 = 2172, 1125×354/375 = 1062.
        Rect safeArea = new Rect(
            screenResolution.x * simulatedSafeArea.x,
            screenResolution.y * simulatedSafeArea.y,
            screenResolution.x * simulatedSafeArea.width,
            screenResolution.y * simulatedSafeArea.height);

        if (IgnoreVertical)
        {
            safeArea.y = 0;
            safeArea.height = screenResolution.y;
        }

        // Convert safe area rectangle from absolute pixels to normalised anchor coordinates
        Vector2 anchorMin = safeArea.position / screenResolution;
        Vector2 anchorMax = (safeArea.position + safeArea.size) / screenResolution;

        print("Safe Area:" + safeArea.size);

        if (AffectScale)
        {
            Vector2 pos = safeArea.center / screenResolution;
            Vector2 size = safeArea.size / screenResolution;

            // The debug rect gets the plain safe-area anchors, taken before the scale adjustment
            // below.
            if (SimulateDebug != null)
            {
                SimulateDebug.anchorMin = anchorMin;
                SimulateDebug.anchorMax = anchorMax;
            }

            float scale = safeArea.height / screenResolution.y;

            RectTransform _this = (RectTransform)transform;
            _this.localScale = new Vector3(scale, scale, 1);

            anchorMin = pos - size * 0.5f / scale;
            anchorMax = pos + size * 0.5f / scale;

            _this.anchorMin = anchorMin;
            _this.anchorMax = anchorMax;
        }
        else
        {
            if (SimulateDebug != null)
            {
                SimulateDebug.anchorMin = anchorMin;
                SimulateDebug.anchorMax = anchorMax;
            }

            RectTransform _this = (RectTransform)transform;
            _this.anchorMin = anchorMin;
            _this.anchorMax = anchorMax;
        }
    }

    /// <summary>
    /// Undoes a simulation by setting unit scale and anchors that span the whole parent, on this
    /// rect and on the debug rect.
    /// </summary>
    void ResetSimulation()
    {
        RectTransform _this = (RectTransform)transform;
        _this.localScale = Vector3.one;
        _this.anchorMin = Vector2.zero;
        _this.anchorMax = Vector2.one;
        if (SimulateDebug != null)
        {
            SimulateDebug.anchorMin = Vector2.zero;
            SimulateDebug.anchorMax = Vector2.one;
        }
    }
}
