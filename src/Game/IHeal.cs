/*
 * Event handler that receives heal details through HealEventData.
 */
using UnityEngine.EventSystems;

namespace Game {
    public interface IHeal : IEventSystemHandler {
        void OnHeal(HealEventData data);
    }
}
