using Data;

namespace Game
{
	/// <summary>
	/// Damage over time left by a projectile: damage every rate seconds until time seconds have
	/// passed. A target keeps one per source.
	/// </summary>
	public class PersistentDamage
	{
		readonly int m_SourceId;
		readonly WeaponType m_Weapon;
		readonly float m_Damage;
		readonly float m_Rate;
		readonly float m_Time;
		float m_Elapsed;
		float m_SinceTick;

		public PersistentDamage(Entity source, WeaponType weapon, float damage, float rate, float time, PersistentDamageFxObjects fx)
		{
			m_SourceId = source ? source.GetInstanceID() : 0;
			m_Weapon = weapon;
			m_Damage = damage;
			m_Rate = rate;
			m_Time = time;
		}

		public int sourceId { get { return m_SourceId; } }
		public WeaponType weapon { get { return m_Weapon; } }
		public float damage { get { return m_Damage; } }
		public bool expired { get { return m_Elapsed >= m_Time; } }

		/// <summary>
		/// Advances the clock; true when a tick of damage is due. Nothing is due once expired.
		/// </summary>
		public bool Tick(float deltaTime)
		{
			if (expired)
				return false;
			m_Elapsed += deltaTime;
			m_SinceTick += deltaTime;
			if (m_SinceTick < m_Rate)
				return false;
			m_SinceTick -= m_Rate;
			return true;
		}
	}
}
