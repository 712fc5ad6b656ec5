/*
 * Fills one store tile for a card offer and draws the card's 3D model into the tile through a
 * render texture. InitStoreCardView is the entry point. It looks up the player's offer for the
 * card id and sets the units, price and purchased-state widgets from it. It then loads the card
 * definition for the rarity frame and the model, and finishes with RenderCard. RenderCard reads
 * m_Definition, so it must run after InitStoreCardView has set it. OfferClicked later reuses the
 * stored offer to choose between the buy popup and an already-purchased warning.
 */
using UnityEngine;
using UnityEngine.UI;
using ExitGames.Client.Photon;
using Photon;
using Prime31.ZestKit;
using System;

namespace Interface{
	public class CardStoreView : MonoBehaviour{

		[SerializeField]
		private Text m_LblCardName;
		[SerializeField]
		private Text m_LblCardUnits;
		[SerializeField]
		private Text m_LblCardCost;
		
		[SerializeField]
		private Image m_CardFrame;
		[SerializeField]
		private RawImage m_CardRender;

		[SerializeField]
		private GameObject m_BuyBtn;
		[SerializeField]
		private GameObject m_CardBar;
		[SerializeField]
		private GameObject m_Purchased;

		[SerializeField]
		private Image m_LvlBar;
		[SerializeField]
		private Text m_UnitsForLvlUp;
		[SerializeField]
		private GameObject m_LvlBackground;

		[SerializeField]
		private GameObject m_PurchasedObject;

		private int m_index;
		private Data.Card m_Card;
		private Data.CardDefinition m_Definition;
		private Data.OfferBasicInfo m_Offer;
		private Material m_Material;
		private Material m_RenderMaterial;

		private Game.CardRenderer m_CardRenderer;
		private RenderTexture m_RenderTexture;

		/// <summary>
		/// Gives this tile its own copy of the render material, so setting _GrayscaleAmount here
		/// does not change other RawImages that share the original material.
		/// </summary>
		void Awake(){
			m_RenderMaterial = Instantiate(m_CardRender.material);
			m_CardRender.material = m_RenderMaterial;
		}

		public void InitStoreCardView(Data.Card aCard, int id){
		
			m_Card = aCard;
			m_index = id;

			// Store card offer 
			m_Offer = Game.PlayerManager.Instance.GetOffer(m_Card.id);
			// With no offer for this card id, the units, price and purchased widgets keep whatever
			// state they had before.
			if(m_Offer != null){
				m_LblCardUnits.text = "X" + m_Offer.cardUnits;
				m_LblCardCost.text = m_Offer.offerPrice.ToString();

				// A purchased offer hides the buy button and the level widgets and shows both
				// purchased markers; an unpurchased one does the reverse.
				m_Purchased.SetActive(m_Offer.purchased);

				m_BuyBtn.SetActive(!m_Offer.purchased);
				m_LvlBar.gameObject.SetActive(!m_Offer.purchased);
				m_UnitsForLvlUp.gameObject.SetActive(!m_Offer.purchased);
				m_LvlBackground.SetActive(!m_Offer.purchased);
				m_PurchasedObject.SetActive(m_Offer.purchased);
				m_LblCardCost.color = Color.white;
			}

			// m_Definition must be set here before RenderCard runs, because RenderCard loads the
			// model from it.
			m_Definition = Game.DataManager.Instance.gameDatabase.GetCardDefinition(m_Card.id);
			m_CardFrame.material = Core.Singleton<BattlePreviewManager>.instance.GetRarityMaterial(m_Definition.rarity);

			m_LblCardName.text = Language.Get("CARD_TITLE_" + m_Card.id).ToUpper();

			// The level bar fill and progress text come from the card's own level data, not from
			// the offer.
			m_LvlBar.fillAmount = m_Card.GetCardLvlCoef();
			m_UnitsForLvlUp.text = m_Card.GetCardLvlProgression();
			RenderCard();
		}
		
		/// <summary>
		/// Rebuilds the preview from scratch, destroying the previous model instance and render
		/// texture first so repeated calls do not pile them up.
		/// </summary>
		public void RenderCard(){

			if(m_CardRenderer){
				Destroy(m_CardRenderer.gameObject);
			}

			if (m_RenderTexture)
				Destroy(m_RenderTexture);
			// The render texture is 70x72 with a 16-bit depth buffer, and point filtering keeps
			// its pixels sharp when scaled.
			RenderTexture t = new RenderTexture(70, 72, 16);
			m_RenderTexture = t;
			t.Create();
			t.filterMode = FilterMode.Point;

			m_CardRender.texture = t;
			m_CardRenderer = Instantiate(m_Definition.LoadRender());
			// Each card id gets its own spot in the scene, for example id 2 goes to (40, 1000,
			// 600).
			m_CardRenderer.transform.position = Vector3.right * 20 * (float)m_Card.id + new Vector3(0, 1000, (m_Card.id+1) * 200);

			m_CardRenderer.transform.parent = Core.Singleton<MenuManager>.instance.renders.transform;
			m_CardRenderer.UpdateRenderer(t);

			m_RenderMaterial.SetFloat("_GrayscaleAmount", 0);
			m_CardRenderer.UpdateRenderer(t);
		}

		/// <summary>
		/// Relies on m_Offer having been set by InitStoreCardView.
		/// </summary>
		public void OfferClicked(){

			if(!m_Offer.purchased){
				Core.Singleton<MenuManager>.instance.ShowBuyCardPopUp(m_Card, m_Offer.cardUnits, m_Offer.offerPrice);
			}else{
				Core.Singleton<MenuManager>.instance.ShowWarningMessage(Language.Get("ALREADY_PURCHASED"), 2.0f);
			}
		}
	}
}
