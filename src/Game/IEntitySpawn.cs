/*
 * Event handler that receives an entity spawn through SpawnEventData.
 */
using UnityEngine.EventSystems;

namespace Game {
    public interface IEntitySpawn : IEventSystemHandler {
        void OnSpawn(SpawnEventData data);
    }
}
