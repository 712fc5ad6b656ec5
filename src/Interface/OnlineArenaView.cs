/*
 * Menu panel for the online arena. It shows the sector label, the point range and progress bar
 * toward the next sector, a background sprite, and a 3D arena rendered into a texture, and it
 * starts online battles. InitArenaView must run the background step before the arena step, because
 * with random sectors the arena reads the sector id that the background step stores in
 * PlayerManager. The buttons play a sound, trigger the menu camera effect and log analytics before
 * they act.
 */
using UnityEngine;
using UnityEngine.UI;
using Core;
using Game;
using Data;
using System.Collections.Generic;
using Network;
using Metrics;
using Facebook.Unity;

namespace Interface
{
    public class OnlineArenaView : MonoBehaviour
    {
        [Header("Battlefield Attributes")]                
        [SerializeField] private Text m_LblArenaNumber;
        [SerializeField] private RawImage m_ArenaRender;
        [SerializeField] private Image m_BattlefieldBackground;

        [SerializeField] private Text m_LblMinArena;
        [SerializeField] private Text m_LblMaxArena;
        [SerializeField] private GameObject m_BlueTrophy;
        [SerializeField] private GameObject m_ProgressionBar;
        [SerializeField] private Image m_ImgArenaBar;
        private Material m_Material;        
        private Material m_RenderMaterial;
        private CardRenderer m_ArenaRenderer;
        private int m_SectorsNumber;                

        /// <summary>
        /// Gives this view its own copy of the material, so setting the grayscale value later does
        /// not change the shared asset.
        /// </summary>
        private void Awake()
        {            
            m_RenderMaterial = Instantiate(m_ArenaRender.material);            
            m_ArenaRender.material = m_RenderMaterial;
        }

        public void InitArenaView()
        {
            m_SectorsNumber = DataManager.Instance.gameDatabase.sectors.Count;
            RenderArenaBackground();
            RenderArena();
        }        

        private void SetVisibilityArenaProgress(bool enable)
        {
            m_LblMinArena.gameObject.SetActive(enable);
            m_LblMaxArena.gameObject.SetActive(enable);
            m_BlueTrophy.SetActive(enable);
            m_ProgressionBar.SetActive(enable);
            m_ImgArenaBar.gameObject.SetActive(enable);
        }

        private void RenderArenaBackground()
        {
            int sectorId;            
            // The last sector has no next threshold, so the progress widgets are hidden there.
            if (PlayerManager.Instance.campaignSector == (m_SectorsNumber - 1))
            {
                SetVisibilityArenaProgress(false);
            }
            else
            {
                SetVisibilityArenaProgress(true);
                int minPoints;
                int maxPoints;
                // Sector 0 counts from 0 points; each later sector spans from the previous
                // sector's points to its own. Example: sector 2 shows sectors[1].points to
                // sectors[2].points.
                if (PlayerManager.Instance.campaignSector == 0)
                {
                    minPoints = 0;
                    maxPoints = DataManager.Instance.gameDatabase.sectors[0].points;
                }
                else
                {
                    minPoints = DataManager.Instance.gameDatabase.sectors[PlayerManager.Instance.campaignSector - 1].points;
                    maxPoints = DataManager.Instance.gameDatabase.sectors[PlayerManager.Instance.campaignSector].points;
                }
                m_LblMinArena.text = minPoints.ToString();
                m_LblMaxArena.text = maxPoints.ToString();
                m_ImgArenaBar.fillAmount = PlayerManager.Instance.GetSectorInfluence(false);
            }

            if (DataManager.Instance.gameDatabase.randomSectors)
            {
                // Random.Range with int bounds gives 0 to count-1. The pick is stored as
                // forcedBackgroundId so that RenderArena uses the same sector. The label shows it
                // one-based with two digits, so id 4 becomes "05".
                sectorId = UnityEngine.Random.Range(0, m_SectorsNumber);
                m_BattlefieldBackground.sprite = Core.Singleton<BattlePreviewManager>.instance.GetCampaignBackground(sectorId);
                PlayerManager.Instance.forcedBackgroundId = sectorId;
                m_LblArenaNumber.text = Language.Get("ARENA") + " " + (sectorId + 1).ToString("00");
            }
            else
            {
                // The modulo makes backgrounds repeat past the last sector, while the label keeps
                // the unwrapped sector number plus one.
                sectorId = PlayerManager.Instance.campaignSector % m_SectorsNumber;
                m_BattlefieldBackground.sprite = Core.Singleton<BattlePreviewManager>.instance.GetCampaignBackground(sectorId);
                m_LblArenaNumber.text = Language.Get("ARENA") + " " + (PlayerManager.Instance.campaignSector + 1).ToString("00");
            }
        }

        private void RenderArena()
        {  
            // Destroys the previous arena instance, so repeated calls leave only one.
            if (m_ArenaRenderer)
                Destroy(m_ArenaRenderer.gameObject);            
            
            RenderTexture arenaRender = Core.Singleton<BattlePreviewManager>.instance.arenaRender;
            m_ArenaRender.texture = arenaRender;            
            int sectorId;
            if (DataManager.Instance.gameDatabase.randomSectors)
            {                
                sectorId = PlayerManager.Instance.forcedBackgroundId % m_SectorsNumber;
            }
            else
                sectorId = PlayerManager.Instance.campaignSector % m_SectorsNumber;
            
            m_ArenaRenderer = Instantiate(LoadArenaRender(sectorId));
            // Each sector's arena sits 2000 units further along x: sector 0 at 2000, sector 1 at
            // 4000. The offset uses the campaign sector even when the arena shown is a random one.
            m_ArenaRenderer.transform.position = Vector3.right * 2000f * (PlayerManager.Instance.campaignSector + 1);
            m_ArenaRenderer.transform.parent = Core.Singleton<MenuManager>.instance.renders.transform;

            m_ArenaRenderer.UpdateRenderer(arenaRender);

            m_RenderMaterial.SetFloat("_GrayscaleAmount", 0f);
            m_ArenaRenderer.UpdateRenderer(arenaRender);
        }

        /// <summary>
        /// Loads the prefab named by the arena id from Resources/Arenas/Renders. Resources.Load
        /// returns null when no asset has that name.
        /// </summary>
        public CardRenderer LoadArenaRender(int arenaId)
        {
            return Resources.Load<CardRenderer>("Arenas/Renders/" + arenaId);
        }        

        /// METHODS LINKED THE USER INTERFACE
        /// <summary>
        /// method that opens the arenas preview
        /// </summary>
        public void ArenaClicked()
        {
            AudioController.Play("soundbeep");
            Core.Singleton<MenuManager>.instance.CameraArtifact();
            Core.Singleton<MenuManager>.instance.ShowArenasPreview();

            Core.Singleton<AnalyticsHelper>.instance.LogEvent("OnlineArenaView", "ArenaClicked", string.Empty, 0L);
        }

        private void LogBattleOnline()
        {
            Dictionary<string, object> aParams = new Dictionary<string, object>();
            // The parameter carries the campaign sector number, for example "Arena_3".
            aParams["ONLINE_ARENA"] = "Arena_" + PlayerManager.Instance.campaignSector;            
            FB.LogAppEvent("ONLINE_BATTLE", 0f, aParams);
        }

        /// <summary>
        /// Method that search for a player to battle against in network
        /// </summary>               
        public void OnlineBattleClicked()
        {
            AudioController.Play("soundbeep");
            Core.Singleton<MenuManager>.instance.CameraArtifact();            
                        
            // A non-negative result from AvailableSlot lets the battle go ahead; otherwise a popup
            // reports that there is no empty space.
            if (PlayerManager.Instance.AvailableSlot() >= 0)
            {
                Core.Singleton<AnalyticsHelper>.instance.LogEvent("OnlineArenaView", "Battle", "OnlineCampaign", 0L);
                LogBattleOnline();
                // The game type, campaign, friend and mode fields are set before Search, so they
                // are already in place when the network search starts.
                PlayerManager.Instance.playingGameType = GameType.OnLine;
                PlayerManager.Instance.playingCampaign = true;
                PlayerManager.Instance.friendBattle = false;
                PlayerManager.Instance.gameMode = GameMode.OnlineCampaign;
                NetworkManager.instance.Search();
            }
            else            
                Core.Singleton<MenuManager>.instance.ShowNoEmptySpacePopUp(true);                            
        }
    }
}
