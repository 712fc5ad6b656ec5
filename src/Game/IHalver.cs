/*
 * Event handler that receives halver events through HalverEventData.
 */
using UnityEngine.EventSystems;

namespace Game {
    public interface IHalver : IEventSystemHandler {
        void OnHalver(HalverEventData data);
    }
}
