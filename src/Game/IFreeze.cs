/*
 * Event handler with paired calls for the start and end of a freeze.
 */
using UnityEngine.EventSystems;

namespace Game {
    public interface IFreeze : IEventSystemHandler {
        void OnFreezeBegin(FreezeEventData data);
        void OnFreezeEnd(FreezeEventData data);
    }
}
