// Stands in for prime31 ZestKit (tween library): the runner, the interfaces and the ease functions.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31.ZestKit
{
	public enum EaseType { Linear, CubicIn, ElasticIn, ElasticOut, ElasticInOut }

	public enum LoopType { PingPong }

	public interface ITweenable
	{
		// Advances one frame; true once the tweenable is finished and leaves the runner.
		bool tick();
		bool isRunning();
		void start();
		// bringToCompletion: the target jumps to its end value; bringToCompletionImmediately: the
		// completion handler runs too. A tweenable that is not running ignores stop.
		void stop(bool bringToCompletion = false, bool bringToCompletionImmediately = false);
	}

	public interface ITween<T> : ITweenable where T : struct
	{
		void recycleSelf();
		IEnumerator waitForCompletion();
		ITween<T> setEaseType(EaseType easeType);
		ITween<T> setDelay(float delay);
		ITween<T> setLoops(LoopType loopType, int loops = 1, float delayBetweenLoops = 0f);
		ITween<T> setCompletionHandler(Action<ITween<T>> tweenCompleted);
		ITween<T> setRecycleTween(bool shouldRecycleTween);
		ITween<T> setIsTimeScaleIndependent();
		ITween<T> prepareForReuse(T from, T to, float duration);
	}

	/// <summary>
	/// Runs every started tweenable once per frame. Created on first use and kept across scenes.
	/// Tweens whose target is destroyed always end quietly (the babysitter's job).
	/// </summary>
	public class ZestKit : MonoBehaviour
	{
		public static bool enableBabysitter;
		public static bool removeAllTweensOnLevelLoad;

		private static ZestKit s_Instance;
		private readonly List<ITweenable> m_Tweens = new List<ITweenable>();
		private SceneMarker m_SceneMarker;

		// Lives in the current scene, so its end marks a level load.
		private class SceneMarker : MonoBehaviour
		{
			private void OnDestroy()
			{
				if (removeAllTweensOnLevelLoad && s_Instance != null)
					s_Instance.m_Tweens.Clear();
			}
		}

		public static ZestKit instance
		{
			get
			{
				if (s_Instance == null)
				{
					var go = new GameObject("ZestKit");
					DontDestroyOnLoad(go);
					s_Instance = go.AddComponent<ZestKit>();
				}
				return s_Instance;
			}
		}

		internal static void addTween(ITweenable tween)
		{
			if (!instance.m_Tweens.Contains(tween))
				instance.m_Tweens.Add(tween);
		}

		// Removing and querying never create the runner, so teardown code can call them safely.
		internal static void removeTween(ITweenable tween)
		{
			if (s_Instance != null)
				s_Instance.m_Tweens.Remove(tween);
		}

		internal static bool isRunning(ITweenable tween)
		{
			return s_Instance != null && s_Instance.m_Tweens.Contains(tween);
		}

		private void Update()
		{
			if (m_SceneMarker == null)
				m_SceneMarker = new GameObject("ZestKit (scene)").AddComponent<SceneMarker>();
			// A snapshot, so tweens started by a completion handler first tick next frame.
			foreach (var tween in m_Tweens.ToArray())
			{
				if (m_Tweens.Contains(tween) && tween.tick())
					m_Tweens.Remove(tween);
			}
		}

		internal static bool isDead(object target)
		{
			// Unity's == treats a destroyed object as null.
			var obj = target as UnityEngine.Object;
			return target == null || (target is UnityEngine.Object && obj == null);
		}

		internal static float ease(EaseType easeType, float t)
		{
			switch (easeType)
			{
				case EaseType.CubicIn: return t * t * t;
				case EaseType.ElasticIn: return 1f - elasticOut(1f - t);
				case EaseType.ElasticOut: return elasticOut(t);
				case EaseType.ElasticInOut: return t < 0.5f ? 0.5f * (1f - elasticOut(1f - 2f * t)) : 0.5f + 0.5f * elasticOut(2f * t - 1f);
				default: return t;
			}
		}

		private static float elasticOut(float t)
		{
			if (t <= 0f || t >= 1f)
				return Mathf.Clamp01(t);
			const float period = 0.3f;
			return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - period / 4f) * (2 * Math.PI) / period)) + 1f;
		}
	}
}
