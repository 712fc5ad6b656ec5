/*
 * Event handler with paired calls for the start and end of protection.
 */
using UnityEngine.EventSystems;

namespace Game {
    public interface IProtect : IEventSystemHandler {
        void OnProtectBegin(ProtectEventData data);
        void OnProtectEnd(ProtectEventData data);
    }
}
