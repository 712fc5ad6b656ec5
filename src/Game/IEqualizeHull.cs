/*
 * Event handler that receives hull-equalize events through EqualizeHullEventData.
 */
using UnityEngine.EventSystems;

namespace Game {
	public interface IEqualizeHull  : IEventSystemHandler {
		void OnEqualizeHull(EqualizeHullEventData data);
	}
}
