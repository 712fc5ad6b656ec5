/*
 * Event handler for persistent damage in three calls, set, apply and unset, each given
 * PersistentDamageEventData.
 */
using UnityEngine.EventSystems;

namespace Game {
    public interface IPersistentDamage : IEventSystemHandler {
        void OnPersistentDamageSet(PersistentDamageEventData data);
        void OnPersistentDamageApply(PersistentDamageEventData data);
        void OnPersistentDamageUnset(PersistentDamageEventData data);
    }
}
