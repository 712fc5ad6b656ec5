/*
 * Fills a mission detail panel for one act and mission: title, background, enemy portrait, reward
 * preview, typewriter description, battle button and tutorial hand. InitMissionDetailedView looks
 * up the mission definition and, if none exists, hides the battle button and hand. The reward
 * preview is either a portrait sprite, a game-mode sprite, or a 3D renderer drawn into a render
 * texture shown on a RawImage, depending on reward type. BattleBtnClicked logs analytics and a
 * Facebook event, writes the campaign battle settings into PlayerManager and leaves for battle.
 */
namespace Interface
{
	using UnityEngine;
	using UnityEngine.UI;
	using System.Collections.Generic;
	using Game;
	using Data;
	using Facebook.Unity;
	using Core;
	using Loader;
	using Metrics;

	public class MissionDetailedView : MonoBehaviour
	{
		#region attr
		[SerializeField] Text m_MissionTitle;
		[SerializeField] CustomTextFx.Typewriter m_MissionText;
		
		[SerializeField] Image m_MissionImg;
		[SerializeField] Image m_EnemyImg;
		
		[SerializeField] GameObject m_BattleBtn;

		[SerializeField] GameObject m_UnlockSection;
		[SerializeField] Text m_UnlockTitle;

		[Header("Reward stuff")]
		[SerializeField] RawImage m_RewardRender;
		[SerializeField] Image m_RewardImage;
		[SerializeField] Image m_ImgMode;

		[Header("Hand Animation")]
		[SerializeField] GameObject m_HandAnim;
		
		private ActMissionDefinition m_MissionInfo;
		private int m_ActId;
		private int m_MissionId;
		private bool m_Completed;
		
		private Material m_Material;
		private Material m_RenderMaterial;
		private CardRenderer m_RewardRenderer;
		
		#endregion

		#region unity

		private void Awake()
		{
			// Instantiating the material gives this view its own copy, so setting the grayscale
			// amount later changes only this RawImage and not the shared material asset.
			m_RenderMaterial = Instantiate(m_RewardRender.material);
			m_RewardRender.material = m_RenderMaterial;
		}

		#endregion

		private void RenderMissionReward()
		{
			// Each case turns on exactly one of the three reward displays; NoReward and any
			// unlisted type hide the whole unlock section instead.
			switch (m_MissionInfo.rewardType)
			{
				case StoryModeRewardType.Avatar:
				{
					m_UnlockSection.SetActive(true);
					m_RewardImage.gameObject.SetActive(true);
					m_RewardRender.gameObject.SetActive(false);
					m_ImgMode.gameObject.SetActive(false);
					RenderAvatarReward();
				}
				break;
				case StoryModeRewardType.Frigate:
				{
					m_UnlockSection.SetActive(true);
					m_RewardImage.gameObject.SetActive(false);
					m_RewardRender.gameObject.SetActive(true);
					m_ImgMode.gameObject.SetActive(false);
					RenderFrigateReward();
				}
				break;
				case StoryModeRewardType.Capsule:
				{
					m_UnlockSection.SetActive(true);
					m_RewardImage.gameObject.SetActive(false);
					m_RewardRender.gameObject.SetActive(true);
					m_ImgMode.gameObject.SetActive(false);
					RenderCapsule();
				}
				break;
				case StoryModeRewardType.ModeOnline:
				{
					m_UnlockSection.SetActive(true);
					m_RewardImage.gameObject.SetActive(false);
					m_RewardRender.gameObject.SetActive(false);
					m_ImgMode.gameObject.SetActive(true);
					// gameModesImg index 0 is used for the online mode and index 1 for the versus
					// mode.
					m_ImgMode.sprite = BattlePreviewManager.instance.gameModesImg[0];
				}
				break;
				case StoryModeRewardType.ModeVs:
				{
					m_UnlockSection.SetActive(true);
					m_RewardImage.gameObject.SetActive(false);
					m_RewardRender.gameObject.SetActive(false);
					m_ImgMode.gameObject.SetActive(true);
					m_ImgMode.sprite = BattlePreviewManager.instance.gameModesImg[1];
				}
				break;
				case StoryModeRewardType.NoReward:
				default:
				{
					m_UnlockSection.SetActive(false);
				}
				break;
			}
		}

		private void RenderCapsule()
		{
			// The previous reward renderer is destroyed first, so opening several missions in turn
			// leaves one renderer, not one per mission.
			if(m_RewardRenderer)
			{
				Destroy(m_RewardRenderer.gameObject);
			}

			// 153 by 81 pixels with a 16-bit depth buffer; point filtering keeps pixels sharp when
			// the RawImage scales the texture.
			RenderTexture rTexture = new RenderTexture(153, 81, 16, RenderTextureFormat.ARGB32);
			rTexture.Create();
			rTexture.filterMode = FilterMode.Point;
			m_RewardRender.texture = rTexture;

			m_RewardRenderer = Instantiate(Utils.LoadCapsuleRender(0));

			m_RewardRenderer.ModifyCameraFOV(25f);
			// Places the renderer far from the scene at a spot set by rewardFrigateId; for id 2
			// this gives (40 - 2000, -5000, 300) = (-1960, -5000, 300).
			m_RewardRenderer.transform.position = Vector3.right * 20 * m_MissionInfo.rewardFrigateId + new Vector3(-2000, -5000, 100 * (m_MissionInfo.rewardFrigateId + 1));
			m_RewardRenderer.transform.parent = MenuManager.instance.renders.transform;

			m_RewardRenderer.UpdateRenderer(rTexture);
			// A grayscale amount of 0 shows the reward in full colour on this view's material
			// copy.
			m_RenderMaterial.SetFloat("_GrayscaleAmount", 0f);
			m_RewardRenderer.UpdateRenderer(rTexture);
		}

		private void RenderAvatarReward()
		{
			m_RewardImage.sprite = DataManager.Instance.GetCommanderPortrait(
				m_MissionInfo.rewardAvatarFaction, m_MissionInfo.rewardAvatarId
				);
		}

		private void RenderFrigateReward()
		{
			if(m_RewardRenderer)
			{
				Destroy(m_RewardRenderer.gameObject);
			}

			RenderTexture rTexture = new RenderTexture(153, 81, 16, RenderTextureFormat.ARGB32);
			rTexture.Create();
			rTexture.filterMode = FilterMode.Point;
			m_RewardRender.texture = rTexture;

			m_RewardRenderer = Instantiate(Utils.LoadFrigateRender(m_MissionInfo.rewardFrigateId));
			m_RewardRenderer.ModifyCameraFOV(40f);

			// Frigates sit at y 5000, apart from capsules at y -5000; for frigate id 2 the
			// position is (-4960, 5000, 300).
			m_RewardRenderer.transform.position = Vector3.right * 20 * m_MissionInfo.rewardFrigateId + new Vector3(-5000, 5000, 100 * (m_MissionInfo.rewardFrigateId + 1));
			m_RewardRenderer.transform.parent = MenuManager.instance.renders.transform;

			m_RewardRenderer.UpdateRenderer(rTexture);
			m_RenderMaterial.SetFloat("_GrayscaleAmount", 0f);
			m_RewardRenderer.UpdateRenderer(rTexture);
		}
		
		/// <summary>
		/// Skips the typewriter effect and shows the whole description at once.
		/// </summary>
		public void WriteAllTheText()
		{
			m_MissionText.ForceFinish();
		}

		public void InitMissionDetailedView(int actId, int missionId)
		{
			m_ActId = actId;
			m_MissionId = missionId;

			// The key is built from the ids, so act 1 mission 3 reads "ACT_1_MISSION_3_TITLE"; the
			// title is set even when no definition is found.
			m_MissionTitle.text = Language.Get(string.Format("ACT_{0}_MISSION_{1}_TITLE", m_ActId, m_MissionId));
			m_MissionInfo = DataManager.Instance.gameDatabase.GetMissionDefinition(actId, missionId);

			if(m_MissionInfo != null)
			{
				m_MissionImg.sprite = BattlePreviewManager.instance.GetActMissionBackground(m_ActId, m_MissionId); 
				m_EnemyImg.sprite = DataManager.Instance.GetCommanderPortrait(m_MissionInfo.storyAvatarFaction, m_MissionInfo.storyAvatarId);
				
				// Reward section
				RenderMissionReward();
				
				// A completed mission shows "UNLOCKED" and hides the battle button and hand. An
				// open mission shows "UNLOCKS" and the battle button, and shows the hand only
				// during the tutorial.
				m_Completed = PlayerManager.Instance.MissionCompleted(m_ActId, m_MissionId);
				if(m_Completed == true)
				{
					m_UnlockTitle.text = Language.Get("UNLOCKED");
					m_BattleBtn.SetActive(false);
					m_HandAnim.SetActive(false);
				}
				else
				{
					m_UnlockTitle.text = Language.Get("UNLOCKS");
					m_BattleBtn.SetActive(true);
					if(PlayerManager.Instance.inTutorial == true)
					{
						m_HandAnim.SetActive(true);
					}
					else
					{
						m_HandAnim.SetActive(false);
					}
				}

				m_MissionText.SetTypeWriterText(Language.Get(string.Format("ACT_{0}_MISSION_{1}_DESC", m_ActId, m_MissionId)));
				m_MissionText.PlayTextAnimation();
			}
			else
			{
				m_BattleBtn.SetActive(false);
				m_HandAnim.SetActive(false);
			}
		}

		/// <summary>
		/// Reapplies the tutorial hand rule using m_Completed from the last Init; for a completed
		/// mission it leaves the hand as it is.
		/// </summary>
		public void ShowHandAnimation()
		{
			if(m_Completed == false)
			{
				if(PlayerManager.Instance.inTutorial == true)
				{
					m_HandAnim.SetActive(true);
				}
				else
				{
					m_HandAnim.SetActive(false);
				}
			}
		}
		
		#region buttons

		private void LogBattleOffline()
		{
			// Sends the act and mission as strings such as "Act_1" and "Mission_3" with a value of
			// 0.
			var parameters = new Dictionary<string, object>();
			parameters["OFFLINE_MODE_ACT"] = "Act_" + m_ActId;
			parameters["OFFLINE_MODE_MISSION"] = "Mission_" + m_MissionId;
			FB.LogAppEvent("OFFLINE_BATTLE", 0f, parameters);

		 }

		public void BattleBtnClicked()
		{
			AudioController.Play("soundbeep");	
			MenuManager.instance.CameraArtifact();
			Core.Singleton<AnalyticsHelper>.instance.LogEvent("MissionDetailedView","BattlePressed","Act_"+m_ActId.ToString() + "_Mission_" + m_MissionId.ToString());
			LogBattleOffline();	//FB: OFFLINE BATTLE EVENT
            // The active mission and all mode flags are set before GoToBattle, so the battle sees
            // an offline campaign game rather than a friend battle.
            PlayerManager.Instance.SetActiveActMission(m_ActId, m_MissionId);
			PlayerManager.Instance.playingGameType = GameType.FakeOnLine;
			PlayerManager.Instance.playingCampaign = true;
			PlayerManager.Instance.friendBattle = false;
			PlayerManager.Instance.gameMode = GameMode.OfflineCampaign;
			MenuManager.instance.GoToBattle();
		}
		#endregion

	}
}
