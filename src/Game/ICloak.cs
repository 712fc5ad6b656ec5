/*
 * Event handler called when cloaking begins and when it ends.
 */
using UnityEngine.EventSystems;

namespace Game {
    public interface ICloak : IEventSystemHandler {
        void OnCloakBegin(CloakEventData data);
        void OnCloakEnd(CloakEventData data);
    }
}
