/*
 * Moves a visible projectile from the shooter's pivot to the impact point, or fires it at once
 * when there is no bullet model. On shot it copies the pivot pose and either spawns a short-lived
 * muzzle effect or a bullet effect tinted for the sender's player. Each update moves it toward the
 * impact position, and it counts as arriving once it reaches or passes that point. On impact it
 * destroys itself, hits the receiver's force field if the shot meets the shield, and spawns an
 * impact effect.
 */
using UnityEngine;
using DG.Tweening;

namespace Game
{
    public class BulletProjectile : Projectile
    {
        [SerializeField] private ProjectileFx m_BulletPrefab;
        [SerializeField] private GameObject m_ShootPrefab;
        [SerializeField] private ProjectileFx m_ImpactPrefab;
        private ProjectileFx m_Bullet;

        protected override void OnShot()
        {
            var model = m_Receiver.entity.model;
            transform.position = m_Pivot.position;
            transform.rotation = m_Pivot.rotation;
            // Without a bullet prefab only the shoot effect is shown, and m_Bullet stays unset.
            if (!m_BulletPrefab)
            {
                if (m_ShootPrefab)
                {
                    var fx = Instantiate(m_ShootPrefab, transform.position, transform.rotation);
                    // The muzzle effect removes itself after half a second.
                    Destroy(fx, .5f);
                }
                return;
            }
            m_Bullet = Instantiate(m_BulletPrefab);
            // Parented without keeping world position, so the bullet effect follows this transform
            // as it moves.
            m_Bullet.transform.SetParent(transform, false);
            m_Bullet.UpdateParticles(m_Sender.entity.player);
        }

        protected override void OnUpdate()
        {
            // MoveTowards never overshoots, so the per-frame step is at most m_Speed times the
            // frame time.
            transform.position = Vector3.MoveTowards(transform.position, GetImpactPosition(), m_Speed * Time.deltaTime);
        }

        protected override void OnImpacted()
        {
            Destroy(m_Bullet);
            Destroy(gameObject);
            // Past this point the receiver's effects need it to still exist.
            if (!m_Receiver) return;
            if (m_Receiver.forceFieldHit && ImpactsShield()) m_Receiver.forceFieldHit.OnHit(GetImpactPosition());
            if (m_Receiver && m_ImpactPrefab)
            {
                var fx = Instantiate(m_ImpactPrefab, GetImpactPosition(), m_Receiver.transform.rotation);
                fx.UpdateParticles(m_Sender.entity.player);
            }
        }

        protected override bool CheckForImpact()
        {
            // Zero or negative speed means an instant hit.
            if (m_Speed <= 0) return true;
            // A target 10 units from m_Start counts as reached once the projectile is 10 or more
            // units from m_Start, which also covers a target that moved closer.
            bool hasPassed = Vector3.Distance(m_Start, transform.position) >= Vector3.Distance(m_Start, GetImpactPosition());
            if (hasPassed) return true;
            return Vector3.Distance(transform.position, GetImpactPosition()) <= 0.1f;
        }
    }
}
