// Stand-in for DOTween (DG.Tweening): the callback delegates and the enums the game names, with DOTween's numbers.
namespace DG.Tweening
{
    public delegate void TweenCallback();

    public delegate void TweenCallback<in T>(T value);

    public enum Ease
    {
        Linear = 1,
        InOutSine = 4,
        InQuad = 5,
        OutQuad = 6,
        InOutQuad = 7,
        InCubic = 8,
        OutCubic = 9,
        InOutCubic = 10,
        OutQuart = 12,
        InOutQuart = 13,
        OutQuint = 15,
        InOutQuint = 16
    }

    public enum LoopType
    {
        Restart = 0,
        Yoyo = 1
    }

    public enum RotateMode
    {
        Fast = 0,
        FastBeyond360 = 1,
        LocalAxisAdd = 3
    }

    public enum PathType
    {
        CatmullRom = 1
    }
}
