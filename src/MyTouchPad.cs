/*
 * A UI touch pad that tracks one pointer through the EventSystem press, drag and release
 * callbacks. It converts the pointer's offset from the pad's position into pad-relative
 * coordinates scaled by half the pad size. A visible Pointer image follows the touch in canvas
 * units and is parked far off screen when idle. Callers poll the movement through the consuming
 * DeltaDelete or DeltaNormalizedDelete getters, which also reset LastPosition. Delta therefore
 * builds up across drag events until it is read.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MyTouchPad : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    public Image Pointer;
    public Image Center;

    public bool UseDPICorrection = true;

    [HideInInspector]
    public Vector2 JoystickPosition;

    [HideInInspector]
    public Vector2 RelativeJoystickPosition;

    [HideInInspector]
    public Vector2 LastPosition;

    [HideInInspector]
    public Vector2 Delta;

    [HideInInspector]
    public Vector2 DeltaInInches;

    [HideInInspector]
    public Vector2 DeltaNormalized;

    private bool isTouching = false;
    private RectTransform rectTransform;
    private Graphic image;
    private Vector2 origin;
    private Vector2 halfSize;
    private Rect touchPadRect;
    private Vector2 startPosition;
    private int pointerId = -1;

    /// <summary>
    /// Canvas reference height over screen height, converting screen pixels to canvas units; e.g. a
    /// 1080 reference on a 2160 px screen gives 0.5.
    /// </summary>
    private float ratio = 1;
    public float Ratio { get { return ratio; } }

    private float defaultDPI = 132f;
    private float curDPI = 96f;
    private float dpiRatio = 1;

    /// <summary>
    /// A consuming read: it returns Delta, zeroes it and rebases LastPosition, so the next drag
    /// measures from the current position.
    /// </summary>
    public Vector2 DeltaDelete
    {
        get
        {
            Vector2 result = Delta;
            Delta = Vector2.zero;
            LastPosition = JoystickPosition;
            return result;
        }
    }

    /// <summary>
    /// Like DeltaDelete, but it returns the DPI-normalized delta and clears all three delta fields.
    /// </summary>
    public Vector2 DeltaNormalizedDelete
    {
        get
        {
            Vector2 result = DeltaNormalized;
            DeltaNormalized = DeltaInInches = Delta = Vector2.zero;
            LastPosition = JoystickPosition;
            return result;
        }
    }

    void Awake()
    {
        image = GetComponent<Graphic>();
        rectTransform = GetComponent<RectTransform>();
    }

    void Start ()
    {
        CanvasScaler cs = image.canvas.rootCanvas.GetComponent<CanvasScaler>();
        ratio = cs.referenceResolution.y / Screen.height;

        Rect rect = rectTransform.rect;
        float width = rect.width;
        float height = rect.height;
        touchPadRect = rect;
        halfSize = new Vector2(width * 0.5f, height * 0.5f);

        float defaultDPI = 132f;
        // Screen.dpi can be 0 on some devices; curDPI then keeps its default of 96, so
        // DeltaInInches stays finite.
        if (Screen.dpi > 0f)
        {
            curDPI = Screen.dpi;
        }
        dpiRatio = defaultDPI / curDPI;
        
        origin = rectTransform.position;
        Pointer.rectTransform.localPosition = new Vector3(-10000, -10000, 0);
    }

	public void OnPointerDown(PointerEventData data)
    {
        // Only the first pointer is tracked; a second finger is ignored until the first lifts.
        if (isTouching)
        {
            return;
        }

        isTouching = true;
        pointerId = data.pointerId;
        Vector2 localpos = (data.position - origin) * ratio;
        Pointer.rectTransform.localPosition = localpos;
        JoystickPosition = data.position - origin;
        // Dividing by half the pad size maps the offset into pad units; e.g. with halfSize (200,
        // 100), a touch 100 px right of origin gives x = 0.5.
        JoystickPosition.x /= halfSize.x;
        JoystickPosition.y /= halfSize.y;
        RelativeJoystickPosition = startPosition = LastPosition = JoystickPosition;
        Delta = Vector2.zero;
        DeltaInInches = DeltaNormalized = Vector2.zero;
    }

    public void OnDrag(PointerEventData data)
    {
        if (data.pointerId != pointerId)
        {
            return;
        }

        Vector2 localpos = (data.position - origin) * ratio;
        Pointer.rectTransform.localPosition = localpos;
        JoystickPosition = data.position - origin;
        JoystickPosition.x /= halfSize.x;
        JoystickPosition.y /= halfSize.y;
        RelativeJoystickPosition = JoystickPosition - startPosition;
        // Measured from LastPosition, which only the press, release and consuming getters reset,
        // so successive drags add up until polled.
        Delta = JoystickPosition - LastPosition;
        DeltaInInches = Delta / curDPI;
        // Inches times 132 rescales to a 132 dpi reference: on a 132 dpi screen this equals Delta,
        // and on a 264 dpi screen it is half of it.
        DeltaNormalized = DeltaInInches * defaultDPI;
    }

    public void OnPointerUp(PointerEventData data)
    {
        if (pointerId != data.pointerId)
        {
            return;
        }

        isTouching = false;
        pointerId = -1;
        // Every position and delta is zeroed on release, so a later poll reads no motion.
        LastPosition = JoystickPosition = RelativeJoystickPosition = Delta = Vector2.zero;
        
        Pointer.rectTransform.localPosition = new Vector3(-10000, -10000, 0);
        DeltaInInches = DeltaNormalized = Vector2.zero;
    }
}
