/*
 * Event handler for death; OnDead takes no event data.
 */
using UnityEngine.EventSystems;

namespace Game {
    public interface IDie : IEventSystemHandler {
        void OnDead();
    }
}
