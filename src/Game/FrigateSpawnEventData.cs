/*
 * Payload for a frigate spawn, pairing the spawned entity with the turret layout to build.
 */
using UnityEngine.EventSystems;

namespace Game
{
    public class FrigateSpawnEventData : BaseEventData
    {
        public FrigateSpawnEventData() : base(null) { }
        public Entity entity { get; set; }
        public Data.TurretSetLayout turretSetLayout { get; set; }
    }
}
