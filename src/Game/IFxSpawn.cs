/*
 * Event handler asked to spawn an effect, given FxSpawnEventData.
 */
using UnityEngine.EventSystems;

namespace Game {
    public interface IFxSpawn : IEventSystemHandler {
        void OnSpawnFx(FxSpawnEventData data);
    }
}
