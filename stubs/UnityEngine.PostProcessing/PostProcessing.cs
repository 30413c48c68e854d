// Stand-in for Post-processing Stack v1: the behaviour keeps its profile; nothing is processed.
namespace UnityEngine.PostProcessing
{
    public class PostProcessingBehaviour : MonoBehaviour
    {
        public PostProcessingProfile profile;
    }

    public class PostProcessingProfile : ScriptableObject
    {
    }
}
