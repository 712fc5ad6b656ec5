/*
 * Holds the player, card, level and pose of one entity spawn; Spawn hands them to
 * Events.SpawnEntity.
 */
using UnityEngine;

namespace Game
{
    public class SpawnInfo
    {
		public Data.PlayerType player { get; set; }
		public Data.CardDefinition definition { get; set; }
		public int level { get; set; }
		public int type { get; set; }
		public Vector3 position { get; set; }
		public Quaternion rotation { get; set; }

		public void Spawn()
		{
			Events.SpawnEntity(player, definition, level, position, rotation);
		}
	}
}
