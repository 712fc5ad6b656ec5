/*
 * Fills the pre-battle campaign screen from the player's current campaign state.
 * RefreshCampaingInfo is the entry point: it picks the boss or the normal layout from
 * PlayerManager's boss flag, then sets the enemy portrait, which both layouts share. The two
 * layouts write to the same labels, so each one first sets its own text colours and the warning
 * object. Fields that only one layout writes keep whatever the last call left in them.
 */
using Game;
using UnityEngine;
using UnityEngine.UI;

namespace Interface
{
	public class CampaignView : MonoBehaviour
	{
		[Header("Sector name and subtitle")]
		[SerializeField] private Text       m_CampaignSector;
		[SerializeField] private Text       m_SectorSubtitle;
		[SerializeField] private Text       m_SectorNumber;
		[SerializeField] private Text       m_VsText;
		[SerializeField] private Image      m_SectorBackground;

		[Header("Sector progression")]
		[SerializeField] private Text m_SectorProgression;
        [SerializeField] private Image m_ImgSectorBar;

		[Header("Enemy related")]
		[SerializeField] private Image      m_EnemyPortrait;
		[SerializeField] private Text       m_LblEnemyName;

        [Header("Boss Stuff")]
        [SerializeField] private GameObject m_BossBackground;
        [SerializeField] private GameObject m_BossWarning;
        [SerializeField] private Text m_SectorBossText;


        [Header("Text Color")]
        [SerializeField] private Color m_BossTextColor;
        [SerializeField] private Color m_DefaultTextColor;

       

		void Start () 
		{
			
		}
		
		/// <summary>
		/// Call this whenever the campaign or boss state changes, since nothing in this class
		/// refreshes the view by itself.
		/// </summary>
		public void RefreshCampaingInfo()
		{
            //tratar bossfight/campaign normal
            if (Game.PlayerManager.Instance.againtsBoss)
                RenderBossLayout();
            else
                RenderNormalLayout();
            
            
            //Comum pra ambos
            m_EnemyPortrait.sprite = DataManager.Instance.GetCommanderPortrait(PlayerManager.Instance.activeCampaign.factionId, PlayerManager.Instance.activeCampaign.portraitId);

        }

        /// <summary>
        /// Boss layout: boss colours and warning, the boss background, and the sector label reused
        /// to show bossTries through the TRIES_LBL format. campaignSector is zero-based, so sector
        /// 4 appears as "05" in the SECTOR_BOSS text. The sector number, influence bar and
        /// progression text are not written here.
        /// </summary>
        private void RenderBossLayout()
        {
            
            m_CampaignSector.color = m_BossTextColor;
            m_LblEnemyName.color = m_BossTextColor;
            m_VsText.color = m_BossTextColor;
            m_BossWarning.gameObject.SetActive(true);

            //background
            m_SectorBackground.sprite = BattlePreviewManager.instance.bossCampaignBackground;

            //lbl inimigo
            m_LblEnemyName.text = Language.Get("ENEMY_NAME_" + PlayerManager.Instance.activeCampaign.nameId).ToUpper();

            //Area da boss + numero que sera derrotado
            m_SectorBossText.text = string.Format(Language.Get("SECTOR_BOSS"), (Game.PlayerManager.Instance.campaignSector + 1).ToString("00")).ToUpper();

            //lbl jornada e numeros de tentativas
            m_CampaignSector.text = string.Format(Language.Get("TRIES_LBL"), PlayerManager.Instance.bossTries);
        }

        /// <summary>
        /// Normal layout: restores the default colours, hides the boss warning, picks one of six
        /// backgrounds, then fills the sector labels and the influence bar.
        /// </summary>
        private void RenderNormalLayout()
        {
            //resetando cor font caso esteja na campanha
            m_CampaignSector.color = m_DefaultTextColor;
            m_LblEnemyName.color = m_DefaultTextColor;
            m_VsText.color = m_DefaultTextColor;

            m_BossWarning.gameObject.SetActive(false);

            var temp = 0;
            // With int bounds, Random.Range excludes the upper bound, so the index is 0 to 5. Only
            // this branch writes PlayerManager's forcedBackgroundId.
            if (DataManager.Instance.gameDatabase.randomSectors)
            {
                temp = Random.Range(0, 6);
                m_SectorBackground.sprite = BattlePreviewManager.instance.GetCampaignBackground(temp);
                Game.PlayerManager.Instance.forcedBackgroundId = temp;
            }
            else
            {
                // Fixed mode cycles the backgrounds by sector: sector 8 gives 8 % 6 = 2.
                temp = Game.PlayerManager.Instance.campaignSector % 6;
                m_SectorBackground.sprite = BattlePreviewManager.instance.GetCampaignBackground(temp);
            }

            //lbl do setor
            m_CampaignSector.text = Language.Get("SECTOR_" + Game.PlayerManager.Instance.campaignSector);
            //Nome do inimigo
            m_LblEnemyName.text = Language.Get("ENEMY_NAME_" + PlayerManager.Instance.activeCampaign.nameId).ToUpper();
            //Sector number
            m_SectorNumber.text = (Game.PlayerManager.Instance.campaignSector + 1).ToString("00"); ;
            //Influence amount
            m_ImgSectorBar.fillAmount = Game.PlayerManager.Instance.GetSectorVisualInfluence(); 
            //Influence Value values 
            m_SectorProgression.text = Game.PlayerManager.Instance.GetSectorProgressionVisual(true);
        }
	}
}
