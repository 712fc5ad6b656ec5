/*
 * Handles the "shake" event by shaking the owning entity's Target when m_Self is set, or else the
 * game camera.
 */
using UnityEngine;

namespace Game
{
	public class ShakeBehaviourEventTrigger : BehaviourEventTrigger
	{
		[SerializeField]
		private bool m_Self = false;

		private Target m_Target;

		protected override string GetEventName()
		{
			return "shake";
		}

		protected override void OnApply()
		{
			if (m_Self == true)
			{
				m_Target = m_Entity.GetComponent<Target>();

				if (m_Target)
				{
					m_Target.Shake();
				}
			}
			else
			{
				if (m_External)
				{
					// No camera shake happens when the external entity has a negative lane or
					// allows lane halves.
					if (m_External.lane < 0f || m_External.allowLaneHalves)
					{
						return;
					}
				}

				GameCamera.instance.Shake();
			}
		}
	}
}
