/*
 * Spawns a companion trail entity for its owner and keeps it positioned relative to the owner.
 * OnSpawn reads the trail card id and spawns the trail at the model's first trail pivot, or at
 * this transform. It records the pivot's offset and the trail's area range, and can exclude the
 * owner from that area. Update repositions the trail each frame, and death or despawn of the owner
 * kills or despawns the trail.
 */
using UnityEngine;

using System.Collections.Generic;
using Data;
using Core;

namespace Game
{
    public class EntityTrail : MonoBehaviour, ISpawn, IDataBind, IDespawn, IDie
    {
        [SerializeField]
        bool m_ApplyOnSelf;

        Entity m_Entity;
        Entity m_Trail;

        AreaModifier m_TrailArea;

        float m_StartSize;

        Transform m_Pivot;
        Vector3 m_Offset;
        float m_AreaRange;

        IEnumerable<PropertyDefinition> IDataBind.ExportProperties()
        {
            return new PropertyDefinition[]{new PropertyDefinition("trail_entity_id", PropertyValueType.Int)};
        }

        void ISpawn.OnSpawn(SpawnEventData data)
        {
            PropertyProvider def = data.definition;
            m_Entity = data.entity;

            int trailId = def.GetProperty("trail_entity_id").intValue;

            Database db = GameManager.instance.database;

            m_Pivot = (m_Entity.model.entityTrailPivots == null || m_Entity.model.entityTrailPivots.Count == 0) ? transform : m_Entity.model.entityTrailPivots[0];
            // The trail belongs to the same player and is spawned at level 0.
            m_Trail = Events.SpawnEntity(m_Entity.player, db.GetCardDefinition(trailId), 0, m_Pivot.position, m_Pivot.rotation);
            

            // Only the Z part of this offset is used later.
            m_Offset = m_Pivot.position - transform.position;

            AreaModifier areaModifier = m_Trail.GetComponent<AreaModifier>();
            // Unless m_ApplyOnSelf is set, the owner is kept out of its own trail's area effect.
            if (!m_ApplyOnSelf && areaModifier) areaModifier.Exclude(m_Entity);

            m_AreaRange = areaModifier ? areaModifier.range : 0;
        }


        void Update()
        {
            if (GameManager.instance.IsGameOver()) return;

            // The trail takes the owner's x and y and sits along Z at the pivot offset minus half
            // the area range in the field direction. Example: with offset 1, range 4 and direction
            // 1, the trail sits at owner z - 1.
            m_Trail.transform.position = transform.position + Vector3.forward * (m_Offset.z - GameArea.instance.GetFieldDirection(m_Entity.player) * 0.5f * m_AreaRange);
        }

        void IDie.OnDead()
        {
            if (m_Trail) Events.Kill(m_Trail);
        }

        void IDespawn.OnDespawn(DespawnEventData data)
        {
            if (m_Trail) Events.Despawn(m_Trail);
        }
    }
}
