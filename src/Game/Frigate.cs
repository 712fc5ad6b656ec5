/*
 * Builds a frigate's turrets from the layout in the frigate spawn event and kills them all when
 * the frigate dies. Each turret is spawned for the frigate's player and level at the model pivot
 * picked by the turret's position index, then parented so it moves with the frigate.
 */
using UnityEngine;

namespace Game
{
    [RequireComponent(typeof(Target))]
    public class Frigate : MonoBehaviour, IDie, IFrigateSpawn
    {
        [SerializeField]
        GameObject m_Shield;

        Target m_Target;

        System.Collections.Generic.List<Entity> m_Turrets = new System.Collections.Generic.List<Entity>();

        public Target target
        {
            get { return m_Target; }
        }

        void Awake()
        {
            m_Target = GetComponent<Target>();
        }

        void IFrigateSpawn.OnFrigateSpawn(FrigateSpawnEventData data)
        {
            var layout = data.turretSetLayout;
            foreach (var i in layout.turrets)
            {
                var def = GameManager.instance.database.GetTurretDefinition(i.turretId);
                var model = data.entity.model.turretPivots[i.GetPositionIndex()];
                var ent = Events.SpawnEntity(data.entity.player, def, data.entity.level, model);

                // Both reparent calls keep the world pose: the entity follows the frigate, and its
                // model follows the pivot on the frigate's model.
                ent.transform.SetParent(transform, true);
                ent.model.transform.SetParent(model, true);
                m_Turrets.Add(ent);
            }
        }

        void IDie.OnDead()
        {
            foreach (var i in m_Turrets)
            {
                Events.Kill(i);
            }
        }

        /// <summary>
        /// Only turns the shield renderer on; nothing here turns it off, and a missing shield or
        /// renderer is ignored.
        /// </summary>
        public void ActiveShield()
        {
            if(m_Shield != null)
            {
                var render = m_Shield.GetComponent<Renderer>();
                if(render != null)
                {
                    render.enabled = true;
                }
            }
        }
    }
}
