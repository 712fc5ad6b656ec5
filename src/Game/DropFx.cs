/*
 * Drops a volley of projectiles from the sender's drop point onto the target entity. OnSpawnFx
 * reads the delay, count and rate from the sender's definition, adds level-scaled upgrade
 * attributes and derives the travel time. It then starts Execute, which waits m_Attack seconds and
 * instantiates either one DropInstance or m_Times of them spaced m_Rate apart. Every projectile
 * gets the same start, end and travel time.
 */
using UnityEngine;
using Data;
using System.Collections;
using MEC;
using Core;

using Random = UnityEngine.Random;

namespace Game
{
    public class DropFx : MonoBehaviour, IFxSpawn
    {
        [SerializeField] DropInstance m_Prefab;
        /// <summary>
        /// Seconds waited before the first projectile. It is also subtracted from the area delay to
        /// get the travel time.
        /// </summary>
        [SerializeField] float m_Attack;

        Entity m_Entity;

        float m_Time;
        float m_Times;
        float m_Rate;
        float m_Delay;

        float m_TravelTime;

        Vector3 m_Start;
        Vector3 m_End;

        void IFxSpawn.OnSpawnFx(FxSpawnEventData data)
        {
            m_Entity = data.target;

            PlayerType sIndex = data.sender.player;
            m_Start = GameArea.instance.GetDropPoint(sIndex);
            // The end point is read once here, so projectiles fly to where the target stood when
            // the effect spawned.
            m_End = m_Entity.transform.position;

            PropertyProvider senderDef = data.sender.definition;
            Database db = GameManager.instance.database;
            UpgradeAttributeBlock udef = db.GetUpgradeAttributes(data.sender);

            // Only the zero-time case sets the delay, count and rate. Otherwise the fields keep
            // whatever values they already hold.
            if (data.time == 0)
            {
                m_Delay = senderDef.GetProperty("area_delay").floatValue;
                // Upgrades scale with level: with area_delay 2, an upgrade of 0.1 and level 3, the
                // delay is 2.3.
                m_Delay += udef.GetAttribute("area_delay") * data.sender.level;

                if(senderDef.GetProperty("area_times") != null) m_Times = senderDef.GetProperty("area_times").intValue;
                if (senderDef.GetProperty("area_rate") != null)
                {
                    m_Rate = senderDef.GetProperty("area_rate").floatValue;
                    m_Rate += udef.GetAttribute("area_rate") * data.sender.level;
                }

                // Example: a delay of 2.3 and m_Attack of 0.5 give a travel time of 1.8, so the
                // first drop lands 2.3 seconds after the effect spawns.
                m_TravelTime = m_Delay - m_Attack;
            }
            else Debug.Log("TODO SPAWN FX TIME-BASED");

            StartCoroutine(Execute());
        }

        DropInstance InstantiatePrefab(Vector3 start, Vector3 end, float time)
        {
            DropInstance go = Instantiate(m_Prefab) as DropInstance;

            go.Init(start, end, time);

            return go;
        }  
        
        IEnumerator Execute()
        {
            yield return new WaitForSeconds(m_Attack);

            // A missing or zero area_times falls back to a single drop.
            if(m_Times == 0) InstantiatePrefab(m_Start, m_End, m_TravelTime);
            else
            {
                int n = 0;

                while(n < m_Times)
                {
                    InstantiatePrefab(m_Start, m_End, m_TravelTime);
                    // The wait comes after each drop, so consecutive drops launch, and land,
                    // m_Rate seconds apart.
                    yield return new WaitForSeconds(m_Rate);
                    n++;
                }
            }
        }
    }
}
