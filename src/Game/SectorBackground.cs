/*
 * Sets up the battle scene's sector look at startup. It picks a sector index from the game mode,
 * instantiates that sector's arena decorations and swaps the background renderer's material. When
 * the database's randomSectors flag is set, the player's forcedBackgroundId replaces the computed
 * index for both steps.
 */
using UnityEngine;
using System;
using Prime31.ZestKit;
using Core;

namespace Game
{
    public class SectorBackground : MonoBehaviour
    {
        [SerializeField, Header("Sectors backgrounds")]
        private Renderer m_Background;

        [SerializeField]
        private Material[] m_BackgroundsMaterial;
        
        [SerializeField, Header("Fog Colors")]
        private Color[] m_FogColors;
        
        [SerializeField, Header("Background limits")]
        private int m_BackgroundsLimit;
        
        private int m_SceneBackgroundId;

        void Start()
        {

            switch (PlayerManager.Instance.gameMode)
            {
                case Data.GameMode.OfflineCampaign:
                    // The modulo wraps the act id into the sector list: act 7 with 5 sectors gives
                    // sector 2.
                    m_SceneBackgroundId = PlayerManager.Instance.activeActMission.actId % DataManager.Instance.gameDatabase.sectors.Count;
                    break;
                case Data.GameMode.OnlineCampaign:
                    m_SceneBackgroundId = PlayerManager.Instance.campaignSector % DataManager.Instance.gameDatabase.sectors.Count;
                    break;
                case Data.GameMode.WeeklyEvent:
                    int numSectors = DataManager.Instance.gameDatabase.sectors.Count;
                    // Range with int arguments excludes the maximum, so it already yields 0 to
                    // numSectors-1 and the modulo leaves the value unchanged.
                    m_SceneBackgroundId = UnityEngine.Random.Range(0, numSectors) % numSectors;
                    break;
                default:
                    m_SceneBackgroundId = 0;
                    break;
            }

            if (GameManager.instance.database.randomSectors)
            {
                Instantiate(Utils.LoadArenaDecorations(PlayerManager.Instance.forcedBackgroundId));
            }
            else
            {
                Instantiate(Utils.LoadArenaDecorations(m_SceneBackgroundId));
            }

            if (m_Background != null)
            {
                if (GameManager.instance.database.randomSectors)
                    m_Background.material = m_BackgroundsMaterial[PlayerManager.Instance.forcedBackgroundId % m_BackgroundsLimit];
                else
                    m_Background.material = m_BackgroundsMaterial[m_SceneBackgroundId % m_BackgroundsLimit];
            }
        }
        
    }
}
