// Stand-in for UnityEngine.Animation (legacy animation player): no clip is sampled.
namespace UnityEngine
{
    public sealed class Animation : Behaviour
    {
        public bool Play() { return true; }
    }
}
