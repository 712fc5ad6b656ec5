/*
 * Spins the object about its local y axis at a constant rate in degrees per second. The rate is
 * either m_RotationSpeed or, with m_AutoSpeed set, a random value from -2 to 2 chosen once at
 * start.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Data;
using Game.Commands;

namespace Game
{
	public class TurnTable : MonoBehaviour
	{
		[SerializeField]
		bool m_AutoSpeed = false;

		[SerializeField]
		float m_RotationSpeed;

		float m_Speed;

		private void Start()
		{
			if (m_AutoSpeed)
				m_Speed = UnityEngine.Random.Range (-2f,2f);
			else	
				m_Speed = m_RotationSpeed;
		}

		private void Update()
		{
			transform.rotation = transform.rotation * Quaternion.Euler (0f,m_Speed * Time.deltaTime,0f);
		}
	}
}
