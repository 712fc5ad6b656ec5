// Stand-in for UnityEngine.Animation (legacy animation player): records that it was asked to play; no clip is sampled.
namespace UnityEngine
{
    public sealed class Animation : Behaviour
    {
        public bool isPlaying { get; private set; }

        public bool Play()
        {
            isPlaying = true;
            return true;
        }
    }
}
