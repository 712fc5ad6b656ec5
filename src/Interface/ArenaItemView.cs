/*
 * Fills one arena entry in a sector list. It shows a header with the number, the localized name
 * and the minimum points, plus a background sprite, a 3D render of the arena and the player's
 * field cards tied to that sector. Awake gives each item its own copy of the render material, so
 * the grayscale value set in RenderArena stays on this item. InitArenaItem drives every step and
 * can be called again: it destroys the previous render object and hides all card slots before
 * showing the current ones.
 */
using Core;
using Data;
using Game;
using Metrics;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Interface {
    public class ArenaItemView : MonoBehaviour {

        [Header("Battlefield Attributes")]
        [SerializeField]
        private RawImage m_ArenaRender;
        [SerializeField]
        private Image m_BattlefieldBackground;
        [SerializeField]
        private GameObject m_UnlockedMask;
        [SerializeField]
        private GameObject m_LblUnlock;

        [Header("Header")]
        [SerializeField]
        private Text m_HeaderArenaId;
        [SerializeField]
        private Text m_HeaderArenaName;
        [SerializeField]
        private Text m_HeaderArenaPoints;
        [SerializeField]
        private Image m_HeaderRankIcon;

        [Header("Units available")]
        [SerializeField]
        private FieldCardView[] m_AvailableCards;

        private int m_ArenaId;
        private Material m_Material;
        private Material m_RenderMaterial;
        private CardRenderer m_ArenaRenderer;

        #region View Methods
        void Awake() {
            // Writing a float to a shared material would change every renderer using it, so the
            // copy keeps the grayscale setting local.
            m_RenderMaterial = Instantiate<Material>(m_ArenaRender.material);
            m_ArenaRender.material = m_RenderMaterial;
        }

        public void InitArenaItem(int arenaId) {
            m_ArenaId = arenaId;

            // Arena numbers are one-based with two digits, so arenaId 0 reads 01.
            m_HeaderArenaId.text = (arenaId + 1).ToString("00");
            m_HeaderArenaName.text = Language.Get("SECTOR_" + arenaId);
            m_HeaderArenaPoints.text = DataManager.Instance.gameDatabase.GetMinPointsOfSector((SectorType)m_ArenaId)+"+";


            // Sector1 hides the points and rank icon, and every other sector shows them.
            if (m_ArenaId == (int)SectorType.Sector1) {
                m_HeaderArenaPoints.gameObject.SetActive(false);
                m_HeaderRankIcon.gameObject.SetActive(false);
            } else {
                m_HeaderArenaPoints.gameObject.SetActive(true);
                m_HeaderRankIcon.gameObject.SetActive(true);
            }


            RenderArenaBackground();
            RenderArena();

            DisableAvailableCards();

            // The mask shows while the player's campaign sector is below this arena: at sector 2
            // it shows on arena 3 but not on arena 2.
            m_UnlockedMask.SetActive(PlayerManager.Instance.campaignSector < arenaId);

            List<Card> campaignCards = new List<Card>();
            // FilterCardsBySector fills campaignCards and returns how many it added; only that
            // many slots are shown, so m_AvailableCards must hold at least qtd entries.
            int qtd = PlayerManager.Instance.fieldCards.FilterCardsBySector(campaignCards, (Data.SectorType)arenaId);

            if (qtd > 0) {
                m_LblUnlock.SetActive(true);
                // Slot order follows Card's own sort comparison.
                campaignCards.Sort();
                for(int i = 0; i < qtd; i++) {
                    m_AvailableCards[i].gameObject.SetActive(true);
                    m_AvailableCards[i].InitCardForArenaPreview(campaignCards[i], i);
                }
            }
            else {
                m_LblUnlock.SetActive(false);
            }
        }

        private void DisableAvailableCards() {
            for(int i = 0; i < m_AvailableCards.Length; i++) {
                m_AvailableCards[i].gameObject.SetActive(false);
            }
        }

        private void RenderArenaBackground() {
            // Backgrounds repeat every 7 arenas, so arena 9 uses background 2.
            var arena = m_ArenaId % 7;
            m_BattlefieldBackground.sprite = BattlePreviewManager.instance.GetCampaignBackground(arena);
            
        }

        private void RenderArena() {
            // Without this, each repeated call would leave an earlier render object in the scene.
            if (m_ArenaRenderer)
                Destroy(m_ArenaRenderer.gameObject);

            var texture = BattlePreviewManager.instance.GetFilteredArenaRender(m_ArenaId);
            m_ArenaRender.texture = texture;

            // Render prefabs repeat every 8 arenas and load from Resources under Arenas/Renders by
            // that number.
            int arena = m_ArenaId % 8;
            m_ArenaRenderer = Instantiate(LoadArenaRender(arena));


            var renderTransform = m_ArenaRenderer.transform;

            // Each prefab index gets its own spot along x, 2000 units apart: index 2 sits at x
            // 6000, so renders from different indices stay spread apart.
            renderTransform.position = Vector3.right * 2000f * (arena + 1);

            renderTransform.parent = MenuManager.instance.renders.transform;

            m_ArenaRenderer.UpdateRenderer(texture);
            // Grayscale is reset to 0 on this item's material copy only.
            m_RenderMaterial.SetFloat("_GrayscaleAmount", 0);

            m_ArenaRenderer.UpdateRenderer(texture);

          
            
        }

        public CardRenderer LoadArenaRender(int arenaId) {
            return Resources.Load<CardRenderer>("Arenas/Renders/" + arenaId);
        }

        #endregion
    }
}
