/*
 * Drives one card in the player's battle hand, from its look to dragging it onto the field to
 * deploy it. Init binds a Data.Card and sets the type sprite, shared render texture, model
 * instance, level, name and rarity colours. Update runs every frame and syncs draggability from
 * GameManager, greys out the card until it is ready, fills the cooldown overlay and pulses the
 * card once when it becomes ready. The pointer and drag handlers show and hide the human player's
 * GameArea renders and track m_InGameArea. UpdateRender reads that flag to switch between the card
 * face and the see-through drag state, and OnEndDrag uses it to decide on Deploy.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using UnityEngine.AI;
using ExitGames.Client.Photon;
using Photon;
using Prime31.ZestKit;
using System;

namespace Interface{
	public class CardView : MonoBehaviour,
		IBeginDragHandler, IDragHandler, IEndDragHandler,
		IPointerDownHandler, IPointerUpHandler{

		private Data.Card m_Card;
		public Data.Card card{
			get {return m_Card;}
			set {m_Card = value;}
		}

		private Data.CardDefinition m_Definition;

		[SerializeField]
		private Image m_Background;
		[SerializeField]
		private Image m_Image;

		[SerializeField]
		private CanvasGroup m_Active;

		[SerializeField]
		private RawImage m_Render;

		[SerializeField]
		private Image m_Overlay;

		[SerializeField]
		private RectTransform m_GameArea;
		public RectTransform gameArea{
			get {return m_GameArea;}
		}

		[SerializeField]
		private float m_ActiveTime;
		[SerializeField]
		private EaseType m_ActiveEase;

		[SerializeField, Range(0.0f,1.0f)]
		private float m_DragOpacity;

		[SerializeField]
		private CanvasGroup m_Hint;

		[Header("New card parts")]
		[SerializeField]
		private Text m_LblCardLvl;
		[SerializeField]
		private Text m_LblCardName;
		[SerializeField]
		private Image m_BackgroundName;
		[SerializeField]
		private Image m_Frame;
		[SerializeField]
		private Image m_MorphologyIcon;
		[SerializeField]
		private Image m_MorphologyBack;

		[Header("Morphology")]
		[SerializeField]
		private GameObject m_MorphologyType;

		private bool m_InGameArea;
		public bool inGameArea{
			get {return m_InGameArea;}
		}

		private Material m_Material;
		private Material m_RenderMaterial;
		public Material material{
			get {return m_Material;}
		}

		private Drag m_Drag;
		public Drag drag{
			get {return m_Drag;}
		}

		private Game.CardRenderer m_CardRenderer;
		public Data.CardDefinition cardDefinition{
			get {return m_Definition;}
		}

		/// <summary>
		/// Copies both materials so each card's greyscale setting stays its own. It also caches the
		/// Drag component, which the handlers and Update use without null checks.
		/// </summary>
		void Awake(){
			m_Material = Instantiate(m_Image.material);
			m_Image.material = m_Material;
			m_RenderMaterial = Instantiate(m_Render.material);
			m_Render.material = m_RenderMaterial;
			m_Drag = GetComponent<Drag>();

			if(m_Hint){
				m_Hint.alpha = 0;
			}
		}


		void UpdateMaterial(){

			CardViewManager manager = Core.Singleton<CardViewManager>.instance;

			int type = m_Definition.GetProperty ("type").intValue;
			m_Image.sprite= manager.GetSprite(type);
		}

		/// <summary>
		/// Must run before the first Update, since Update reads m_Card and both materials use
		/// m_Definition through the greyscale path.
		/// </summary>
		public void Init(Data.Card card){

			m_Card = card;
			m_Definition = Core.PunSingleton<Game.GameManager>.instance.GetCardDefinition(m_Card.id);
			UpdateMaterial();

			if(m_CardRenderer){
				Destroy(m_CardRenderer.gameObject);
			}

			// The render texture comes from CardViewManager by card type, so cards of the same
			// type share one texture.
			RenderTexture t = Core.Singleton<CardViewManager>.instance.GetRender(GetRenderTextureIndex());
			m_Render.texture = t;
			m_CardRenderer = Instantiate(m_Definition.LoadRender());
			// Spreads model instances 200 units apart along x by card id, for example id 3 sits at
			// x = 600.
			m_CardRenderer.transform.position = Vector3.right * 200 * m_Card.id;
			m_CardRenderer.UpdateRenderer(t);

			// The level is stored zero-based and shown one-based with two digits, for example
			// level 0 shows "01".
			m_LblCardLvl.text = (m_Card.level+1).ToString("00");
			m_Frame.material = Core.Singleton<CardViewManager>.instance.GetRarityMaterial(m_Definition.rarity);
			m_LblCardName.color = Color.black;
			m_LblCardName.text = Language.Get("CARD_TITLE_" + m_Card.id).ToUpper();
			m_BackgroundName.color = Core.Singleton<CardViewManager>.instance.GetRarityColour(m_Definition.rarity);

			UpdateMorphologySprite();
		}

		public void ShowMorphologyType(){
			m_MorphologyType.SetActive(true);
		}

		public void HideMorphologyType(){
			m_MorphologyType.SetActive(false);
		}

		void UpdateMorphologySprite(){

			CardViewManager manager = Core.Singleton<CardViewManager>.instance;

			int type = m_Definition.GetProperty ("type").intValue;
			m_MorphologyIcon.sprite= manager.GetMorphologySprite(GetRenderTextureIndex());

			if(m_MorphologyBack != null){
				m_MorphologyBack.material = Core.Singleton<CardViewManager>.instance.GetRarityMaterial(m_Definition.rarity);
			}
		}

		/// <summary>
		/// Maps card type to the slot used for both the render texture and the morphology sprite;
		/// any other type gives -1.
		/// </summary>
		int GetRenderTextureIndex(){
			switch(m_Definition.GetProperty ("type").intValue){
				case (int)Data.CardType.Aggressive: return 1;
				case (int)Data.CardType.Defensive: return 0;
				case (int)Data.CardType.Ranged: return 3;
				case (int)Data.CardType.Support: return 2;
			}
			return -1;
		}

		/// <summary>
		/// The card is registered as selected before the drag check, so it is selected even when it
		/// cannot be dragged.
		/// </summary>
		void IPointerDownHandler.OnPointerDown(PointerEventData eventData){

			Core.Singleton<CardViewManager>.instance.SubscribeSelectedCard(this);

			if(!m_Drag.CanDrag()){
				return;
			}

			Core.PunSingleton<Game.GameArea>.instance.ShowRenders(Data.PlayerType.Human);
		}

		void IPointerUpHandler.OnPointerUp(PointerEventData eventData){

			Core.PunSingleton<Game.GameArea>.instance.HideRenders(Data.PlayerType.Human);
			Core.Singleton<CardViewManager>.instance.UnsubscribeSelectedCard();
		}

		void IBeginDragHandler.OnBeginDrag(PointerEventData eventData){

			if(!m_Drag.CanDrag()){
				return;
			}
		}

		void IDragHandler.OnDrag(PointerEventData eventData){

			if(!m_Drag.CanDrag()){
				return;
			}

			// The renders are refreshed only when the pointer crosses the game-area border, not on
			// every drag event.
			bool inArea = RectTransformUtility.RectangleContainsScreenPoint(m_GameArea, eventData.position, eventData.pressEventCamera);
			if(inArea != m_InGameArea){
				m_InGameArea = inArea;
				UpdateRender();
			}

			Core.PunSingleton<Game.GameArea>.instance.ShowRenders(Data.PlayerType.Human);
		}

		void IEndDragHandler.OnEndDrag(PointerEventData eventData){

			if(!m_Drag.CanDrag()){
				return;
			}
		
			// A drop deploys when the card is ready, or when its timer is within the threshold of
			// full. With a threshold of 0.1, a normalizedTime of 0.95 deploys and 0.85 does not.
			if(m_InGameArea){
				float time = m_Card.normalizedTime;

				bool countdownOff = m_Card.ready;
				bool timeLeftOver = countdownOff || time >= 1.0f - Core.Singleton<CardViewManager>.instance.timeLeftThreshold;

				// Only move if the countdown is off or if there is a time left threshold
				if(timeLeftOver){
					Core.PunSingleton<Game.GameArea>.instance.Deploy(m_Card, Data.PlayerType.Human, eventData.position);
				}
			}

			// Resets to out-of-area after every drop, deployed or not, so the card face and full
			// opacity come back.
			m_InGameArea = false;

			UpdateRender();
			Core.PunSingleton<Game.GameArea>.instance.HideRenders(Data.PlayerType.Human);
		}

		/// <summary>
		/// Inside the game area the card face and background are hidden, the group fades to
		/// m_DragOpacity and the hint shows. Outside, the card is restored to full opacity.
		/// </summary>
		void UpdateRender(){

			Image backgroundImage = m_Image;
			bool enableImage = !m_InGameArea;

			m_Background.enabled = enableImage;
			backgroundImage.enabled = enableImage;

			if(m_InGameArea){

				m_Drag.canvasGroup.alpha = m_DragOpacity;
				if(m_Hint){
					m_Hint.alpha = 1;
				}
			}else{

				m_Drag.canvasGroup.alpha = 1.0f;

				if(m_Hint){
					m_Hint.alpha = 0;
				}

				Core.PunSingleton<Game.GameArea>.instance.ShowRenders(Data.PlayerType.Human);
			}
		}

		void Update(){

			float time = m_Card.normalizedTime;
			bool ready = m_Card.ready;

			// Draggability is refreshed every frame from GameManager, and all drag handlers check
			// it.
			m_Drag.CanDrag(Core.PunSingleton<Game.GameManager>.instance.PlayerCanDragCard());
			
			// The pulse plays only on a change from not ready to ready, once per change.
			if(m_IsReady != ready){

				if(ready){
					m_Active.ZKalphaTo(1, m_ActiveTime).setEaseType(m_ActiveEase)
						.setLoops(LoopType.PingPong, 1, 0)
						.start();
				}
			
				m_IsReady = ready;
			}

			// A ready card is drawn in full colour; otherwise both the card image and the model
			// render take GameManager's grayscale amount.
			float greyscale = ready ? 0.0f : Core.PunSingleton<Game.GameManager>.instance.grayscaleAmount;
			m_Material.SetFloat("_GrayscaleAmount", greyscale);

			
			
			m_RenderMaterial.SetFloat("_GrayscaleAmount", greyscale);

			m_Overlay.gameObject.SetActive(!ready);
			// The overlay shrinks as the timer runs, for example normalizedTime 0.25 leaves it
			// 0.75 full.
			m_Overlay.fillAmount = 1.0f - time;
		}
		/// <summary>
		/// Starts false, so a card that is already ready on its first frame still pulses.
		/// </summary>
		bool m_IsReady;
	}
}
