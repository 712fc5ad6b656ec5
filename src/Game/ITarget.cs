/*
 * Event handler notified when a target is set and when it is unset.
 */
using UnityEngine.EventSystems;

namespace Game {
    public interface ITarget : IEventSystemHandler {
        void OnTargetSet(TargetEventData data);
        void OnTargetUnset(TargetEventData data);
    }
}
