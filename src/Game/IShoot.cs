/*
 * Event handler for shooting; OnShoot carries no event data.
 */
using UnityEngine.EventSystems;

namespace Game {
    public interface IShoot : IEventSystemHandler {
        void OnShoot();
    }
}
