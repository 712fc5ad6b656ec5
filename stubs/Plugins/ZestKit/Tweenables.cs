// Stands in for prime31 ZestKit (tween library): tweenables that are not value tweens.
using System;
using UnityEngine;

namespace Prime31.ZestKit
{
	public abstract class AbstractTweenable : ITweenable
	{
		public abstract bool tick();

		public bool isRunning()
		{
			return ZestKit.isRunning(this);
		}

		public virtual void start()
		{
			ZestKit.addTween(this);
		}

		public virtual void stop(bool bringToCompletion = false, bool bringToCompletionImmediately = false)
		{
			ZestKit.removeTween(this);
		}
	}

	/// <summary>
	/// Calls its action once the delay has passed, unless stopped first.
	/// </summary>
	public class ActionTask : AbstractTweenable
	{
		private Action<ActionTask> m_Action;
		private float m_DelayLeft;
		private object m_Context;

		public object context
		{
			get { return m_Context; }
		}

		public static ActionTask afterDelay(float initialDelay, object context, Action<ActionTask> action)
		{
			var task = new ActionTask { m_DelayLeft = initialDelay, m_Context = context, m_Action = action };
			task.start();
			return task;
		}

		public override bool tick()
		{
			if (m_Context is UnityEngine.Object && ZestKit.isDead(m_Context))
				return true;
			m_DelayLeft -= Time.deltaTime;
			if (m_DelayLeft > 0f)
				return false;
			ZestKit.removeTween(this);
			m_Action(this);
			return false;
		}
	}

	public class TweenChain
	{
	}

	/// <summary>
	/// Shakes a transform around its local position with an intensity that shrinks each frame by
	/// the degradation factor, then puts the transform back.
	/// </summary>
	public class TransformShakeTween : AbstractTweenable
	{
		private const float k_MinIntensity = 0.01f;

		private readonly Transform m_Transform;
		private readonly Vector3 m_Direction;
		private readonly float m_Degradation;
		private float m_Intensity;
		private Vector3 m_Origin;

		public TransformShakeTween(Transform transform, float shakeIntensity = 0.3f, float shakeDegredation = 0.01f, Vector3 shakeDirection = default(Vector3))
		{
			m_Transform = transform;
			m_Intensity = shakeIntensity;
			m_Degradation = shakeDegredation;
			m_Direction = shakeDirection;
		}

		public override void start()
		{
			if (ZestKit.isDead(m_Transform))
				return;
			m_Origin = m_Transform.localPosition;
			base.start();
		}

		public override void stop(bool bringToCompletion = false, bool bringToCompletionImmediately = false)
		{
			if (bringToCompletion && isRunning() && !ZestKit.isDead(m_Transform))
				m_Transform.localPosition = m_Origin;
			base.stop(bringToCompletion, bringToCompletionImmediately);
		}

		public override bool tick()
		{
			if (ZestKit.isDead(m_Transform))
				return true;
			if (m_Intensity < k_MinIntensity)
			{
				m_Transform.localPosition = m_Origin;
				return true;
			}
			Vector3 offset = m_Direction == Vector3.zero
				? new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f))
				: m_Direction * UnityEngine.Random.Range(-1f, 1f);
			m_Transform.localPosition = m_Origin + offset * m_Intensity;
			m_Intensity *= m_Degradation;
			return false;
		}
	}
}
