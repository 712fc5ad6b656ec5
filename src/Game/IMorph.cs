/*
 * Event handler that receives morph events through MorphEventData.
 */
using UnityEngine.EventSystems;

namespace Game {
    public interface IMorph : IEventSystemHandler {
        void OnMorph(MorphEventData data);
    }
}
