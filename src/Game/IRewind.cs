/*
 * Event handler with three rewind phases, begin, apply and end, each given RewindEventData.
 */
using UnityEngine.EventSystems;

namespace Game {
    public interface IRewind : IEventSystemHandler {
        void OnRewindBegin(RewindEventData data);
        void OnRewindApply(RewindEventData data);
        void OnRewindEnd(RewindEventData data);
    }
}
