/*
 * Event handler asked to despawn an effect, given FxDespawnEventData.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game {
    public interface IFxDespawn : IEventSystemHandler {
        void OnDespawnFx(FxDespawnEventData data);
    }
}
