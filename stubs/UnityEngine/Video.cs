// Stand-in for UnityEngine.Video: src only imports the namespace.
namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour { }
}
