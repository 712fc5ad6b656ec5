/*
 * When its entity dies, spawns a named explosion prefab loaded from the Resources Explosions
 * folder, placed at the entity's model and tinted with the model's color. The entity comes from
 * the spawn event, which must arrive before death.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game
{
    public class ExplosionFx : MonoBehaviour, ISpawn, IDie
    {
        [SerializeField]
        string m_ExplosionName;

        Entity m_Entity;

        void ISpawn.OnSpawn(SpawnEventData data)
        {
            m_Entity = data.entity;
        }

        void IDie.OnDead()
        {
            var obj = Resources.Load<Renderer>("Explosions/" + m_ExplosionName);
            var model = m_Entity.model;
            var position = model ? model.transform.position : transform.position;
            // No explosion appears when a model exists but its render component is disabled.
            if (!model || model.render.enabled)
            {
                var instance = (Renderer)Instantiate(obj, position, Quaternion.identity);
                if (model)
                    instance.material.SetColor("_Color", model.color);
            }
        }
    }
}
