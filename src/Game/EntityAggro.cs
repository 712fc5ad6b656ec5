/*
 * Picks and tracks an enemy target for a spawned entity each frame. OnSpawn reads range and lane
 * range from the definition, plus level-scaled upgrades. Update drops the current enemy when the
 * game is over, when either side is fogged, while frozen with retargeting, while rewinding, or
 * when the enemy is on the skip list. If an enemy remains, it turns the model toward it. Otherwise
 * it queries the game area for opposing targets within range times the range buff, filters them by
 * hp, lane, type, fog and skip list, and takes the nearest along Z. Every change is reported
 * through Events.SetTarget or Events.UnsetTarget.
 */
using UnityEngine;

using System.Collections.Generic;
using Data;
using Core;

namespace Game
{
    [RequireComponent(typeof(BuffReceiver))]
    public class EntityAggro : MonoBehaviour, IDataBind, ISpawn, IDespawn, IDie, IFreeze, IRewind
    {
        [SerializeField]
        float m_RotationSmooth;

        /// <summary>
        /// Buffer reused by GetTargetsInRange on each search.
        /// </summary>
        List<Target> m_Enemies = new List<Target>();
        /// <summary>
        /// Targets this entity will not pick. Entries whose objects were destroyed are pruned on
        /// each Skip call.
        /// </summary>
        List<Target> m_Skip = new List<Target>();

        Entity m_Entity;
        Target m_Enemy;

        int m_LaneRange;
        float m_Range;

        Target m_Target;
        BuffReceiver m_BuffReceiver;

        /// <summary>
        /// These are counters rather than flags, so overlapping freezes or rewinds must each end
        /// before targeting resumes.
        /// </summary>
        int m_Freezing;
        /// <summary>
        /// Taken from the most recent freeze to begin and not cleared when freezes end.
        /// </summary>
        bool m_FreezeRetargets;

        int m_Rewinding;

        IEnumerable<PropertyDefinition> IDataBind.ExportProperties()
        {
            return new PropertyDefinition[]
            {
                new PropertyDefinition("range", PropertyValueType.Float),
                new PropertyDefinition("lane_range", PropertyValueType.Int)
            };
        }

        public Target enemy
        {
            get { return m_Enemy; }
        }

        public float range
        {
            get { return m_Range; }
        }

        void Awake()
        {
            m_Target = GetComponent<Target>();
            m_BuffReceiver = GetComponent<BuffReceiver>();
        }

        public void Skip(Target target)
        {
            for (int i = 0; i < m_Skip.Count; i++)
            {
                // Unity's bool test is false for destroyed objects, so this removes dead entries.
                // The i-- keeps the index on the element that slid into the removed slot.
                if (!m_Skip[i])
                {
                    m_Skip.RemoveAt(i); i--;
                }
            }

            // Adding the same target twice is ignored.
            if (m_Skip.Contains(target)) return;

            m_Skip.Add(target);
        }

        public void Unskip(Target target)
        {
            m_Skip.Remove(target);
        }

        void ISpawn.OnSpawn(SpawnEventData data)
        {
            m_Entity = data.entity;

            PropertyProvider definition = data.definition;
            Database db = GameManager.instance.database;
            UpgradeAttributeBlock udef = db.GetUpgradeAttributes(data.entity);

            m_Range = definition.GetProperty("range").floatValue;
            m_LaneRange = definition.GetProperty("lane_range").intValue;

            // Example: range 4, an upgrade of 0.5 and level 2 give a range of 5.
            m_Range += udef.GetAttribute("range") * m_Entity.level;
        }

        void IFreeze.OnFreezeBegin(FreezeEventData data)
        {
            m_Freezing++;
            m_FreezeRetargets = data.sender.retargets;
        }

        void IFreeze.OnFreezeEnd(FreezeEventData data)
        {
            m_Freezing--;
        }

        void IRewind.OnRewindBegin(RewindEventData data)
        {
            m_Rewinding++;

            // The enemy is released at rewind start, and Update keeps it null until every rewind
            // has ended.
            if(m_Enemy)
            {
                Events.UnsetTarget(this, m_Enemy);
                m_Enemy = null;
            }
        }

        void IRewind.OnRewindApply(RewindEventData data)
        {

        }

        void IRewind.OnRewindEnd(RewindEventData data)
        {
            m_Rewinding--;
        }

        void IDespawn.OnDespawn(DespawnEventData data)
        {
            if (m_Enemy) Events.UnsetTarget(this, m_Enemy);
            m_Enemy = null;
        }

        void IDie.OnDead()
        {
            if (m_Enemy) Events.UnsetTarget(this, m_Enemy);
            m_Enemy = null;
        }

        void Update()
        {
            if(GameManager.instance.IsGameOver())
            {
                if(m_Enemy)
                {
                    Events.UnsetTarget(this, m_Enemy);
                    m_Enemy = null;
                }

                return;
            }

            // A fogged self releases its enemy and does no search. A fogged enemy is released, and
            // the next search waits for the next frame.
            if(m_Target && m_Target.fogged)
            {
                if(m_Enemy)
                {
                    Events.UnsetTarget(this, m_Enemy);
                    m_Enemy = null;
                }

                return;
            }
            else if(m_Enemy && m_Enemy.fogged)
            {
                Events.UnsetTarget(this, m_Enemy);
                m_Enemy = null;
                return;
            }

            // While frozen, the enemy is kept unless the freeze retargets, and no rotation or
            // search happens.
            if(m_Freezing > 0)
            {
                if(m_FreezeRetargets && m_Enemy)
                {
                    Events.UnsetTarget(this, m_Enemy);
                    m_Enemy = null;
                }

                return;
            }

            if(m_Rewinding > 0)
            {
                if (m_Enemy)
                {
                    Events.UnsetTarget(this, m_Enemy);
                    m_Enemy = null;
                }

                return;
            }


            // A target skipped after it was picked is released here. The search below can then
            // choose a new one in this same frame.
            if (m_Enemy)
            {
                if(m_Skip.Contains(m_Enemy))
                {
                    Events.UnsetTarget(this, m_Enemy);
                    m_Enemy = null;
                }
            }

            //Previous target to count
            if(m_Enemy)
            {
                //Rotation
                Transform t = m_Entity.model ? m_Entity.model.transform : m_Entity.transform;
                Vector3 dir = Vector3.zero;

                // Enemies on lane -1 are faced straight ahead in this unit's side direction, not
                // toward their position.
                if(m_Enemy.entity.lane < 0)
                {
                    dir = (m_Entity.player == PlayerType.Human ? Vector3.forward : Vector3.back);
                }
                else
                {
                    dir = (m_Enemy.transform.position - t.position).normalized;
                }
                // Zeroing y keeps the turn horizontal. The Slerp covers only part of the turn each
                // frame, scaled by m_RotationSmooth and frame time.
                dir.y = 0;

                t.rotation = Quaternion.Slerp(t.rotation, Quaternion.LookRotation(dir), Time.deltaTime * m_RotationSmooth);
            }
            else
            {
                // Enemies are looked up under the other player.
                PlayerType pIndex = m_Entity.player == PlayerType.Human ? PlayerType.Cpu : PlayerType.Human;

                // With a buff receiver, the range is multiplied by the range buff. Without one,
                // the multiplier is 1.
                float extraRange = m_BuffReceiver ? m_BuffReceiver.buffs.Get("range") : 1;
                int targetsInRange = GameArea.instance.GetTargetsInRange(pIndex, m_Entity.transform.position, m_Range * extraRange, m_Enemies);

                if (targetsInRange > 0)
                {
                    Target currentTarget = null;
                    float currentDistance = float.MaxValue;

                    foreach (Target e in m_Enemies)
                    {
                        if (e.hp <= 0) continue;

                        if (!CanAttack(e)) continue;

                        if (m_Skip.Contains(e)) continue;

                        float lC = transform.position.z;
                        float lE = e.GetPosition(m_Entity).z;

                        // Distance along Z: same-sign values use their difference, opposite signs
                        // the absolute sum. Example: 3 and 5 give 2, and 3 and -5 also give |3 -
                        // 5| = 2.
                        float distancia = lC * lE >= 0 ? Mathf.Abs(lC - lE) : Mathf.Abs(lC + lE);
                        // The comparison is strictly less, so on a tie the earlier target in the
                        // list wins.
                        if (distancia < currentDistance)
                        {
                            currentTarget = e;
                            currentDistance = distancia;
                        }
                    }

                    if (currentTarget)
                    {
                        m_Enemy = currentTarget;
                        Events.SetTarget(this, m_Enemy);
                        return;
                    }
                }

                if (m_Enemy) Events.UnsetTarget(this, m_Enemy);
                m_Enemy = null;
            }
        }

        private bool CanAttack(Target enemy)
        {
            return ApplyLaneFilter(enemy) && ApplyMorphologyFilter(enemy) && ApplyFogFilter(enemy);
        }

        private bool ApplyLaneFilter(Target enemy)
        {
            if (enemy.entity.lane < 0) return true;//Units on lane -1 are always a target

            // A lane-halves enemy that is not on lane -1 is never accepted, whatever m_LaneRange
            // is.
            if (enemy.entity.allowLaneHalves) return false;

            float lane = m_Entity.lane;
            float enemyLane = enemy.entity.lane;

            // A value of 0 accepts any lane. A negative value accepts only a distance of
            // |m_LaneRange| - 1. A positive value accepts distances 0 up to m_LaneRange - 1.
            // Example: -2 accepts only enemies one lane away, while 2 accepts the same lane and
            // its neighbours.
            switch (m_LaneRange)
            {
                case 0: //All
                    {
                        return true;
                    }
                    
                default:
                    {
                        if (m_LaneRange < 0) return ApplyLaneFilterForRange(lane, enemyLane, Mathf.Abs(m_LaneRange) - 1);
                        else
                        {
                            bool modifier = false;

                            for (int i = 1; i <= m_LaneRange; i++)
                            {
                                modifier |= ApplyLaneFilterForRange(lane, enemyLane, i - 1);
                            }

                            return modifier;
                        }
                    }
            }
        }

        private bool ApplyLaneFilterForRange(float lane, float enemyLane, int laneRange)
        {
            // From a half lane, the distance shrinks by 0.5: from lane 1.5 with laneRange 1,
            // enemies on lanes 1 and 2 match. Matches need exact float equality, which holds for
            // whole and half values.
            float laneDiff = laneRange;
            int lane2 = (int)lane;

            //Check if lane is integer
            if (lane2 != lane)
                laneDiff -= 0.5f;

            int maxLane = GameArea.instance.lanes;

            bool left = (lane - laneDiff == enemyLane);
            bool right = (lane + laneDiff == enemyLane);

            return left || right;
        }

        private bool ApplyMorphologyFilter(Target enemy)
        {
            PropertyProvider def = m_Entity.definition;
            DataProperty prop = def.GetProperty("type");

            if (prop == null) return true;

            switch (prop.intValue)
            {
                //Air troop
                case 2:
                    // Entities whose definition type is 2 only attack lane -1 enemies. Any other
                    // or missing type passes this filter.
                    return enemy.entity.lane < 0;
                default:
                    return true;
            }
        }

        private bool ApplyFogFilter(Target enemy)
        {
            return !enemy.fogged;
        }
    }
}
