/*
 * Turns a horizontal ScrollRect into a one-weapon-per-page carousel. Awake sizes the content to
 * one viewport width per allowed weapon, reorders the WeaponContainer children by
 * WeaponLibrary.Order and places them a page apart. A drag shows every item. On release, the
 * fling's stopping point is projected, rounded to the nearest page and tweened to, and
 * OnCompleteSnap then hides all but the current item. ScrollToId makes the same jump from code.
 * The current item sways on a looping rotation that the highlight methods interrupt and restart.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class ScrollRectSnapping : MonoBehaviour, IEndDragHandler, IBeginDragHandler
{
    private WeaponLibrary weaponLibrary;

    private GameObject[] items;
    private DOTweenAnimation[] itemAnimations;
    private ScrollRect scrollRect;

    private int curId;
    private Tween scrollTween;
    private bool snapComplete;

    /// <summary>
    /// Number of leading items that Awake hides. The allowed count comes from the player's cap when
    /// that is zero or more, otherwise from this number, and ItemCountOverride beats both.
    /// </summary>
    private int maxItemCount = 20;
    private int realItemCount = 1;
    private float scrollRectWidth = 1f;
    private float scrollContentWidth = 100f;
    private bool scrollMethodContinuous = true;
    private int itemCountOverride = -1;

    public Transform WeaponContainer;

    public bool SnapComplete { get { return snapComplete; } }
    public ScrollRect ScrollRect { get { return scrollRect; } }

    /// <summary>
    /// Before Awake the value only waits for Awake to read it; after Awake, setting it resizes the
    /// content at once.
    /// </summary>
    public int ItemCountOverride { get { return itemCountOverride; } set { itemCountOverride = value; if (scrollRect != null) { ResetItemCount(); } } }

    private void Awake()
    {
        weaponLibrary = WeaponLibrary.Instance;

        scrollRect = GetComponent<ScrollRect>();

        realItemCount = Player.Instance.CappedWeaponCount >= 0 ? Player.Instance.CappedWeaponCount : maxItemCount;
        if (itemCountOverride >= 0)
        {
            realItemCount = itemCountOverride;
        }
        // Page width equals the viewport width, and the content holds one page per allowed item,
        // so 5 items of width 400 give 2000.
        scrollRectWidth = scrollRect.transform.GetComponent<RectTransform>().rect.width;

        scrollContentWidth = (realItemCount) * scrollRectWidth;

        scrollRect.content.sizeDelta = new Vector2(scrollContentWidth, scrollRect.content.sizeDelta.y);

        int itemCount = WeaponContainer.childCount;
        items = new GameObject[itemCount];
        for(int i = 0; i < itemCount; ++i)
        {
            Transform item = WeaponContainer.GetChild(i);
            items[i] = item.gameObject;
        }
        
        int[] order = weaponLibrary.Order;

        GameObject[] newItems = new GameObject[itemCount];
        itemAnimations = new DOTweenAnimation[itemCount];

        // Item i in the new order is child Order[i]. Each sits at the centre of page i plus 30, so
        // with width 400 item 0 is at x 230 and item 1 at 630.
        for (int i = 0; i < itemCount; ++i)
        {
            newItems[i] = items[order[i]];

            Vector3 posCache = newItems[i].transform.localPosition;
            posCache.x = (scrollRectWidth / 2f) + i * scrollRectWidth + 30f;
            newItems[i].transform.localPosition = posCache;

            itemAnimations[i] = newItems[i].GetComponent<DOTweenAnimation>();
        }

        items = newItems;

        // Starts with every leading item hidden. A drag, ScrollToId or snap completion turns the
        // needed ones on.
        for (int i = 0; i < maxItemCount; ++i)
        {
            items[i].SetActive(false);
        }
    }

    private void ResetItemCount()
    {
        realItemCount = Player.Instance.CappedWeaponCount >= 0 ? Player.Instance.CappedWeaponCount : maxItemCount;
        if (itemCountOverride >= 0)
        {
            realItemCount = itemCountOverride;
        }
        scrollRectWidth = scrollRect.transform.GetComponent<RectTransform>().rect.width;

        scrollContentWidth = realItemCount * scrollRectWidth;

        scrollRect.content.sizeDelta = new Vector2(scrollContentWidth, scrollRect.content.sizeDelta.y);

        // If the current page is past the new count, jumps straight to the last allowed page.
        if (curId >= realItemCount)
        {
            ScrollToId(realItemCount - 1, true);
        }
    }

    /// <summary>
    /// Turning scrolling off also makes both drag handlers return early, so no snapping runs while
    /// it is disabled.
    /// </summary>
    public void Toggle(bool value)
    {
        scrollRect.horizontal = value;
        scrollMethodContinuous = value;
        scrollRect.enabled = value;
    }

    /// <summary>
    /// Stops any snap tween and shows every allowed item so neighbours are visible while dragging.
    /// SnapComplete stays false until the next snap ends.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!scrollMethodContinuous) { return; }

        if (scrollTween != null)
        {
            scrollTween.Kill();
        }

        scrollRect.inertia = true;

        for (int i = 0; i < realItemCount; ++i)
        {
            items[i].SetActive(true);
        }

        snapComplete = false;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!scrollMethodContinuous) { return; }

        // Simulates the remaining inertia to find how far the fling would still travel.
        float velocityX = scrollRect.velocity.x;
        Vector2 distanceAndTime = CalcDistanceAndTime(velocityX, scrollRect.decelerationRate);

        if (distanceAndTime.y <= 0)
        {
            distanceAndTime.y = 0.75f;
        }

        // Projects where inertia would stop, in normalized units; content minus viewport width is
        // the scrollable range, taken as at least 1 since it is zero with one page.
        float endNormalizePos = scrollRect.horizontalNormalizedPosition - (distanceAndTime.x / Mathf.Max(scrollContentWidth - scrollRectWidth, 1f));

        // Inertia is switched off so the snap tween alone moves the content; OnCompleteSnap turns
        // it back on.
        scrollRect.inertia = false;

        endNormalizePos = Mathf.Clamp01(endNormalizePos);
        // Rounds to the nearest page and converts back to an exact page position. With 5 pages of
        // 400 the range is 1600, so 0.6 becomes page round(2.4) = 2 and position 800 / 1600 = 0.5.
        int targetId = Mathf.RoundToInt(endNormalizePos * (realItemCount - 1));
        endNormalizePos = (targetId * scrollRectWidth) / Mathf.Max(scrollContentWidth - scrollRectWidth, 1f);
        curId = targetId;

        if (scrollTween != null)
        {
            scrollTween.Kill();
        }

        // OnKill clears the field, so later code sees no running tween.
        scrollTween = scrollRect.DOHorizontalNormalizedPos(endNormalizePos, 1f).SetEase(Ease.OutQuint).OnComplete(OnCompleteSnap).OnKill(() => { scrollTween = null; });

        StartWeaponAnimation(targetId);
    }

    /// <summary>
    /// Animated mode shows every item between the current and target page so they slide past, then
    /// tweens there in a quarter second. Instant mode sets the position and calls OnCompleteSnap at
    /// once. Both modes start the sway on the target.
    /// </summary>
    public void ScrollToId(int id, bool instant = false)
    {
        if (!instant)
        {
            if (id > curId)
            {
                for (int i = curId + 1; i <= id; ++i)
                {
                    items[i].gameObject.SetActive(true);
                }
            }
            else
            {
                for (int i = curId - 1; i >= id; --i)
                {
                    items[i].gameObject.SetActive(true);
                }
            }

            curId = id;

            StartWeaponAnimation(id);

            float targetNormalized = (id * scrollRectWidth) / Mathf.Max(scrollContentWidth - scrollRectWidth, 1f);

            if (scrollTween != null)
            {
                scrollTween.Kill();
            }

            scrollTween = scrollRect.DOHorizontalNormalizedPos(targetNormalized, 0.25f).OnComplete(OnCompleteSnap).OnKill(() => { scrollTween = null; });
            snapComplete = false;
        }
        else
        {
            curId = id;
            items[curId].SetActive(true);
            // Clears any sway or highlight tween on the target and squares it up before the sway
            // restarts.
            items[curId].transform.DOKill();
            items[curId].transform.localRotation = Quaternion.identity;

            StartWeaponAnimation(id);

            float targetNormalized = (id * scrollRectWidth) / Mathf.Max(scrollContentWidth - scrollRectWidth, 1f);

            if (scrollTween != null)
            {
                scrollTween.Kill();
            }

            scrollRect.horizontalNormalizedPosition = targetNormalized;
            OnCompleteSnap();
        }
    }

    /// <summary>
    /// Restores inertia for the next drag. It then hides every allowed item except the current one,
    /// stopping each hidden item's tweens and squaring it up.
    /// </summary>
    private void OnCompleteSnap()
    {
        scrollRect.inertia = true;

        for (int i = 0; i < realItemCount; ++i)
        {
            if (i != curId)
            {
                items[i].transform.DOKill();
                items[i].transform.localRotation = Quaternion.identity;
                items[i].SetActive(false);
            }
        }

        snapComplete = true;
    }

    /// <summary>
    /// Simulates the scroll rect's per-frame velocity decay until speed falls to 1, returning
    /// travel distance and time; it runs one step per current unscaled frame length, as the scroll
    /// rect does.
    /// </summary>
    private Vector2 CalcDistanceAndTime(float velocity, float deceleration)
    {
        float ddt = Time.unscaledDeltaTime;

        float del = velocity;
        float t = 0.0f,
            d = 0.0f;

        // The loop stops once speed is at most 1, so a zero velocity returns zero distance and
        // zero time.
        while (Mathf.Abs(del) > 1.0)
        {
            del = del * Mathf.Pow(deceleration, ddt);
            d += del * ddt;
            t += ddt;
        }

        return new Vector2(d, t);
    }

    /// <summary>
    /// Swings to -25 degrees around Y over 2.5 s, then sways between -25 and 25 in 5 s legs
    /// indefinitely. DOKill on the transform ends it.
    /// </summary>
    private void StartWeaponAnimation(int id)
    {
        items[id].transform.DOLocalRotate(new Vector3(0, -25f), 2.5f).SetEase(Ease.InOutQuad).OnComplete(() =>
            {
                items[id].transform.DOLocalRotate(new Vector3(0, 25f), 5f).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo);
            });
    }

    /// <summary>
    /// Adds a forward spin that ends at a Y angle of zero. rotY 30 adds 330 and rotY 200 adds 520,
    /// so both land on a multiple of 360.
    /// </summary>
    public void HighlightWeapon(int id)
    {
        items[id].transform.DOKill();

        float rotY = items[id].transform.rotation.eulerAngles.y;

        float targetRotY = 0f;
        if (rotY > 180f)
        {
            var diff = 360f - rotY + 360f;
            targetRotY = diff;
        }
        else
        {
            var diff = 360f - rotY;
            targetRotY = diff;
        }

        items[id].transform.DOLocalRotate(new Vector3(0f, targetRotY), 0.75f, RotateMode.LocalAxisAdd);
    }

    /// <summary>
    /// Spins backward by at least a full turn, then resumes the sway. rotY 20 turns by -380, ending
    /// at zero modulo 360.
    /// </summary>
    public void HideHighlightWeapon(int id)
    {
        items[id].transform.DOKill();

        float rotY = items[id].transform.rotation.eulerAngles.y;

        float targetRotY = 0f;
        if (rotY > 180f)
        {
            var diff = 360f - rotY;
            targetRotY = -diff;
        }
        else
        {
            var diff = 360f + rotY;
            targetRotY = -diff;
        }

        items[id].transform.DOLocalRotate(new Vector3(0f, targetRotY), 0.75f, RotateMode.LocalAxisAdd).OnComplete(() => { StartWeaponAnimation(id); });
    }
}
