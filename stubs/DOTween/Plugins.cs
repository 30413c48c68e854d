// Stand-in for DOTween (DG.Tweening.Plugins, .Plugins.Options): one type each, so the scripts' using lines compile.
namespace DG.Tweening.Plugins
{
    public class StringPlugin
    {
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions
    {
    }
}
