/*
 * Holds the hit points and optional regenerating shield of a spawned entity, and turns incoming
 * game events into damage, healing, protection and death. OnSpawn reads base values from the
 * definition plus per-level upgrades and registers with GameArea. Every damage route passes
 * through ApplyDamage, which dispatches by weapon type, clamps both pools and raises Kill at zero.
 * Update counts down protection, ticks persistent damage, fades the hit flash and regenerates or
 * rebuilds the shield, and LateUpdate syncs the shield visual. OnDead and OnDespawn share the
 * m_Dead guard, so cleanup and unsubscription happen once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Data;
using Game.Commands;
using Prime31.ZestKit;

namespace Game
{
	public class Target : MonoBehaviour, IDataBind, IDamage, IPersistentDamage, IDie, ISpawn, IDespawn, ITarget, IEqualizeHull, IHeal, IProtect, IHalver, IFog
	{
		[SerializeField]
		private bool m_Shake;

		/// <summary>
		/// When false, the shield keys are neither exported nor read, sp stays zero, and every
		/// weapon hits the hull directly.
		/// </summary>
		[SerializeField]
		private bool m_Shielded;

		/// <summary>
		/// Enables tracking of the hull in three sections during damage, and the multi-explosion
		/// death sequence.
		/// </summary>
		[SerializeField]
		private bool m_BigExplosion;

		[SerializeField]
		private Shield m_Shield;

        [SerializeField]
        private Forcefield_Mobile m_ForceFieldHit;

		private Entity m_Entity;
		private float m_Hp;
		private float m_BaseHp;
		private float m_Sp;
		private float m_BaseSp;
		private float m_ShieldRegenSpeed;
		/// <summary>
		/// Seconds a broken shield needs before it returns at full strength; zero means it never
		/// returns.
		/// </summary>
		private float m_ShieldFixTime;
		/// <summary>
		/// Strength of the hit flash, set to 1 on each hull hit and eased toward zero by
		/// UpdateHitEffect.
		/// </summary>
		private float m_CurrentBlinkTime;
		/// <summary>
		/// Seconds spent rebuilding a broken shield; reset when the shield breaks or when ion
		/// damage reaches the hull.
		/// </summary>
		private float m_Time;
		/// <summary>
		/// Last shield visual state sent to m_Shield, so Show is called only when that state
		/// changes.
		/// </summary>
		private bool m_LastShieldState;
		/// <summary>
		/// Only its count is read, through beingTargeted, and a nonzero count pauses shield
		/// regeneration.
		/// </summary>
		private List<EntityAggro> m_CurrentlyTargeting = new List<EntityAggro>();

		/// <summary>
		/// Holds at most one entry per source id, checked when an entry is added.
		/// </summary>
		private List<PersistentDamage> m_PersistentDamages = new List<PersistentDamage>();

		private bool m_Dead;
		private bool m_Protected;
		private float m_ProtectedTime;
		private bool m_Fogged;

		private Coroutine m_BigExplosionCoroutine;
		private GameObject[] m_Explosions;

		private TransformShakeTween m_ShakeTween;

		/// <summary>
		/// Hull thirds still standing, from 3 down to 0, for big-explosion targets.
		/// </summary>
		private int m_RemainingSections;

		// IDataBind implementation
		IEnumerable<PropertyDefinition> IDataBind.ExportProperties()
		{
			return GetPropertiesToExport();
		}

		protected virtual IEnumerable<PropertyDefinition> GetPropertiesToExport()
		{
            List<PropertyDefinition> properties = new List<PropertyDefinition>();

            properties.Add(new PropertyDefinition ("hp", PropertyValueType.Float));

            if (m_Shielded)
            {
                properties.Add(new PropertyDefinition ("shield", PropertyValueType.Float));
                properties.Add(new PropertyDefinition ("shield_regen_speed", PropertyValueType.Float));
                properties.Add(new PropertyDefinition ("shield_fix_time", PropertyValueType.Float));
            }
            return properties;
		}


		// public properties
		public Entity entity							{ get { return m_Entity; } }
        public Forcefield_Mobile forceFieldHit 			{ get { return m_ForceFieldHit; } }
		public bool shielded							{ get { return m_Shielded; } }
		public float hp									{ get { return m_Hp; } }
		public float baseHp								{ get { return m_BaseHp; } }
		public float hpNormalized						{ get { return m_Hp / m_BaseHp; } }
		public float sp									{ get { return m_Sp; } }
		public float baseSp								{ get { return m_BaseSp; } }
		/// <summary>
		/// Both properties report 0 when the target has no shield or its fix time is zero.
		/// </summary>
		public float spNormalized						{ get { return m_Shielded == false || m_ShieldFixTime == 0f ? 0f : m_Sp / m_BaseSp; } }
		public float shieldFixTimeNormalized			{ get { return m_Shielded == false || m_ShieldFixTime == 0f ? 0f : m_Time / m_ShieldFixTime; } }
		public bool beingTargeted						{ get { return m_CurrentlyTargeting.Count > 0; } }
		public bool dead								{ get { return m_Dead; } }

		public bool fogged								{ get { return m_Fogged; } }
		public Shield shield							{ get { return m_Shield; } }

		public Coroutine bigExplosionCoroutine 			{ get { return m_BigExplosionCoroutine; } }
		public bool isProtected							{ get { return m_Protected; } }

		// ISpawn implementation
		void ISpawn.OnSpawn(SpawnEventData data)
		{
			m_BigExplosionCoroutine = null;
			m_Dead = false;

			PropertyProvider definition = data.definition;
			Database database = Core.PunSingleton<GameManager>.instance.database;
			UpgradeAttributeBlock upgrade = database.GetUpgradeAttributes (data.entity);

			m_Entity = data.entity;

			m_BaseHp = definition.GetProperty ("hp").floatValue;
			m_BaseHp += upgrade.GetAttribute ("hp") * m_Entity.level;
			m_Hp = m_BaseHp;

			if (m_Shielded)
			{
				m_BaseSp = definition.GetProperty("shield").floatValue;
				// The shield starts empty, so Update treats it as broken and rebuilds it to full
				// once the fix time has passed.
				m_Sp = 0f;
				m_ShieldRegenSpeed = definition.GetProperty("shield_regen_speed").floatValue;
				m_ShieldFixTime = definition.GetProperty("shield_fix_time").floatValue;
				// Starting at true makes the first LateUpdate call m_Shield.Show(false), which
				// matches the empty shield.
				m_LastShieldState = true;

				m_BaseSp += upgrade.GetAttribute ("shield") * m_Entity.level;
				m_ShieldRegenSpeed += upgrade.GetAttribute ("shield_regen_speed") * m_Entity.level;
				m_ShieldFixTime += upgrade.GetAttribute ("shield_fix_time") * m_Entity.level;
			}

			if (m_BigExplosion)
			{
				m_Explosions = Resources.LoadAll<GameObject>("Explosions/Frigate");
				// With three sections, each third of base hp lost changes the star count.
				m_RemainingSections = 3;
			}
			else
			{
				m_RemainingSections = 0;
			}

			// Paired with the Unsubscribe calls in OnDead and OnDespawn.
			Core.PunSingleton<GameArea>.instance.Subscribe (data.player, this);
		}

		void IProtect.OnProtectBegin(ProtectEventData data)
		{
			m_Protected = true;
			m_ProtectedTime = data.time;
		}

		void IFog.OnFogBegin(FogEventData data)
		{
			m_Fogged = true;
		}

		void IFog.OnFogEnd(FogEventData data)
		{
			m_Fogged = false;
		}

		void IProtect.OnProtectEnd(ProtectEventData data)
		{
			m_Protected = false;
		}

		// ITarget implementation
		void ITarget.OnTargetSet(TargetEventData data)
		{
			m_CurrentlyTargeting.Add (null);
		}

		void ITarget.OnTargetUnset(TargetEventData data)
		{
			m_CurrentlyTargeting.Remove (null);
		}

		// IHalver implementation
		void IHalver.OnHalver(HalverEventData data)
		{
			// Takes half the current hull, rounded down; for example, 75 hp loses 37. The damage
			// is routed as laser damage, so an active shield absorbs it instead of the hull.
			float halvedDamage = Mathf.Floor (m_Hp * 0.5f);
			ApplyDamage (Data.WeaponType.Laser, halvedDamage);
		}

		private void OnLaserDamage(float damage)
		{
			// Damage lands on the shield while it has points. Any excess below zero does not carry
			// over to the hull, because ApplyDamage clamps sp afterwards. Breaking the shield
			// restarts the fix timer.
			if (m_Shielded && m_Sp > 0f)
			{
				AudioController.Play ("shield_hit");
				m_Sp -= damage;

				if (m_Sp <= 0f)
				{
					AudioController.Play ("shield_down");
					m_Time = 0f;
				}
			}
			else
			{
				m_Hp -= damage;
				m_CurrentBlinkTime = 1;
				
				DoShake(damage);
			}
		}
		
		/// <summary>
		/// Missile damage bypasses the shield entirely.
		/// </summary>
		private void OnMissileDamage(float damage)
		{
			m_Hp -= damage;
			m_CurrentBlinkTime = 1;
			DoShake(damage);
		}

		private void OnBeamDamage(float damage)
		{
			if (m_Shielded && m_Sp > 0f)
			{
				m_Sp -= damage;

				if (m_Sp <= 0f)
				{
					AudioController.Play ("shield_down");
					m_Time = 0f;
				}
			}
			else
			{
				m_Hp -= damage;
				m_CurrentBlinkTime = 1;
				DoShake(damage);
			}
		}

		/// <summary>
		/// Unlike the other weapons, ion damage to the hull also restarts the shield fix timer,
		/// which delays the shield's return.
		/// </summary>
		private void OnIonDamage(float damage)
		{
			if (m_Shielded && m_Sp > 0f)
			{
				m_Sp -= damage;

				if (m_Sp <= 0f)
				{
					AudioController.Play ("shield_down");
					m_Time = 0f;
				}
			}
			else
			{
				m_Time = 0f;
				m_Hp -= damage;
				m_CurrentBlinkTime = 1;
				DoShake(damage);
			}
		}

		/// <summary>
		/// Zero or negative damage leaves any running shake alone. Otherwise, a running shake is
		/// stopped, and a new one starts only when m_Shake is set and a model exists.
		/// </summary>
		private void DoShake(float damage)
		{
			if (damage <= 0f)
				return;

			if (m_ShakeTween != null)
				m_ShakeTween.stop (true, false);
			
			m_ShakeTween = null;

			if (!m_Shake)
				return;
			
			if (entity.model)
			{
				m_ShakeTween = new TransformShakeTween (entity.model.transform, 0.15f, 0.85f, Vector3.zero);
				m_ShakeTween.start ();
			}
		}
		
		/// <summary>
		/// Plays the same shake as DoShake, but ignores both m_Shake and damage.
		/// </summary>
		public void Shake()
		{
			if (m_ShakeTween != null)
				m_ShakeTween.stop (true, false);
			
			m_ShakeTween = null;
			
			if (entity.model)
			{
				m_ShakeTween = new TransformShakeTween (entity.model.transform, 0.15f, 0.85f, Vector3.zero);
				m_ShakeTween.start ();
			}
		}

		// IPersistentDamage implementation
		void IPersistentDamage.OnPersistentDamageSet(PersistentDamageEventData data)
		{
			// A second effect from the same source is ignored rather than stacked or refreshed.
			foreach (PersistentDamage other in m_PersistentDamages)
				if (other.sourceId == data.persistentDamage.sourceId)
					return;

			m_PersistentDamages.Add (data.persistentDamage);
		}

		void IPersistentDamage.OnPersistentDamageApply(PersistentDamageEventData data)
		{
			PersistentDamage dmg = data.persistentDamage;
			ApplyDamage (dmg.weapon, dmg.damage);
			
			if (m_Entity.hud)
				m_Entity.hud.NotifyPoison ();
		}

		void IPersistentDamage.OnPersistentDamageUnset(PersistentDamageEventData data)
		{
		}

		// IDamage implementation
		void IDamage.OnDamage(DamageEventData data)
		{
			ApplyDamage (data.weapon, data.damage);
		}

		// IHeal implementation
		void IHeal.OnHeal(HealEventData data)
		{
			// Healing is capped at base hp.
			m_Hp = Mathf.Min (m_BaseHp, m_Hp + data.amount);
			
			if (m_Entity.hud)
				m_Entity.hud.NotifyHeal ();
		}

		// IEqualizeHull implementation
		void IEqualizeHull.OnEqualizeHull(EqualizeHullEventData data)
		{
			// Protected targets keep their hull unchanged.
			if (m_Protected)
				return;

			//recalculate the Hp of the target
			if (data.relative)
			{
				// A relative value is a fraction of base hp; for example, 0.25 on a 200 hp target
				// sets the hull to 50.
				m_Hp = Mathf.Clamp (data.hp * m_BaseHp, 0f, m_BaseHp);
			}
			else
			{
				m_Hp = Mathf.Clamp (data.hp, 0f, m_BaseHp);
			}

			//kill target if it's hp reach 0
			if (m_Hp <= 0f)
			{
				Events.Kill (m_Entity);
			}
		}

		// private methods
		private void ApplyDamage(WeaponType weapon, float dmg)
		{
			// Protection blocks every damage route, including persistent and halving damage.
			if (m_Protected)
				return;

			// Hull before the hit, compared afterwards to detect the first hull hit.
			float hp = m_Hp;

			switch (weapon)
			{
				case WeaponType.Laser: OnLaserDamage (dmg); break;
				case WeaponType.Missile: OnMissileDamage (dmg); break;
				case WeaponType.Beam: OnBeamDamage (dmg); break;
				case WeaponType.Ion: OnIonDamage (dmg); break;
				default: OnLaserDamage (dmg); break;
			}

			m_Sp = Mathf.Clamp (m_Sp, 0f, m_BaseSp);
			m_Hp = Mathf.Clamp (m_Hp, 0f, m_BaseHp);

			if (m_BigExplosion)
			{
                
				// Rounds the remaining fraction up into thirds. With a base of 300, 201 hp gives
				// 3, 200 gives 2 and 0 gives 0. Only a change triggers the star animation, and the
				// star count is capped at 2.
				int remainingSections = Mathf.CeilToInt (m_Hp / m_BaseHp * 3f);

				if (remainingSections != m_RemainingSections)
				{
					m_RemainingSections = remainingSections;
                    Debug.Log("Sections : " + remainingSections);
                    Debug.Log("RemainingSections : " + m_RemainingSections);
                    int numStars = Mathf.Clamp (remainingSections, 0, 2);

					Core.PunSingleton<GameManager>.instance.ShowStarAnimation (m_Entity.player, (int) numStars);
				
				}
			}

			if (hp != m_Hp && !BattleManager.firstHullHit)
			{
				// The index arithmetic maps player 0 to 1 and player 1 to 0.
				Metrics.AnalyticsHelper.instance.LogFirstHullHit (((int)m_Entity.player+1) % 2, BattleManager.playerStage, BattleManager.stage);
			}

			if (m_Hp <= 0f)
			{
				Events.Kill (m_Entity);
			}
		}

		// IDespawn implementation
		void IDespawn.OnDespawn(DespawnEventData data)
		{
			// The guard is shared with OnDead, so a target that already died is neither cleaned up
			// nor destroyed twice.
			if (m_Dead)
				return;

			m_Dead = true;

			ConsumePersistentDamage ();
			Core.PunSingleton<GameArea>.instance.Unsubscribe (m_Entity.player, this);
            Destroy(gameObject);
        }

		// IDie implementation
		void IDie.OnDead()
		{
			if (m_Dead)
				return;

			m_Dead = true;
			ConsumePersistentDamage ();
			Core.PunSingleton<GameArea>.instance.Unsubscribe (m_Entity.player, this);

			if (m_BigExplosion)
			{
				// The game object stays alive until the sequence ends, and the running coroutine
				// is exposed through bigExplosionCoroutine.
				m_BigExplosionCoroutine = StartCoroutine (KillWithExplosion ());
            }
            else
            {
				Destroy (gameObject);
			}
		}

		System.Collections.IEnumerator KillWithExplosion()
		{
			Debug.Log("KillWithExplosion");

			// Spawns eight small blasts at random x offsets within 3 units and 2 units up, with
			// 0.05 to 0.3 s between them. The integer Random.Range excludes its upper bound, so
			// these blasts pick from every prefab except the last, which is reserved for the final
			// blast.
			for(int i=0; i<8; i++)
            {
                Debug.Log("Explosion : " + i);
				Vector3 offset = new Vector3(UnityEngine.Random.Range(-3.0f, 3.0f), 2.0f, 0.0f) ;
				GameObject prefab = m_Explosions[UnityEngine.Random.Range(0, m_Explosions.Length-1)];
				Instantiate(prefab, this.transform.position + offset, Quaternion.identity);

				AudioController.Play("explosion");
				yield return new WaitForSeconds(UnityEngine.Random.Range(0.05f, 0.3f));
			}

			Instantiate(m_Explosions[m_Explosions.Length-1], this.transform.position, Quaternion.Euler(0f, 90f, 0f));
			AudioController.Play("explosion");

			Destroy(this.gameObject);
		}

		// MonoBehaviour methods
		private void UpdateHitEffect()
		{
			// Snaps near-zero values to exactly zero, so the shader stops receiving updates.
			if (Mathf.Approximately (m_CurrentBlinkTime, 0.0f))
				m_CurrentBlinkTime = 0.0f;
			
			if (m_CurrentBlinkTime != 0.0f)
			{	
				// Moves the flash toward zero each frame by a fraction equal to twice the smoothed
				// frame time, about 3% of the remaining value at 60 fps.
				m_CurrentBlinkTime = Mathf.Lerp (m_CurrentBlinkTime, 0.0f, 2.0f * Time.smoothDeltaTime);
				m_Entity.model.render.material.SetFloat ("_Shock", m_CurrentBlinkTime);
			}
		}

		private void Update()
		{
			if (GameManager.instance.IsGameOver ())
				return;
			
			// While protected, nothing else updates: persistent damage, the hit flash and the
			// shield all pause. When the countdown runs out, protection ends and ProtectEnd is
			// raised.
			if (m_Protected)
			{
				if (m_ProtectedTime > 0)
					m_ProtectedTime -= Time.deltaTime;
				else
				{
					m_Protected = false;
					Events.ProtectEnd (m_Entity, 0f);
				}

				return;
			}

			ApplyPersistentDamage ();
			UpdateHitEffect ();

			if (m_Shielded == false)
				return;

			// A shield with points regenerates only while nothing targets this target. A broken
			// shield waits out the fix time and then returns at full strength.
			if (m_Sp > 0f && !beingTargeted)
			{
				m_Sp += Time.deltaTime * m_ShieldRegenSpeed;
				m_Sp = Mathf.Min (m_BaseSp, m_Sp);
			}
			else
			{
				if (m_Sp <= 0f && m_ShieldFixTime > 0f)
				{
					m_Time += Time.deltaTime;

					if (m_Time >= m_ShieldFixTime)
					{
						AudioController.Play ("shield_up");
						m_Sp = m_BaseSp;
						m_Time = 0f;
					}
				}
			}
		}

		private void ApplyPersistentDamage()
		{
			for (int i = 0; i < m_PersistentDamages.Count; i ++)
			{
				PersistentDamage dmg = m_PersistentDamages[i];

				if (dmg.expired)
				{
					Events.UnsetPersistentDamage (m_Entity, dmg);
					// Stepping i back after the removal keeps the next entry from being skipped.
					m_PersistentDamages.RemoveAt (i);
					i --;
					continue;
				}

				if (dmg.Tick (Time.deltaTime))
				{
					Events.ApplyPersistentDamage (m_Entity, dmg);
				}
			}
		}

		/// <summary>
		/// Raises an unset event for each remaining effect before clearing the list; called on both
		/// death and despawn.
		/// </summary>
		private void ConsumePersistentDamage()
		{
			for (int i = 0; i < m_PersistentDamages.Count; i ++)
			{
				Events.UnsetPersistentDamage (m_Entity, m_PersistentDamages[i]);
			}

			m_PersistentDamages.Clear ();
		}

		private void LateUpdate()
		{
			UpdateShield ();
		}

		/// <summary>
		/// Calls Show only when the shield crosses between empty and non-empty.
		/// </summary>
		private void UpdateShield()
		{
			if (!m_Shield)
				return;

			bool hasShield = m_Sp > 0f;

			if (m_LastShieldState != hasShield)
			{
				m_Shield.Show (hasShield);
				m_LastShieldState = hasShield;
			}
		}

		public Vector3 GetPosition(Entity entity)
		{
			Vector3 pos = transform.position;

			// For a negative lane, the aim point takes the requester's x, drops by the frigate
			// offset, and shifts in z by the model radius times this player's field direction.
			if (m_Entity.lane < 0)
			{
				pos.x = entity.transform.position.x;
				float zOffset = GameArea.instance.GetFieldDirection (m_Entity.player) * m_Entity.model.radius;
				pos.y -= GameArea.instance.frigateOffset.y;
				pos.z += zOffset;
			}

			return pos;
		}

		/// <summary>
		/// Returns the same z value that GetPosition would produce.
		/// </summary>
		public float GetPositionForward()
		{
			Vector3 pos = transform.position;
			
			if (m_Entity.lane < 0)
			{
				float zOffset = GameArea.instance.GetFieldDirection (m_Entity.player) * m_Entity.model.radius;
				pos.z += zOffset;
			}
			
			return pos.z;
		}


	}
}
