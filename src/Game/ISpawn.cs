/*
 * Event handler for spawns, with the same signature as IEntitySpawn's OnSpawn.
 */
using UnityEngine.EventSystems;

namespace Game {
    public interface ISpawn : IEventSystemHandler {
        void OnSpawn(SpawnEventData data);
    }
}
