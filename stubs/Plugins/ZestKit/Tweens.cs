// Stands in for prime31 ZestKit (tween library): the value tweens behind the ZK* extension methods.
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Prime31.ZestKit
{
	/// <summary>
	/// Moves a value from "from" to "to" over the duration, after the delay, on the ZestKit
	/// runner. Without prepareForReuse, "from" is the target's value when start is called.
	/// </summary>
	public abstract class Tween<T> : ITween<T> where T : struct
	{
		private object m_Owner;
		private Func<T> m_Get;
		private Action<T> m_Set;
		private T m_From, m_To;
		private bool m_FromOverridden;
		private float m_Duration, m_Delay, m_DelayLeft, m_Elapsed, m_DelayBetweenLoops;
		private int m_Loops, m_LoopsLeft;
		private bool m_Reversed, m_TimeScaleIndependent;
		private EaseType m_EaseType;
		private Action<ITween<T>> m_CompletionHandler;

		internal Tween<T> initialize(object owner, Func<T> get, Action<T> set, T to, float duration)
		{
			m_Owner = owner;
			m_Get = get;
			m_Set = set;
			m_To = to;
			m_Duration = duration;
			return this;
		}

		protected abstract T lerp(T from, T to, float t);

		public ITween<T> setEaseType(EaseType easeType) { m_EaseType = easeType; return this; }
		public ITween<T> setDelay(float delay) { m_Delay = delay; return this; }
		public ITween<T> setCompletionHandler(Action<ITween<T>> tweenCompleted) { m_CompletionHandler = tweenCompleted; return this; }
		/// <summary>
		/// Ignored in this stub: a finished tween is never put back in a cache for reuse, as
		/// ZestKit does when recycling is on.
		/// </summary>
		public ITween<T> setRecycleTween(bool shouldRecycleTween) { return this; }
		public ITween<T> setIsTimeScaleIndependent() { m_TimeScaleIndependent = true; return this; }

		/// <summary>
		/// loopType is ignored here: every loop reverses direction, so RestartFromBeginning acts as
		/// PingPong, unlike ZestKit, which jumps back to the start value.
		/// </summary>
		public ITween<T> setLoops(LoopType loopType, int loops = 1, float delayBetweenLoops = 0f)
		{
			// PingPong: each loop runs the tween once more in the opposite direction.
			m_Loops = loops;
			m_DelayBetweenLoops = delayBetweenLoops;
			return this;
		}

		public ITween<T> prepareForReuse(T from, T to, float duration)
		{
			ZestKit.removeTween(this);
			m_From = from;
			m_FromOverridden = true;
			m_To = to;
			m_Duration = duration;
			m_Delay = m_DelayBetweenLoops = 0f;
			m_Loops = 0;
			m_TimeScaleIndependent = false;
			m_EaseType = EaseType.Linear;
			m_CompletionHandler = null;
			return this;
		}

		public void start()
		{
			if (!m_FromOverridden && m_Get != null && !ZestKit.isDead(m_Owner))
				m_From = m_Get();
			m_DelayLeft = m_Delay;
			m_Elapsed = 0f;
			m_LoopsLeft = m_Loops;
			m_Reversed = false;
			ZestKit.addTween(this);
		}

		public bool isRunning()
		{
			return ZestKit.isRunning(this);
		}

		/// <summary>
		/// With bringToCompletion alone, this stub sets the end value now and never calls the
		/// completion handler; ZestKit instead finishes the tween on its next tick, which calls the
		/// handler.
		/// </summary>
		public void stop(bool bringToCompletion = false, bool bringToCompletionImmediately = false)
		{
			if (!isRunning())
				return;
			ZestKit.removeTween(this);
			if (!bringToCompletion || ZestKit.isDead(m_Owner))
				return;
			m_Set(m_LoopsLeft % 2 == 0 ? (m_Reversed ? m_From : m_To) : (m_Reversed ? m_To : m_From));
			if (bringToCompletionImmediately && m_CompletionHandler != null)
				m_CompletionHandler(this);
		}

		public void recycleSelf()
		{
			ZestKit.removeTween(this);
			m_Owner = null;
			m_Get = null;
			m_Set = null;
			m_CompletionHandler = null;
		}

		public IEnumerator waitForCompletion()
		{
			while (isRunning())
				yield return null;
		}

		public bool tick()
		{
			// A tween whose target was destroyed ends quietly.
			if (m_Set == null || ZestKit.isDead(m_Owner))
				return true;

			float dt = m_TimeScaleIndependent ? Time.unscaledDeltaTime : Time.deltaTime;
			if (m_DelayLeft > 0f)
			{
				m_DelayLeft -= dt;
				if (m_DelayLeft > 0f)
					return false;
				dt = -m_DelayLeft;
				m_DelayLeft = 0f;
			}

			m_Elapsed += dt;
			float t = m_Duration > 0f ? Mathf.Clamp01(m_Elapsed / m_Duration) : 1f;
			float eased = ZestKit.ease(m_EaseType, t);
			m_Set(m_Reversed ? lerp(m_To, m_From, eased) : lerp(m_From, m_To, eased));
			if (t < 1f)
				return false;

			if (m_LoopsLeft > 0)
			{
				m_LoopsLeft--;
				m_Reversed = !m_Reversed;
				m_Elapsed = 0f;
				m_DelayLeft = m_DelayBetweenLoops;
				return false;
			}

			ZestKit.removeTween(this);
			if (m_CompletionHandler != null)
				m_CompletionHandler(this);
			return false;
		}
	}

	public sealed class FloatTween : Tween<float>
	{
		protected override float lerp(float from, float to, float t) { return from + (to - from) * t; }
	}

	public sealed class Vector3Tween : Tween<Vector3>
	{
		protected override Vector3 lerp(Vector3 from, Vector3 to, float t)
		{
			return from + (to - from) * t;
		}
	}

	public sealed class ColorTween : Tween<Color>
	{
		protected override Color lerp(Color from, Color to, float t)
		{
			return new Color(from.r + (to.r - from.r) * t, from.g + (to.g - from.g) * t, from.b + (to.b - from.b) * t, from.a + (to.a - from.a) * t);
		}
	}

	public sealed class QuaternionTween : Tween<Quaternion>
	{
		protected override Quaternion lerp(Quaternion from, Quaternion to, float t)
		{
			// Normalised lerp along the shorter arc; t may leave 0..1 for elastic eases.
			float sign = Quaternion.Dot(from, to) < 0f ? -1f : 1f;
			return new Quaternion(from.x + (sign * to.x - from.x) * t, from.y + (sign * to.y - from.y) * t,
				from.z + (sign * to.z - from.z) * t, from.w + (sign * to.w - from.w) * t).normalized;
		}
	}

	public static class ZestKitExtensions
	{
		public static ITween<float> ZKalphaTo(this CanvasGroup self, float to, float duration = 0.3f)
		{
			return new FloatTween().initialize(self, () => self.alpha, v => self.alpha = v, to, duration);
		}

		public static ITween<float> ZKalphaTo(this Graphic self, float to, float duration = 0.3f)
		{
			return new FloatTween().initialize(self, () => self.color.a, v => { var c = self.color; c.a = v; self.color = c; }, to, duration);
		}

		public static ITween<Color> ZKcolorTo(this Graphic self, Color to, float duration = 0.3f)
		{
			return new ColorTween().initialize(self, () => self.color, v => self.color = v, to, duration);
		}

		public static ITween<float> ZKfloatTo(this Material self, float to, float duration = 0.3f, string propertyName = "_Color")
		{
			return new FloatTween().initialize(self, () => self.GetFloat(propertyName), v => self.SetFloat(propertyName, v), to, duration);
		}

		public static ITween<Vector3> ZKpositionTo(this Transform self, Vector3 to, float duration = 0.3f)
		{
			return new Vector3Tween().initialize(self, () => self.position, v => self.position = v, to, duration);
		}

		public static ITween<Vector3> ZKlocalPositionTo(this Transform self, Vector3 to, float duration = 0.3f)
		{
			return new Vector3Tween().initialize(self, () => self.localPosition, v => self.localPosition = v, to, duration);
		}

		public static ITween<Vector3> ZKlocalScaleTo(this Transform self, Vector3 to, float duration = 0.3f)
		{
			return new Vector3Tween().initialize(self, () => self.localScale, v => self.localScale = v, to, duration);
		}

		public static ITween<Vector3> ZKanchoredPosition3DTo(this RectTransform self, Vector3 to, float duration = 0.3f)
		{
			return new Vector3Tween().initialize(self, () => self.anchoredPosition3D, v => self.anchoredPosition3D = v, to, duration);
		}

		public static ITween<Quaternion> ZKrotationTo(this Transform self, Quaternion to, float duration = 0.3f)
		{
			return new QuaternionTween().initialize(self, () => self.rotation, v => self.rotation = v, to, duration);
		}

		public static ITween<Quaternion> ZKlocalRotationTo(this Transform self, Quaternion to, float duration = 0.3f)
		{
			return new QuaternionTween().initialize(self, () => self.localRotation, v => self.localRotation = v, to, duration);
		}
	}
}
