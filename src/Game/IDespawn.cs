/*
 * Event handler notified on despawn, given DespawnEventData.
 */
using UnityEngine.EventSystems;

namespace Game {
    public interface IDespawn : IEventSystemHandler {
        void OnDespawn(DespawnEventData data);
    }
}
