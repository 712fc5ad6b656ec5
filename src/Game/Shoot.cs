/*
 * Fires projectiles at the enemy chosen by EntityAggro. On spawn it reads rate, speed and damage
 * from the definition, plus ramp stats for beams and persistent stats when enabled, each raised by
 * an upgrade value times the entity level. Update counts buff-scaled time until a shot is due,
 * then calls FireBegin once per firing run and Fire for each shot. FireEnd stops live projectiles
 * when firing ends through game over, freeze, rewind, fog, despawn, death or losing the target.
 * Freeze and rewind are counters, so nested begin/end pairs balance.
 */
using System.Collections.Generic;
using Core;
using Data;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game
{
	[RequireComponent(typeof(EntityAggro), typeof(BuffReceiver))]
	public class Shoot : MonoBehaviour, IDataBind, ISpawn, IDespawn, IDie, IFreeze, IRewind, IFog
	{
        #region Variables (private)
        private Projectile m_Projectile;
		private Projectile m_PersistentProjectile;
		/// <summary>
		/// Only the latest regular shot is kept here, so FireEnd can stop only that one.
		/// </summary>
		private Projectile m_ProjectileInstance;

		[SerializeField]
		private bool m_OneShot;

		[SerializeField]
		private bool m_DoesPersistentDamage;

		[SerializeField]
		private bool m_SimultaneousShot;

		[SerializeField]
		private string m_ProjectileName;

		[SerializeField]
		private string m_PersistentProjectileName;

		[SerializeField]
		private WeaponType m_Weapon;

		private Entity m_Entity;
		private Target m_Target;
		private EntityAggro m_Aggro;
		/// <summary>
		/// Interval between shots in seconds; m_RateTime counts up toward it.
		/// </summary>
		private float m_Rate;
		private float m_Damage;
		private float m_ProjectileSpeed;
		private float m_RateTime;
		/// <summary>
		/// Length of the current firing run in seconds; it sets the beam ramp step count in Fire.
		/// </summary>
		private float m_Time;
		private float m_RampTime;
		private float m_RampDamage;
		private float m_RampMaxDamage;
		private float m_RampSelfDamage;
		/// <summary>
		/// Damage of the next shot before buffs. FireBegin resets it to m_Damage and beam shots
		/// grow it.
		/// </summary>
		private float m_AccumulatedDamage;
		private bool m_Firing;
		/// <summary>
		/// Round-robin index into the model's weapon pivots.
		/// </summary>
		private int m_Pivot;
		/// <summary>
		/// Nesting counts; Update holds fire while either is above zero.
		/// </summary>
		private int m_Freezing;
		private int m_Rewinding;

		private float m_PersistentDamage;
		private float m_PersistentRate;
		private float m_PersistentTime;

		private BuffReceiver m_BuffReceiver;
		private List<Projectile> m_PersistentProjectileInstances = new List<Projectile>();
		#endregion

		#region Variables (public)
		public Entity entity
        {
			get
            {
				return m_Entity;
			}
		}

		public EntityAggro aggro
        {
			get
            {
				return m_Aggro;
			}
		}

		public bool doesRampDamage
        {
			get
            {
				return m_Weapon == WeaponType.Beam;
			}
		}

		public float rampTime
        {
			get
            {
				return m_RampTime;
			}
		}

		public float rampDamage
        {
			get
            {
				return m_RampDamage;
			}
		}

		public float rampMaxDamage
        {
			get
            {
				return m_RampMaxDamage;
			}
		}

		public float rampSelfDamage
        {
			get
            {
				return m_RampSelfDamage;
			}
		}

		public float rate
        {
			get
            {
				return m_Rate;
			}
		}

		public WeaponType weapon
        {
			get
            {
				return m_Weapon;
			}
		}

		public float normalizedFireTime
        {
			get
            {
				// Fraction of the interval elapsed: 0.3 s into a 1.2 s interval gives 0.25. It
				// stays at or just above 1 while no target is available.
				return (m_RateTime / m_Rate);
			}
		}

		public bool firing
        {
			get
            {
				return m_Firing;
			}
		}

		public float firingTime
        {
			get
            {
				return m_Time;
			}
		}

		public float projectileSpeed
        {
			get
            {
				return m_ProjectileSpeed;
			}
		}

		public float baseDamage
        {
			get
            {
				return m_Damage;
			}
		}

		public float accumulatedDamage
        {
			get
            {
				return m_AccumulatedDamage;
			}
		}
		#endregion
	
        #region Protected/Private Methods
		/// <summary>
		/// Lists the keys that OnSpawn reads, adding the ramp keys only for beams and the
		/// persistent keys only when m_DoesPersistentDamage is set.
		/// </summary>
		IEnumerable<PropertyDefinition> IDataBind.ExportProperties()
		{
			List<PropertyDefinition> properties = new List<PropertyDefinition>();
			properties.Add(new PropertyDefinition("rate", PropertyValueType.Float));
			properties.Add(new PropertyDefinition("projectile_speed", PropertyValueType.Float));
			properties.Add(new PropertyDefinition("dmg", PropertyValueType.Float));

			if (doesRampDamage == true)
			{
				properties.Add(new PropertyDefinition("ramp_time", PropertyValueType.Float));
				properties.Add(new PropertyDefinition("ramp_dmg", PropertyValueType.Float));
				properties.Add(new PropertyDefinition("ramp_max_dmg", PropertyValueType.Float));
				properties.Add(new PropertyDefinition("ramp_self_dmg", PropertyValueType.Float));
			}

			if (m_DoesPersistentDamage == true)
			{
				properties.Add(new PropertyDefinition("persistent_time", PropertyValueType.Float));
				properties.Add(new PropertyDefinition("persistent_rate", PropertyValueType.Float));
				properties.Add(new PropertyDefinition("persistent_dmg", PropertyValueType.Float));
			}

			return properties;
		}

        private void Awake()
		{
			m_Aggro = GetComponent<EntityAggro>();
			m_Target = GetComponent<Target>();
			m_BuffReceiver = GetComponent<BuffReceiver>();
		}

		void ISpawn.OnSpawn(SpawnEventData data)
		{
            m_Entity = data.entity;

			PropertyProvider def = data.definition;
			Database db = GameManager.instance.database;
			UpgradeAttributeBlock upgradeAttributes = db.GetUpgradeAttributes(data.entity);

			m_Rate = def.GetProperty("rate").floatValue;
			m_ProjectileSpeed = def.GetProperty("projectile_speed").floatValue;
			m_Damage = def.GetProperty("dmg").floatValue;

			// Stats grow linearly with level: base rate 1 plus upgrade 0.1 at level 3 gives 1.3.
			m_Rate += upgradeAttributes.GetAttribute("rate") * (float)m_Entity.level;
			m_ProjectileSpeed += upgradeAttributes.GetAttribute("projectile_speed") * (float)m_Entity.level;
			m_Damage += upgradeAttributes.GetAttribute("dmg") * (float)m_Entity.level;

			if (doesRampDamage == true)
			{
				
				m_RampTime = def.GetProperty("ramp_time").floatValue;
				m_RampDamage = def.GetProperty("ramp_dmg").floatValue;
				m_RampMaxDamage = def.GetProperty("ramp_max_dmg").floatValue;
				m_RampSelfDamage = def.GetProperty("ramp_self_dmg").floatValue;
			}

			// The upgrade terms are added even when the base block above was skipped, so these
			// stats then come from upgrades alone.
			m_RampTime += upgradeAttributes.GetAttribute("ramp_time") * (float)m_Entity.level;
			m_RampDamage += upgradeAttributes.GetAttribute("ramp_dmg") * (float)m_Entity.level;
			m_RampMaxDamage += upgradeAttributes.GetAttribute("ramp_max_dmg") * (float)m_Entity.level;
			m_RampSelfDamage += upgradeAttributes.GetAttribute("ramp_self_dmg") * (float)m_Entity.level;

			if (m_DoesPersistentDamage == true)
			{
				m_PersistentDamage = def.GetProperty("persistent_dmg").floatValue;
				m_PersistentRate = def.GetProperty("persistent_rate").floatValue;
				m_PersistentTime = def.GetProperty("persistent_time").floatValue;
			}

			m_PersistentDamage += upgradeAttributes.GetAttribute("persistent_dmg") * (float)m_Entity.level;
			m_PersistentRate += upgradeAttributes.GetAttribute("persistent_rate") * (float)m_Entity.level;
			m_PersistentTime += upgradeAttributes.GetAttribute("persistent_time") * (float)m_Entity.level;
		}
		
		void IFreeze.OnFreezeBegin(FreezeEventData data)
		{
			m_Freezing++;
		}
		
		void IFreeze.OnFreezeEnd(FreezeEventData data)
		{
			m_Freezing--;
		}

		void IRewind.OnRewindBegin(RewindEventData data)
		{
			m_Rewinding++;
		}
		
		void IRewind.OnRewindApply(RewindEventData data)
        {

        }

		void IRewind.OnRewindEnd(RewindEventData data)
		{
			m_Rewinding--;
		}
		
		/// <summary>
		/// Ends a running burst as soon as fog begins; Update also holds fire while the own Target
		/// is fogged.
		/// </summary>
		void IFog.OnFogBegin(FogEventData data)
		{
			if (m_Firing == true)
			{
				FireEnd();
				m_Firing = false;
			}
		}
		
		void IFog.OnFogEnd(FogEventData data)
		{
		}

		void IDespawn.OnDespawn(DespawnEventData data)
		{
			if (m_Firing == true)
			{
				FireEnd();
				m_Firing = false;
			}
		}
		
		void IDie.OnDead()
		{
			if (m_Firing == true)
			{
				FireEnd();
				m_Firing = false;
			}
		}
		
		private void Start()
		{
			LoadProjectiles();
		}

		private void LoadProjectiles()
		{
			// Projectiles load from Resources/Projectiles by name. A missing one only logs a
			// warning and leaves the field null.
			m_Projectile = Resources.Load<Projectile>("Projectiles/" + m_ProjectileName);

			if (m_Projectile == false)
			{
				Debug.LogWarning("Projectile " + m_ProjectileName + " not found");
			}

			// Without a persistent projectile name, FireBegin spawns no persistent projectiles.
			if (string.IsNullOrEmpty(m_PersistentProjectileName))
			{
				return;
			}

			m_PersistentProjectile = Resources.Load<Projectile>("Projectiles/" + m_PersistentProjectileName);

			if (m_PersistentProjectile == false)
			{
				Debug.LogWarning("Projectile " + m_PersistentProjectileName + " not found");
			}
		}
		
		private void EndFiring()
		{
			// Resetting the timer means the full interval must pass again after any hold before
			// the next shot.
			m_RateTime = 0f;

			if (m_Firing == true)
			{
				FireEnd();
				m_Firing = false;
			}
		}
		
		private void Update()
		{
			if (GameManager.instance.IsGameOver() == true)
			{
				EndFiring();
				return;
			}
						
			if (m_Freezing > 0)
			{
				EndFiring();
				return;
			}
						
			if (m_Rewinding > 0)
			{
				EndFiring();
				return;
			}

			if (m_Target && m_Target.fogged == true)
			{
				EndFiring();
				return;
			}
						
			if (m_Firing == true)
			{
				m_Time += Time.deltaTime;
			}
			else
			{
				m_Time = 0f;
			}
						
			// Until the interval has passed, time advances scaled by the rate buff, so a factor of
			// 2 halves the wait. The shot itself happens on a later frame.
			if (m_RateTime < m_Rate)
			{
				float rateFactor = m_BuffReceiver ? m_BuffReceiver.buffs.Get("rate") : 1f;
				m_RateTime += (rateFactor * Time.deltaTime);
				return;
			}
						
			Target target = m_Aggro.enemy;

			// With no enemy, m_RateTime stays at or above m_Rate, so the first frame with a target
			// fires at once.
			if (target == false)
			{
				if (m_Firing == true)
				{
					FireEnd();
					m_Firing = false;
				}

				return;
			}

			// Subtracting keeps the overshoot: rate 1 with m_RateTime 1.05 leaves 0.05 toward the
			// next shot.
			m_RateTime -= m_Rate;
						
			if (m_Firing == false)
			{
				FireBegin(target);
				m_Firing = true;
			}
						
			// Simultaneous mode fires once per weapon pivot in the same frame, and Fire's
			// round-robin gives each pivot one shot.
			if (m_SimultaneousShot == true)
			{
				for (int i = 0; i < m_Entity.model.weaponPivots.Count; i++)
				{
					Fire(target);
				}
			}
			else
			{
				Fire(target);
			}
		}
		private void FireBegin(Target target)
		{
			// Each run starts from base damage, so beam ramp-up is lost whenever firing stops.
			// Persistent projectiles are created once per pivot with zero damage.
			m_AccumulatedDamage = m_Damage;

			if (m_PersistentProjectile)
			{
				foreach (Transform pivot in m_Entity.model.weaponPivots)
				{
					m_PersistentProjectileInstances.Add(Events.ShootProjectile(m_PersistentProjectile, pivot, this, target, 0f));
				}
			}
		}

		private void FireEnd()
		{
			if (m_ProjectileInstance)
			{
				Events.StopProjectile(this, m_ProjectileInstance);
			}

			foreach (Projectile projectileInstance in m_PersistentProjectileInstances)
			{
				if (projectileInstance)
				{
					Events.StopProjectile(this, projectileInstance);
				}
			}

			// Clearing after stopping makes the next run start with a fresh set of persistent
			// instances.
			m_PersistentProjectileInstances.Clear();
		}
		
		private void Fire(Target target)
		{
			float damage = m_AccumulatedDamage;
			Transform pivot;
			
			if (m_Entity.model)
			{
				// The modulo keeps the index valid if the pivot count changed. With 3 pivots,
				// shots cycle 0, 1, 2, 0.
				m_Pivot %= m_Entity.model.weaponPivots.Count;
				pivot = m_Entity.model.weaponPivots[m_Pivot];
				m_Pivot++;
			}
			else
			{
				pivot = m_Entity.transform;
			}

			// The buff scales only this shot; m_AccumulatedDamage itself stays unbuffed.
			float buffFactor = m_BuffReceiver ? m_BuffReceiver.buffs.Get("dmg") : 1f;
			damage *= buffFactor;

			if (m_DoesPersistentDamage)
			{
				m_ProjectileInstance = Events.ShootPersistentProjectile(m_Projectile, pivot, this, target, damage, m_PersistentDamage, m_PersistentRate, m_PersistentTime);
			}
			else
			{
				m_ProjectileInstance = Events.ShootProjectile(m_Projectile, pivot, this, target, damage);
			}
			
			Events.Shoot(m_Entity);
			
			if (doesRampDamage == true)
			{
				// Each beam shot damages the firing entity itself by m_RampSelfDamage.
				Events.Damage(m_Entity, m_Entity, m_RampSelfDamage, WeaponType.Laser);
				// Ramp steps grow with run length. With ramp time 2 and m_Time 5, count is 3, so 3
				// × ramp damage is added, then capped at m_RampMaxDamage.
				int count = (int)(m_Time / m_RampTime) + 1;
				m_AccumulatedDamage += (count * m_RampDamage);
				m_AccumulatedDamage = Mathf.Min(m_AccumulatedDamage, m_RampMaxDamage);
			}

			if (m_OneShot == true)
			{
				// One-shot weapons tell aggro to skip this target after a single shot.
				m_Aggro.Skip(target);
			}
		}
		#endregion
	}
}
