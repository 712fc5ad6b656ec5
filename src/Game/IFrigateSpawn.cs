/*
 * Event handler that receives frigate spawns through FrigateSpawnEventData.
 */
using UnityEngine.EventSystems;

namespace Game {
    public interface IFrigateSpawn : IEventSystemHandler {
        void OnFrigateSpawn(FrigateSpawnEventData data);
    }
}
