/*
 * When applied, this trigger raises the halver event for its own game object.
 */
using UnityEngine;
using Core;
using Data;

namespace Game
{
	public class HalverBehaviourEventTrigger : BehaviourEventTrigger, ISpawn
	{

		protected override string GetEventName ()
		{
			return "halver";
		}

		protected override void OnApply ()
		{
			Events.Halver (gameObject);
		}

	}
}
