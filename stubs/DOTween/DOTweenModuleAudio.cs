// Stand-in for DOTween's audio module: DOSetFloat on an AudioMixer parameter.
using UnityEngine.Audio;

namespace DG.Tweening
{
    public static class DOTweenModuleAudio
    {
        public static Tweener DOSetFloat(this AudioMixer target, string floatName, float endValue, float duration)
        {
            return Plug.Float(() =>
            {
                float current;
                target.GetFloat(floatName, out current);
                return current;
            }, x => target.SetFloat(floatName, x), endValue, duration, target);
        }
    }
}
