/*
 * Sets up and tears down a spawned unit. The entity spawn call records player, level and
 * definition, reads the faction and optionally instantiates the model. It also places the unit,
 * faces it toward its side of the field, resolves its lane and can create a HUD. The separate
 * ISpawn call registers the unit with the game area under its player. Despawn and death remove the
 * HUD and unregister the unit, and death also destroys the object. Morphing spawns a new entity
 * from another card definition at the same spot and despawns this one. Other components read
 * player, level, definition, model and lane from here.
 */
using UnityEngine;

using Data;
using Core;

using Hashtable = ExitGames.Client.Photon.Hashtable;
using Interface;

namespace Game
{
    public class Entity : MonoBehaviour, IEntitySpawn, ISpawn, IDespawn, IDie, IMorph
    {
        /// <summary>
        /// When set, the lane becomes -1. EntityAggro's lane filter accepts lane -1 targets from
        /// any lane, and type 2 entities only target lane -1 entities.
        /// </summary>
        [Tooltip("Check this to make this entity occupy the whole (width) space, so it can be targeted by everyone (at range)")]
        [SerializeField] bool m_SkipLaneFilter;
        /// <summary>
        /// Passed to the lane lookup. EntityAggro's lane filter rejects enemies with this set
        /// unless their lane is -1.
        /// </summary>
        [SerializeField] bool m_AllowLaneHalves;
        [SerializeField] bool m_HasHud;
        [SerializeField] bool m_SkipAutoRotate;
        [SerializeField] bool m_InstantiateModel = true;
        
        float m_Lane;

        Interface.EntityHUD m_Hud;

        PlayerType m_Player;
        FactionType m_Faction;
        PropertyProvider m_Definition;
        int m_Level;
        Model m_Model;
        bool m_CloakActive;

        public PlayerType player
        {
            get { return m_Player; }
        }

        public FactionType faction
        {
            get { return m_Faction; }
        }

        public bool cloakActive
        {
            get { return m_CloakActive; }
            set { m_CloakActive = value; }
        }

        public int level
        {
            get { return m_Level; }
        }

        public PropertyProvider definition
        {
            get { return m_Definition; }
        }

        public Model model
        {
            get { return m_Model; }
        }

        
        public float lane
        {
            get { return m_Lane; }
        }

        public bool allowLaneHalves
        {
            get { return m_AllowLaneHalves; }
        }

        public Interface.EntityHUD hud
        {
            get { return m_Hud; }
        }

        void IEntitySpawn.OnSpawn(SpawnEventData data)
        {
            m_Player = data.player;
            m_Level = data.level;
            m_Definition = data.definition;

            // A definition without a faction property gets FactionType.Undefined.
            if(m_Definition.GetProperty("faction") != null) m_Faction = (FactionType)m_Definition.GetProperty("faction").intValue;
            else m_Faction = FactionType.Undefined;

            if(m_InstantiateModel)
            {
                Model modelDef = m_Definition.LoadModel();
                // If the definition yields no model, m_Model stays null, and later steps fall back
                // to this transform.
                if (modelDef)
                {
                    m_Model = Instantiate(modelDef);
                    m_Model.transform.SetParent(transform, false);
                }
            }

            // This is a local position, so data.position is relative to the parent.
            transform.localPosition = data.position;

            if (!m_SkipAutoRotate)
            {
                // Human units face +Z and all others face -Z. The model is given the same world
                // rotation.
                transform.rotation = Quaternion.LookRotation(m_Player == PlayerType.Human ? Vector3.forward : Vector3.back);

                if (m_Model)
                    m_Model.transform.rotation = Quaternion.LookRotation(m_Player == PlayerType.Human ? Vector3.forward : Vector3.back);
            }

            // The lane is computed from the position assigned above, so that assignment has to
            // come first.
            if (m_SkipLaneFilter) m_Lane = -1;
            else m_Lane = GameArea.instance.GetLane(transform.position, m_AllowLaneHalves);

            // At most one HUD is created per component. It is parented under the game area's HUD
            // root and bound to the entity from the event.
            if (!m_Hud && m_HasHud)
            {
                EntityHUD hudPrefab = Resources.Load<EntityHUD>("Interface/HUD");
                m_Hud = Instantiate(hudPrefab);
                m_Hud.transform.SetParent((Transform)GameArea.instance.hudParent, false);
                m_Hud.Bind(data.entity);
            }
        }

        void ISpawn.OnSpawn(SpawnEventData data)
        {
            // Uses m_Player, which IEntitySpawn.OnSpawn sets.
            GameArea.instance.Subscribe(m_Player, this);
        }

        void IDespawn.OnDespawn(DespawnEventData data)
        {
            if (m_Hud) Destroy(m_Hud.gameObject);
            GameArea.instance.Unsubscribe(m_Player, this);
        }

        void IDie.OnDead()
        {
            if(m_Hud) Destroy(m_Hud.gameObject);
            GameArea.instance.Unsubscribe(m_Player, this);
            // Unlike despawn, death also destroys the GameObject.
            Destroy(gameObject);
        }

        void IMorph.OnMorph(MorphEventData data)
        {
            PropertyProvider morphProvider = GameManager.instance.database.GetCardDefinition(data.troopId);


            Renderer particle = Resources.Load<Renderer>("Explosions/fx_morph_explosion");
            Model m = model;
            // The model can be turned away from this transform by EntityAggro, so the model's
            // position and rotation are preferred when it exists.
            Vector3 position = m ? m.transform.position : transform.position;
            Instantiate(particle, position, Quaternion.identity);

            // The new entity keeps this one's player and level. This one then goes through the
            // despawn path above.
            Events.SpawnEntity(player, morphProvider, level, position, m ? m.transform.rotation : transform.rotation);
            Events.Despawn(this);
        }
    }
}
