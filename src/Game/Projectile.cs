/*
 * A MonoBehaviour projectile whose flight is set up when IProjectile.OnProjectileShot copies in
 * the sender, receiver, damage, persistent-damage settings and start and target points. After
 * that, Update asks CheckForImpact each frame, and once it returns true, Impact plays the hit
 * sound and raises the hit, damage, kill and persistent-damage events. FixedUpdate drives OnUpdate
 * for subclasses that move the projectile. Subclasses change behaviour through the virtual hooks
 * and position getters. The base CheckForImpact returns true, so a plain Projectile impacts on its
 * first Update.
 */
using UnityEngine;

namespace Game
{
    //Represents any projectile that is shot 
    public class Projectile : MonoBehaviour, IProjectile
    {
  
        /// <summary>
        /// Copied from the sender at shot time. Missile and Ion values make ImpactsShield return
        /// false, so those weapons hit the receiver instead of its shield.
        /// </summary>
        protected Data.WeaponType m_WeaponType;

        protected Transform m_Pivot;

        /// <summary>
        /// Sender and receiver are Unity objects, so tests like !m_Receiver also treat a destroyed
        /// component as missing.
        /// </summary>
        protected Shoot m_Sender;
        protected Target m_Receiver;
        protected float m_Damage;

        protected float m_Speed;
        protected float m_Range;
        protected Vector3 m_Start;
        protected Vector3 m_Target;
        /// <summary>
        /// The shield point captured at shot time, or m_Target if the receiver was unshielded then.
        /// It is used as a fallback once the sender or receiver is gone.
        /// </summary>
        protected Vector3 m_ShieldedTarget;

        /// <summary>
        /// Not cleared in this class, so once set, Impact is called on every later Update while the
        /// object exists.
        /// </summary>
        protected bool m_Impacted;

        /// <summary>
        /// The persistent settings are copied from the shot data, but Impact applies them only when
        /// this flag is set and the receiver's lane is above 0.
        /// </summary>
        protected bool m_DoesPersistentDamage;
        protected float m_PersistentDamage;
        protected float m_PersistentTime;
        protected float m_PersistentRate;
    
        /// <summary>
        /// The sound fields hold keys for AudioController. An empty value means that sound is
        /// skipped.
        /// </summary>
        [SerializeField]
        protected string m_ShotSound;
        [SerializeField]
        protected string m_ImpactSound;
        [SerializeField]
        protected string m_ImpactShieldSound;
        [SerializeField]
        protected string m_PersistentSound;
        [SerializeField]
        protected PersistentDamageFxObjects m_PersistentDamageFxObjects;

        public Data.WeaponType weaponType
        {
            get { return m_WeaponType; }
        }

        /// <summary>
        /// Returns before calling AudioController when the key is null or empty, so sounds left
        /// unset in the inspector are silent.
        /// </summary>
        protected void PlaySound(string sound)
        {
            if (string.IsNullOrEmpty(sound))
            {
                return;
            }
            AudioController.Play(sound);
        }

        protected void StopSound(string sound)
        {
            if (string.IsNullOrEmpty(sound))
            {
                return;
            }
            AudioController.Stop(sound);
        }

        /// <summary>
        /// The order matters. Pivot, sender and receiver must be assigned before the position
        /// getters run, since those read the fields. m_Target must be set before
        /// GetShieldedTargetPosition, which falls back to it. OnShot runs last so overrides see
        /// every field filled.
        /// </summary>
        void IProjectile.OnProjectileShot(ProjectileEventData data)
        {
            m_DoesPersistentDamage = data.persistent;
            m_PersistentTime = data.persistentTime;
            m_PersistentRate = data.persistentRate;
            m_PersistentDamage = data.persistentDamage;


            m_Pivot = data.pivot;
            m_Sender = data.sender;
            m_Receiver = data.receiver;
            m_Damage = data.damage;
            m_Speed = m_Sender.projectileSpeed;
            m_WeaponType = m_Sender.weapon;
            m_Start = GetStartPosition();
            m_Target = GetTargetPosition();
            m_ShieldedTarget = GetShieldedTargetPosition();

            // Taken from the sender's aggro range. The base class stores it but does not read it.
            m_Range = m_Sender.aggro.range;

            PlaySound(m_ShotSound);
            // The persistent sound keeps playing from the shot until OnProjectileStop stops it.
            PlaySound(m_PersistentSound);

            OnShot();
        }

        void IProjectile.OnProjectileStop(ProjectileEventData data)
        {
            StopSound(m_PersistentSound);
            OnStop();
        }

        protected virtual Vector3 GetStartPosition()
        {
            return m_Pivot.position;
        }

        protected virtual Vector3 GetTargetPosition()
        {
            return m_Receiver.GetPosition(m_Sender.entity);
        }

        /// <summary>
        /// Checks only the receiver's shielded flag. Shield activity and weapon type are left to
        /// ImpactsShield.
        /// </summary>
        protected virtual Vector3 GetShieldedTargetPosition()
        {
            return m_Receiver.shielded ? m_Receiver.shield.GetPosition(m_Sender.entity) : m_Target;
        }

        /// <summary>
        /// ImpactsShield is evaluated only when a receiver exists, because it dereferences
        /// m_Receiver. If either side is gone, the cached shot-time points are used. Otherwise both
        /// positions are recomputed live, since they read m_Sender.entity. For example, a destroyed
        /// receiver gives shielded false and returns m_Target.
        /// </summary>
        protected Vector3 GetImpactPosition()
        {
            var shielded = m_Receiver && ImpactsShield();

            if(!m_Receiver || !m_Sender)
            {
                return shielded ? m_ShieldedTarget : m_Target;
            }
            else
            {
                return shielded ? GetShieldedTargetPosition() : GetTargetPosition();
            }
        }

        /// <summary>
        /// True only when all three checks pass: the weapon is not Missile or Ion, the receiver is
        /// shielded, and its shield is active. The caller must ensure m_Receiver is present.
        /// </summary>
        protected bool ImpactsShield()
        {
            if (weaponType == Data.WeaponType.Missile || weaponType == Data.WeaponType.Ion)
                return false;

            if (!m_Receiver.shielded)
                return false;

            var shield = m_Receiver.shield;

            if (!shield.isActive)
                return false;

            return true;
        }

        private void Impact()
        {
            // OnImpacted runs before the receiver checks, so subclasses get the hook even when the
            // receiver is missing or already dead. In those two cases no sound or event follows.
            OnImpacted();

            if(!m_Receiver)
            {
                return;
            }

            if(m_Receiver.dead)
            {
                return;
            }

            var sound = ImpactsShield() ? m_ImpactShieldSound : m_ImpactSound;

            PlaySound(sound);

            // The hit event needs a sender, but the damage event is still raised with a null
            // source entity when the sender is gone.
            if(m_Sender) Events.ProjectileHits(m_Sender, this, m_Receiver, m_Damage);
            Events.Damage(m_Sender ? m_Sender.entity : null, m_Receiver.entity, m_Damage, m_WeaponType);

            // dead is read again after the Damage event, so a kill is reported only if the
            // receiver is dead at that point.
            if( m_Sender && m_Receiver.dead)
            {
                Events.ProjectileKills(m_Sender, this, m_Receiver, m_Damage);
            }

            if (m_DoesPersistentDamage)
            {
                if (m_Receiver.entity.lane > 0)
                {
                    //Apply persistent damage here
                    PersistentDamage newDamage = new PersistentDamage(m_Sender ? m_Sender.entity : null, m_WeaponType, m_PersistentDamage, m_PersistentRate, m_PersistentTime, m_PersistentDamageFxObjects);    
                    Events.SetPersistentDamage(m_Receiver.entity, newDamage);
                }
            }
        }

        private void FixedUpdate()
        {
            // Runs on the physics step, while impact detection runs per frame in Update.
            OnUpdate();
        }

        private void Update()
        {
            // Once the game is over, every projectile removes itself on its next frame without
            // impacting.
            if(Core.PunSingleton<GameManager>.instance.IsGameOver())
            {
                Destroy(gameObject);
                return;
            }

            if(!m_Impacted)
            {
                m_Impacted = CheckForImpact();
            }

            if(m_Impacted)
            {
                Impact();
            }
        }

        protected virtual void OnShot()
        {
        }

        protected virtual void OnImpacted()
        {
        }

        protected virtual void OnUpdate()
        {
        }

        protected virtual void OnStop()
        {
         
        }

        /// <summary>
        /// Returning true makes the base projectile hit instantly. Moving subclasses override this
        /// to report arrival.
        /// </summary>
        protected virtual bool CheckForImpact()
        {
            return true;
        }
    }
}
