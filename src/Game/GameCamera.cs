/*
 * Shakes the camera transform when asked, stopping any shake that is running first so only one
 * shake tween runs at a time.
 */
using UnityEngine;
using Core;
using Data;
using Prime31.ZestKit;

namespace Game
{
	public class GameCamera : Singleton<GameCamera> 
	{
		TransformShakeTween m_ShakeTween;

		void DoShake () 
		{	
			if (m_ShakeTween != null)
			{
				m_ShakeTween.stop (true);
			}

			m_ShakeTween = null;

			m_ShakeTween = new TransformShakeTween(transform, 0.15f, 0.85f);
			m_ShakeTween.start();
		}

		public void Shake ()
		{
			DoShake();
		}

	}
}
