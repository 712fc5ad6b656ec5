using UnityEngine;
using UnityEngine.UI;
using Game;
using Core;
using Data;

namespace Interface
{
    /// <summary>
    /// View with a abstract of the online campaign
    /// </summary>
    public class OnlineCampaignView : MonoBehaviour
    {
        [Header("Battlefield Attributes")]
        [SerializeField] private Text m_LblArenaNumber;
        [SerializeField] private RawImage m_ArenaRender;
        [SerializeField] private Image m_BattlefieldBackground;

        [Header("Sector progression")]
        [SerializeField] private Text m_ArenaProgression;
        [SerializeField] private Image m_ImgArenaBar;

        private Material m_Material;
        private Material m_RenderMaterial;

        private CardRenderer m_ArenaRenderer;

        private void Awake()
        {
            // A per-view copy of the material, so setting _GrayscaleAmount does not change the
            // shared material asset.
            m_RenderMaterial = Instantiate(m_ArenaRender.material);
            m_ArenaRender.material = m_RenderMaterial;

        }

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// This function start the process of refreshing all the info about the battlefield
        /// </summary>
        public void RefreshOnlineCampaingInfo()
        {
            this.RenderArenaProgression();
            this.RenderArena();
        }

        /// <summary>
        /// Responsible for adjusting the current sector information to be displayed
        /// </summary>
        private void RenderArenaProgression()
        {
            int bgId;
            // Random.Range with integers leaves out the upper bound, so bgId is 0 to 5. It is
            // stored so the battle can use the same background.
            if (DataManager.Instance.gameDatabase.randomSectors)
            {
                bgId = Random.Range(0, 6);
                m_BattlefieldBackground.sprite = BattlePreviewManager.instance.GetCampaignBackground(bgId);
                PlayerManager.Instance.forcedBackgroundId = bgId;
            }
            else
            {
                // Backgrounds repeat every six sectors. For example, sector 8 uses background 2.
                bgId = PlayerManager.Instance.campaignSector % 6;
                m_BattlefieldBackground.sprite = BattlePreviewManager.instance.GetCampaignBackground(bgId);
            }

            // The sector index starts at 0 and is shown from 1 with two digits. Sector 0 shows
            // "/01" and sector 11 shows "/12".
            m_LblArenaNumber.text = "/" + (PlayerManager.Instance.campaignSector + 1).ToString("00");
            m_ImgArenaBar.fillAmount = PlayerManager.Instance.GetSectorInfluence(false);
            m_ArenaProgression.text = PlayerManager.Instance.GetSectorProgression(true);
        }

        /// <summary>
        /// Responsible for adjusting the current sector information to the renders
        /// </summary>
        private void RenderArena()
        {
            // The previous preview is destroyed, so only one arena renderer exists per refresh.
            if (m_ArenaRenderer)
                Destroy(m_ArenaRenderer.gameObject);

            RenderTexture arenaRenderTexture = BattlePreviewManager.instance.arenaRender;
            m_ArenaRender.texture = arenaRenderTexture;

            m_ArenaRenderer = Instantiate(LoadArenaRender(PlayerManager.Instance.campaignSector));
            // Each sector's preview is placed far to the right, 2000 units per sector. Sector 2
            // sits at x = 6000, so previews stay apart.
            m_ArenaRenderer.transform.position = Vector3.right * 2000 * (PlayerManager.Instance.campaignSector + 1);
            m_ArenaRenderer.transform.parent = MenuManager.instance.renders.transform;

            m_ArenaRenderer.UpdateRenderer(arenaRenderTexture);
            m_RenderMaterial.SetFloat("_GrayscaleAmount", 0f);
            m_ArenaRenderer.UpdateRenderer(arenaRenderTexture);
        }

        /// <summary>
        /// Method that is called to load the right sprite information
        /// </summary>
        /// 
        /// <param name="arenaId">ID of the current sector</param>
        public CardRenderer LoadArenaRender(int arenaId)
        {
            // Loads the prefab named by the sector index under Arenas/Renders. Resources.Load
            // returns null when no prefab matches.
            return Resources.Load<CardRenderer>("Arenas/Renders/" + arenaId);
        }
    }
}
