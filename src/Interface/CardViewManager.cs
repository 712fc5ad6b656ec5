/*
 * Singleton that holds the shared sprites, render textures and rarity lookups that card views read
 * by index. It also tracks the one card currently selected. It turns off multi-touch so that only
 * one card can be held at a time. When a card is selected, it shows that card's description after
 * a delay. A drag beyond a pixel threshold cancels the description or hides it.
 */
using UnityEngine;

namespace Interface
{
	public class CardViewManager : Core.Singleton<CardViewManager>
	{
		[SerializeField]	private 	Core.Distance 			m_DescriptionDistanceThreshold;
		[SerializeField] 	private 	CardDescription 		m_CardDescription 				= null;

		[SerializeField] 	private 	Sprite[] 				m_Sprites = null;
		[SerializeField] 	private 	RenderTexture[] 		m_Renders = null;

		[SerializeField] 	[Range(0f, 1f)] 	private float	m_TimeLeftThreshold		 = 0f;
		[SerializeField] 						private float 	m_DescriptionActivateTime = 0f;


		[Header("Rarity colours")]
		[SerializeField] 	private 	Material[] 				m_RarityMaterials = null;
		[SerializeField] 	private 	Color[] 				m_RarityColours = null;



		[SerializeField] 	private 	Sprite[]				m_MorphologySprites = null;


		private 						Prime31.ZestKit.ActionTask 	m_ActionTask = null;
		private 						CardView 					m_SelectedCard = null;




		// Properties

		public 	CardView 	selectedCard { get { return m_SelectedCard; } }
		public 	float 		timeLeftThreshold { get { return m_TimeLeftThreshold; } }




		// Unity Methods
		protected override void Awake()
		{
			base.Awake();
			Input.multiTouchEnabled = false;
		}

		public Sprite GetSprite(int index)
		{
			return m_Sprites[index];
		}

		public RenderTexture GetRender(int index)
		{
			return m_Renders[index];
		}

		public void SubscribeSelectedCard(CardView cardView)
		{
			m_SelectedCard = cardView;

			// Cancels any pending show from an earlier selection, so only the newest card's
			// description can appear.
			if( m_ActionTask != null )
				m_ActionTask.stop(false, false);

			m_ActionTask = Prime31.ZestKit.ActionTask
				.afterDelay(m_DescriptionActivateTime, this, (task) =>
				{
					var context = task.context as CardViewManager;
					context.m_CardDescription.Show(m_SelectedCard);
				});
		}

		public void UnsubscribeSelectedCard()
		{
			m_SelectedCard = null;

			if( m_ActionTask != null )
				m_ActionTask.stop(false, false);

			m_CardDescription.Hide();
		}

		private void OnDrawGizmosSelected()
		{
			// Draws a marker at the selected card's centre in the editor. The pivot offset is
			// taken off and half the size is added back, with the rect's height mapped onto the
			// world forward axis.
			if( !m_SelectedCard )
				return;

			var rt = m_SelectedCard.transform as RectTransform;

			Vector3 center = rt.position;

			Vector2 	size 	= rt.sizeDelta;
			Vector3 	scale 	= rt.lossyScale;
			Vector2 	pivot 	= rt.pivot;

			center -= Vector3.forward 	* size.y * pivot.y 			* scale.y;
			center -= Vector3.right 	* size.x * pivot.x 			* scale.x;

			center += Vector3.forward 	* size.y * (1f - 0.5f) 		* scale.y;
			center += Vector3.right 	* size.x * (1f - 0.5f) 		* scale.x;

			Gizmos.color = Color.white;
			Gizmos.DrawWireSphere( center, 0.3f );
		}

		private void Update()
		{
			if( !m_SelectedCard )
				return;

			// m_ActionTask is not cleared when it fires, so a long enough drag still hides a
			// description that is already on screen.
			if( m_ActionTask == null )
				return;

			// Both sides are compared squared so no square root is needed. Example: a 20-pixel
			// threshold becomes 400, and a drag delta of (12,16) has a squared length of 400,
			// which is not below it, so the description is hidden.
			float thr = m_DescriptionDistanceThreshold.pixels;
			thr *= thr;

			var drag = m_SelectedCard.drag;
			if( drag.delta.sqrMagnitude < thr )
				return;

			m_ActionTask.stop(false, false);
			m_ActionTask = null;
			m_CardDescription.Hide();
		}


		// Public methods
		public Material GetRarityMaterial(Data.RarityType rarity)
		{
			// Index by the enum's integer value, so the array order must match the order of
			// Data.RarityType.
			return m_RarityMaterials[(int)rarity];
		}

		public Color GetRarityColour(Data.RarityType rarity)
		{
			return m_RarityColours[(int)rarity];
		}


		public Sprite GetMorphologySprite(int index)
		{
			return m_MorphologySprites[index];
		}

	}
}
