/*
 * Flies one pooled stat icon from a start point to a target along a Catmull-Rom path while it
 * fades in and shrinks from double size, then passes itself to a completion callback. Awake caches
 * the CanvasGroup that Init fades.
 */
using DG.Tweening;
using UnityEngine;

public class StatsUpdateEffectItem : MonoBehaviour
{
    public int StatType;
    private CanvasGroup canvasGroup;

    void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
    }

    void Update()
    {

    }


    public void Init(Vector3 fromPos, Vector3 toPos, System.Action<StatsUpdateEffectItem > onComplete)
    {
        var path = new Vector3[2];

        var middlePos = fromPos;

        var offset = Random.Range(-1f, 1f);

        // The control point is the midpoint, shifted sideways at random within ±1: from (0,0) to
        // (4,2) with offset 0.5, it lands at (2.5,1).
        middlePos.x += ((toPos.x - fromPos.x) * 0.5f) + offset;
        middlePos.y += ((toPos.y - fromPos.y) * 0.5f);

        transform.position = fromPos;
        path[0] = middlePos;
        path[1] = toPos;

        transform.localScale = new Vector3(2, 2, 2);
        // A pooled icon may still have the fade of its previous flight running.
        canvasGroup.DOKill();
        canvasGroup.alpha = 0;

         
        // The fade starts 0.125 s late, so it ends at 0.625 s, after the 0.5 s flight.
        canvasGroup.DOFade(1, 0.5f).SetDelay(0.125f);
        transform.DOPath(path, 0.5f, PathType.CatmullRom).SetEase(Ease.InQuad).OnComplete(() => 
        {
            // A null callback is allowed; the icon then lands without notice.
            if(onComplete != null)
            {
                onComplete(this);
            }
        }
           
        );
        transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.InQuad);
    }

}
