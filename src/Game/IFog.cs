/*
 * Event handler with paired calls for the start and end of fog.
 */
using UnityEngine.EventSystems;

namespace Game {
    public interface IFog : IEventSystemHandler {
        void OnFogBegin(FogEventData data);
        void OnFogEnd(FogEventData data);
    }
}
