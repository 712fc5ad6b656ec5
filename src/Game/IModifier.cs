/*
 * Event handler with three modifier phases, begin, apply and end, all given ModifierEventData.
 */
using UnityEngine.EventSystems;

namespace Game {
    public interface IModifier : IEventSystemHandler {
        void OnModifierBegin(ModifierEventData data);
        void OnModifierApply(ModifierEventData data);
        void OnModifierEnd(ModifierEventData data);
    }
}
