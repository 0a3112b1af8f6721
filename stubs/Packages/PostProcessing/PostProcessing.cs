// Small working replacement for the post-processing stack package (profile, colour grading,
// behaviour), which no registry serves. Nothing is drawn; the profile keeps its settings.
namespace UnityEngine.PostProcessing
{
    public class ColorGradingModel
    {
        [System.Serializable]
        public struct BasicSettings
        {
            public float postExposure;
        }

        [System.Serializable]
        public struct Settings
        {
            public BasicSettings basic;
        }

        public Settings settings;
    }

    public class PostProcessingProfile : ScriptableObject
    {
        public ColorGradingModel colorGrading = new ColorGradingModel();
    }

    public class PostProcessingBehaviour : MonoBehaviour
    {
        public PostProcessingProfile profile;
    }
}
