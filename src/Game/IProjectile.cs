/*
 * Event handler notified when a projectile is shot and when it stops.
 */
using UnityEngine.EventSystems;

namespace Game {
    public interface IProjectile : IEventSystemHandler {
        void OnProjectileShot(ProjectileEventData data);
        void OnProjectileStop(ProjectileEventData data);
    }
}
