/*
 * Event handler that receives damage details through DamageEventData.
 */
using UnityEngine.EventSystems;

namespace Game {
    public interface IDamage : IEventSystemHandler {
        void OnDamage(DamageEventData data);
    }
}
