// Stand-ins anchoring namespaces the scripts import but use nothing from, so their using lines compile.
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1,
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
    }
}

namespace com.ootii.Messages
{
    public class MessageDispatcher
    {
    }
}
