// Stand-in for DOTween Pro's DOTweenAnimation component (the game only looks it up with GetComponent).
using UnityEngine;

namespace DG.Tweening
{
    public class DOTweenAnimation : MonoBehaviour
    {
    }
}
