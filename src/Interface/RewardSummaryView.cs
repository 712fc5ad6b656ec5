/*
 * Fills a reward summary panel and draws a 3D preview of the cargo. It first hides every reward
 * slot, then turns slots on in order: credits, then gems, then each card. The preview is a
 * renderer instantiated from a loaded prefab and parented under the menu manager's render root.
 * That renderer draws into a render texture taken from the battle preview manager, which the
 * RawImage then displays. Only one renderer is kept in m_CrateRender, and each new render and
 * OnDestroy destroy the previous one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Game;
using Data;

namespace Interface
{
    public class RewardSummaryView : MonoBehaviour
    {
        [SerializeField]
        private RawImage m_Render;

        [SerializeField]
        private List<SimplifiedRewardView> m_Rewards;

        [Header("Visuals")]
        [SerializeField]
        private Material m_BackgroundMaterial;

        [SerializeField]
        private Image m_Background;

        [SerializeField]
        private Image m_BackgroundCircle;

        /// <summary>
        /// Per-view copy of m_Render's material, made in Awake, so that setting _GrayscaleAmount
        /// affects only this view and not other users of the shared material.
        /// </summary>
        private Material m_RenderMaterial;

		/// <summary>
		/// The single live preview renderer; its GameObject is destroyed before a replacement is
		/// made and when this view is destroyed.
		/// </summary>
		private CrateBoxRenderer m_CrateRender;

        void Awake()
        {
            // Must run before InitRewardSummary, because both render paths call SetFloat on
            // m_RenderMaterial.
            m_RenderMaterial = Object.Instantiate(m_Render.material);
            m_Render.material = m_RenderMaterial;
        }

        void OnDestroy()
        {
            if (m_CrateRender) Destroy (m_CrateRender.gameObject);
        }

        private void RenderCargoShipment()
        {
			// dispose the previous render
			if (m_CrateRender) Destroy (m_CrateRender.gameObject);

			var lRenderTex = Core.Singleton<BattlePreviewManager>.instance.GetCrateRender ();

			m_Render.texture = lRenderTex;

			// Container previews always load container render 0, whatever crateIndex the caller
			// passed.
			m_CrateRender = Object.Instantiate (Utils.LoadContainerRender (0));
			// Fixed world position (20, 100, 200); RenderCrate places its renderer at the same
			// spot, which is why the old renderer is destroyed first.
			m_CrateRender.transform.position = Vector3.right * 20f + new Vector3 (0f, 100f, 200f);
			m_CrateRender.transform.parent = Core.Singleton<MenuManager>.instance.renders.transform;
			m_CrateRender.UpdateRenderer (lRenderTex);
            m_CrateRender.camera.fieldOfView = 30;

			m_RenderMaterial.SetFloat("_GrayscaleAmount", 0);

			// update the renderer
			m_CrateRender.UpdateRenderer(lRenderTex);
        }

        private void RenderCrate(int crateIndex)
        {
            int index = crateIndex;

			// dispose the previous render
			if (m_CrateRender) Destroy (m_CrateRender.gameObject);

            var lRenderTex = Core.Singleton<BattlePreviewManager>.instance.GetCrateRender ();

            m_Render.texture = lRenderTex;
            // Indices 5, 6 and 7 load capsule animation renders 0, 1 and 2 (crateIndex - 5) with a
            // 30 degree field of view; any other index loads the crate render of that same index
            // at 40 degrees.
            if(crateIndex == 5 || crateIndex == 6 || crateIndex == 7)
            {
               m_CrateRender = Object.Instantiate (Utils.LoadCapsuleRenderAnim (crateIndex - 5));
               m_CrateRender.camera.fieldOfView = 30;
            }

            else
            {
			   m_CrateRender = Object.Instantiate (Utils.LoadCrateRender(index));
			   m_CrateRender.camera.fieldOfView = 40;
            }
			m_CrateRender.transform.position = Vector3.right*20f + new Vector3(0f, 100f, 200f);
			m_CrateRender.transform.parent = Core.Singleton<MenuManager>.instance.renders.transform;
			m_CrateRender.UpdateRenderer (lRenderTex);

			m_RenderMaterial.SetFloat("_GrayscaleAmount", 0);

			// update the renderer
			m_CrateRender.UpdateRenderer(lRenderTex);
        }

        public void InitRewardSummary(int crateIndex, CargoRewardType cargoType, int credits, int gems, List<Card> cards, List<int> nCards)
        {
            int rewardCount = 0;

             // set visuals
            m_Background.material = m_BackgroundMaterial;
            m_BackgroundCircle.material = m_BackgroundMaterial;

            // A null slot list counts as zero slots, so the hide loop and the card loop both do
            // nothing.
            int rewardSlotCount = (m_Rewards != null) ? m_Rewards.Count : 0;

            for(int i=0; i<rewardSlotCount; i++)
            {
                m_Rewards[i].gameObject.SetActive(false);
            }

            int cardsCount = (cards != null) ? cards.Count : 0;

            // The running rewardCount is both the slot used and the slot id passed on; for example
            // credits 100, gems 0 and two cards fill slots 0, 1 and 2.
            if(credits > 0)
            {
                m_Rewards[rewardCount].gameObject.SetActive(true);
                m_Rewards[rewardCount].InitRewardItemAsCredits(credits, rewardCount);
                rewardCount++;
            }

            if(gems > 0)
            {
                 m_Rewards[rewardCount].gameObject.SetActive(true);
                 m_Rewards[rewardCount].InitRewardItemAsGems(gems, rewardCount);
                 rewardCount++;
            }

            for(int i = 0; i<cardsCount; i++)
            {   
                // Cards follow credits and gems, and a card whose slot index reaches
                // rewardSlotCount is left out. nCards[i] gives the amount shown for cards[i], so
                // nCards needs at least cards.Count entries.
                int slotIndex = i + rewardCount;
                if(slotIndex < rewardSlotCount)
                {
                    m_Rewards[slotIndex].gameObject.SetActive(true);
                    m_Rewards[slotIndex].InitRewardItemAsCard(cards[i], nCards[i], slotIndex);
                }
            }       

            // Capsule and Crate both go through RenderCrate with crateIndex, Container ignores
            // crateIndex, and any other value only logs, leaving the previous preview in place.
            switch(cargoType)
            {
                case CargoRewardType.Capsule:
                    RenderCrate(crateIndex);
                    break;

                case CargoRewardType.Crate:
                    RenderCrate(crateIndex);
                    break;

                case CargoRewardType.Container: 
                    RenderCargoShipment();
                    break;

                default:
                    Debug.Log("INVALID CARGO REWARD TYPE");
                    break;
            }
        }
    }
}
