/*
 * Plays jump effects at the entity's position: the loaded JumpOutFx on spawn and JumpInFx on
 * despawn. Each is offset against the field direction, and its particles are updated for the
 * player when the entity has a model.
 */
using UnityEngine;

namespace Game
{
    public class EntryFx : MonoBehaviour, ISpawn, IDespawn
    {
        Entity m_Entity;
        ProjectileFx m_FxIn;
        ProjectileFx m_FxOut;

        void Awake()
        {
            m_FxIn = Resources.Load<ProjectileFx>("JumpInFx");
            m_FxOut = Resources.Load<ProjectileFx>("JumpOutFx");
        }
        
        void ISpawn.OnSpawn(SpawnEventData data)
        {
            m_Entity = data.entity;

            InstantiateFx(m_FxOut);
        }

        void IDespawn.OnDespawn(DespawnEventData data)
        {
            InstantiateFx(m_FxIn);
        }

        void InstantiateFx(ProjectileFx fx)
        {
            Model model = m_Entity.model;
            Vector3 position = model ? model.transform.position : transform.position;

            float direction = GameArea.instance.GetFieldDirection(m_Entity.player);
            // This gives half a unit against the field direction along Z. Adding position.y again
            // as the y offset puts the effect at twice the entity's height.
            direction *= -0.5f;

            ProjectileFx instance = Instantiate(fx, position + new Vector3(0, position.y, direction), fx.transform.rotation) as ProjectileFx;

            if (model) instance.UpdateParticles(m_Entity.player);
        }
    }
}
