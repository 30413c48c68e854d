// Stand-in for UnityEngine.AnimationCurve: holds no keys; evaluates as the straight line from (0,0) to (1,1).
namespace UnityEngine
{
    [System.Serializable]
    public class AnimationCurve
    {
        public AnimationCurve() { }

        // Not called by the scripts: DOTween's SetEase(AnimationCurve) reads the curve through it.
        public float Evaluate(float time)
        {
            return time;
        }
    }
}
