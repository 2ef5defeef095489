// Stand-in for Unity's Post-processing Stack v1 (UnityEngine.PostProcessing), written here from
// the calls the app makes; not the package's code. Nothing is drawn: the behaviour keeps the
// profile it is given.
namespace UnityEngine.PostProcessing
{
    public class PostProcessingProfile : ScriptableObject { }

    public class PostProcessingBehaviour : MonoBehaviour
    {
        public PostProcessingProfile profile;
    }
}
