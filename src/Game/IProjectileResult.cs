/*
 * Event handler told when a projectile hits and when it kills.
 */
using UnityEngine.EventSystems;

namespace Game {
    public interface IProjectileResult : IEventSystemHandler {
        void OnProjectileHits(ProjectileResultEventData data);
        void OnProjectileKills(ProjectileResultEventData data);
    }
}
