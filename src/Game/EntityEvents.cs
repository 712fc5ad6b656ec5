/*
 * Defines event payload classes for projectile hits, entity spawn and despawn, damage, buffs,
 * persistent damage, cloaking, targeting and effect spawning. Each is a property bag whose
 * constructor passes null for the EventSystem to BaseEventData. ExplosionFx keeps
 * SpawnEventData.entity, and the area modifiers read SpawnEventData.definition in OnAfterSpawn.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game
{
    public class ProjectileEventData : BaseEventData
    {
        public ProjectileEventData() : base(null) { }
        public Projectile projectile { get; set; }
        public Transform pivot { get; set; }
        public Shoot sender { get; set; }
        public Target receiver { get; set; }
        public float damage { get; set; }
        /// <summary>
        /// The persistent flag travels with its own damage, time and rate values, kept apart from
        /// the one-off damage above.
        /// </summary>
        public bool persistent { get; set; }
        public float persistentDamage { get; set; }
        public float persistentTime { get; set; }
        public float persistentRate { get; set; }
    }

    /// <summary>
    /// Pairs the projectile, shooter and receiver with one damage value and carries no
    /// persistent-damage fields.
    /// </summary>
    public class ProjectileResultEventData : BaseEventData
    {
        public ProjectileResultEventData() : base(null) { }
        public Projectile projectile { get; set; }
        public Shoot sender { get; set; }
        public Target receiver { get; set; }
        public float damage { get; set; }
    }

    public class SpawnEventData : BaseEventData
    {
        public SpawnEventData() : base(null) { }
        public Entity entity { get; set; }
        /// <summary>
        /// Property source that spawn handlers query by key, as the area modifiers do with
        /// GetProperty for their tuning values.
        /// </summary>
        public Data.PropertyProvider definition { get; set; }
        public int level { get; set; }
        public Data.PlayerType player { get; set; }
        public Vector3 position { get; set; }
        public Quaternion rotation { get; set; }
    }

    public class DespawnEventData : BaseEventData
    {
        public DespawnEventData() : base(null) { }
        public Entity entity { get; set; }
    }

    public class DamageEventData : BaseEventData
    {
        public DamageEventData() : base(null) { }
        public float damage { get; set; }
        public Data.WeaponType weapon { get; set; }
        public Entity source { get; set; }
    }

    public class BuffEventData : BaseEventData
    {
        public BuffEventData() : base(null) { }
        public IBuffProvider buff { get; set; }
        public Entity receiver { get; set; }
    }

    public class PersistentDamageEventData : BaseEventData
    {
        public PersistentDamageEventData() : base(null) { }
        public PersistentDamage persistentDamage { get; set; }
    }

    public class CloakEventData : BaseEventData
    {
        public CloakEventData() : base(null) { }
        public Target target { get; set; }
    }

    public class TargetEventData : BaseEventData
    {
        public TargetEventData() : base(null) { }
        public EntityAggro sender { get; set; }
    }

    public class FxSpawnEventData : BaseEventData
    {
        public FxSpawnEventData() : base(null) { }
        public Entity sender { get; set; }
        public Entity target { get; set; }
        public float time { get; set; }
    }

    /// <summary>
    /// Carries no fields beyond those of BaseEventData; the event type alone is the message.
    /// </summary>
    public class FxDespawnEventData : BaseEventData
    {
        public FxDespawnEventData() : base(null) { }
    }
}
