/*
 * Unity event-system handler notified when a buff is set and unset.
 */
using UnityEngine.EventSystems;

namespace Game {
    public interface IBuff : IEventSystemHandler {
        void OnBuffSet(BuffEventData data);
        void OnBuffUnset(BuffEventData data);
    }
}
