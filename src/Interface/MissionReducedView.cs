/*
 * Shows one story-mode mission as a compact button. InitMissionReducedView looks up the mission
 * definition for an act and mission index, then uses player progress to set the number label,
 * state colour, lock mask, progress arrow and reward preview. RenderMissionReward chooses which
 * reward widget is visible. For 3D rewards it spawns a renderer object that draws into a small
 * render texture held by this view. Awake prepares the cloned material and the label's resting
 * position, which later calls rely on.
 */
using UnityEngine;
using UnityEngine.UI;
using Core;
using Game;
using Metrics;
using Multiplayer;
using Data;

namespace Interface
{
	public class MissionReducedView : MonoBehaviour {

		[Header("Reduced Info")]
		[SerializeField] Text m_LblMissionNumber;
		[SerializeField] GameObject m_BlockedMask;
		[SerializeField] Text m_UnlockTitle;								//Is the title above the reward image - "Locked" or "Unlocked"
		[SerializeField] Image m_ImgState;									//Background image of numbers
		[SerializeField] RawImage m_RewardRender;							//RawImage displaying a 3D model - Frigates, ships, ....
		[SerializeField] Image m_RewardImage;								//Image displaying a 2d image - Avatars, ....
		[SerializeField] GameObject m_AnimatedArrow;
		[SerializeField] Image m_ImgMode;

		int m_ActId;
		int m_MissionId;
		bool m_Completed;

		ActMissionDefinition m_MissionInfo;
		/// <summary>
		/// Per-instance copy made in Awake, so setting _GrayscaleAmount here leaves the shared
		/// material untouched.
		/// </summary>
		Material m_RenderMaterial;
		/// <summary>
		/// This view holds the spawned renderer and its texture, and replaces both on every 3D
		/// reward render.
		/// </summary>
		CardRenderer m_RewardRenderer;
		RenderTexture m_RenderTexture;

		Vector3 m_MissionLblPos;

		Color m_CompletedColor = new Color(0f, 218f / 255f, 136f / 255f);				//Green to display as "Completed"
		Color m_DefaultColor = new Color(63f / 255f, 149f / 255f, 255f / 255f);			//Default blue as always
		RectTransform m_MissionLblRT;

		private void Awake()
		{
			// Instantiate copies the material and the copy is assigned back, so this RawImage no
			// longer shares the original.
			m_RenderMaterial = Instantiate (m_RewardRender.material);
			m_RewardRender.material = m_RenderMaterial;
			m_MissionLblRT = m_LblMissionNumber.gameObject.GetComponent<RectTransform> ();
			// Recorded once so SetToogleState offsets from a fixed origin and repeated presses
			// never accumulate the shift.
			m_MissionLblPos = m_MissionLblRT.anchoredPosition3D;
		}

		private void RenderMissionReward()
		{
			switch(m_MissionInfo.rewardType)
			{
			case StoryModeRewardType.Avatar:
				{ 
					m_UnlockTitle.gameObject.SetActive (true);
					m_RewardImage.gameObject.SetActive (true);
					m_RewardRender.gameObject.SetActive (false);
					m_ImgMode.gameObject.SetActive (false);
					RenderAvatarReward ();
					break;
				}
			case StoryModeRewardType.Frigate:
				{
					m_UnlockTitle.gameObject.SetActive (true);
					m_RewardImage.gameObject.SetActive (false);
					m_RewardRender.gameObject.SetActive (true);
					m_ImgMode.gameObject.SetActive (false);
					RenderFrigateReward ();
					break;
				}
			case StoryModeRewardType.Capsule:
				{
					m_UnlockTitle.gameObject.SetActive (true);
					m_RewardImage.gameObject.SetActive (false);
					m_RewardRender.gameObject.SetActive (true);
					m_ImgMode.gameObject.SetActive (false);
					RenderCapsule ();
					break;
				}
			case StoryModeRewardType.ModeOnline:
				{
					m_UnlockTitle.gameObject.SetActive (true);
					m_RewardImage.gameObject.SetActive (false);
					m_RewardRender.gameObject.SetActive (false);
					m_ImgMode.gameObject.SetActive (true);
					// Sprite index 0 is the online-mode image and index 1 is the versus-mode
					// image.
					m_ImgMode.sprite = Core.Singleton<BattlePreviewManager>.instance.gameModesImg[0];
					break;
				}
			case StoryModeRewardType.ModeVs:
				{
					m_UnlockTitle.gameObject.SetActive (true);
					m_RewardImage.gameObject.SetActive (false);
					m_RewardRender.gameObject.SetActive (false);
					m_ImgMode.gameObject.SetActive (true);
					m_ImgMode.sprite = Core.Singleton<BattlePreviewManager>.instance.gameModesImg[1];
					break;
				}
			default:
				{
					// Reward types with no preview hide the title and every reward widget.
					m_UnlockTitle.gameObject.SetActive (false);
					m_RewardImage.gameObject.SetActive (false);
					m_RewardRender.gameObject.SetActive (false);
					m_ImgMode.gameObject.SetActive (false);
					break;
				}
			}
		}

		void RenderCapsule()
		{
			// The previous renderer and texture are destroyed before new ones are made, so
			// re-initialising the same view does not pile up objects.
			if (m_RewardRenderer) 
			{
				Destroy (m_RewardRenderer.gameObject);
			}

			if (m_RenderTexture)
				Destroy (m_RenderTexture);
			// A 49x26 colour target with a 16-bit depth buffer, sampled with point filtering.
			RenderTexture rt = new RenderTexture (49, 26, 16, RenderTextureFormat.ARGB32);
			m_RenderTexture = rt;
			rt.Create ();
			rt.filterMode = FilterMode.Point;

			m_RewardRender.texture = rt;

			//Instantiate capsule model
			m_RewardRenderer = Instantiate (Utils.LoadCapsuleRender (0));

			m_RewardRenderer.ModifyCameraFOV (25f);
			// The offset is driven by rewardFrigateId even though model 0 is always loaded. For
			// example, id 2 gives (40 - 2000, 5000, 300) = (-1960, 5000, 300).
			m_RewardRenderer.transform.position = Vector3.right * 20f * m_MissionInfo.rewardFrigateId + new Vector3(-2000f, 5000f, 100 * (m_MissionInfo.rewardFrigateId + 1));
			m_RewardRenderer.transform.parent = MenuManager.instance.renders.transform;

			m_RewardRenderer.UpdateRenderer (rt);
			m_RenderMaterial.SetFloat ("_GrayscaleAmount", 0f);
			m_RewardRenderer.UpdateRenderer (rt);
		}

		void RenderFrigateReward()
		{
			if (m_RewardRenderer) 
			{
				Destroy (m_RewardRenderer.gameObject);
			}

			if (m_RenderTexture)
				Destroy (m_RenderTexture);
			RenderTexture rt = new RenderTexture (49, 26, 16, RenderTextureFormat.ARGB32);
			m_RenderTexture = rt;
			rt.Create ();
			rt.filterMode = FilterMode.Point;

			m_RewardRender.texture = rt;

			//Instantiate model current frigate model
			m_RewardRenderer = Instantiate (Utils.LoadFrigateRender(m_MissionInfo.rewardFrigateId));

			m_RewardRenderer.ModifyCameraFOV (35f);
			// Same scheme without the x shift. For example, id 2 gives (40, 5000, 300).
			m_RewardRenderer.transform.position = Vector3.right * 20f * m_MissionInfo.rewardFrigateId + new Vector3(0, 5000f, 100 * (m_MissionInfo.rewardFrigateId + 1));
			m_RewardRenderer.transform.parent = MenuManager.instance.renders.transform;

			m_RewardRenderer.UpdateRenderer (rt);
			m_RenderMaterial.SetFloat ("_GrayscaleAmount", 0f);
			m_RewardRenderer.UpdateRenderer (rt);
		}

		void RenderAvatarReward()
		{
			// Avatars use a 2D sprite chosen by faction and id, so no render texture is involved.
			m_RewardImage.sprite = DataManager.Instance.GetCommanderPortrait(m_MissionInfo.rewardAvatarFaction, m_MissionInfo.rewardAvatarId);
		}

		public void SetToogleState(bool pressed)
		{
			//Update background image to display if its selected or not
			if (pressed) {
				// storyBtnStates[0] is the pressed look, and the label drops 3 units with it.
				// Index 1 restores the stored position.
				m_ImgState.sprite = Core.Singleton<BattlePreviewManager>.instance.storyBtnStates[0];
				m_MissionLblRT.anchoredPosition3D = m_MissionLblPos + new Vector3(0f, -3f, 0f);
			} else {
				m_ImgState.sprite = Core.Singleton<BattlePreviewManager>.instance.storyBtnStates[1];
				m_MissionLblRT.anchoredPosition3D = m_MissionLblPos;
			}
		}

		//Initialize basic info - 
		//Mission Number
		//If mission is completed or not
		//If mission is blocked or not
		//Reward of the mission

		public void InitMissionReducedView(int actId, int missionId)
		{
			m_ActId = actId;
			m_MissionId = missionId;

			// A definition that is not found returns null, which falls to the locked branch below.
			m_MissionInfo = DataManager.Instance.gameDatabase.GetMissionDefinition (m_ActId, m_MissionId);
		
			if (m_MissionInfo != null) {

				// The arrow marks only the furthest unlocked mission.
				if (m_ActId == PlayerManager.Instance.maxUnlockedAct && 
					m_MissionId == PlayerManager.Instance.maxUnlockedMission)
				{
					m_AnimatedArrow.SetActive (true);
				} else {
					m_AnimatedArrow.SetActive (false);
				}

				m_Completed = PlayerManager.Instance.MissionCompleted (m_ActId, m_MissionId);

				// Completed missions are never masked, whatever the unlock counters say.
				if (m_Completed) {
					m_UnlockTitle.text = Language.Get ("UNLOCKED_MISSION");
					m_ImgState.color = m_CompletedColor;
					m_BlockedMask.SetActive (false);
				} else {
					m_UnlockTitle.text = Language.Get ("UNLOCKS_MISSION");
					m_ImgState.color = m_DefaultColor;
					// Locked when the act is past the furthest unlocked act, or is that act and the mission is past maxUnlockedMission.
					m_BlockedMask.SetActive (m_ActId > PlayerManager.Instance.maxUnlockedAct ||
						(m_ActId == PlayerManager.Instance.maxUnlockedAct && m_MissionId > PlayerManager.Instance.maxUnlockedMission));
				}

				// The zero-based id is shown one-based and padded to two digits. For example, 4
				// shows "05" and 99 shows "100".
				m_LblMissionNumber.text = (m_MissionId + 1).ToString ("00");
				// Runs after the title text is set, and reads m_MissionInfo to pick the reward
				// type.
				RenderMissionReward ();
			} else {
				// With no definition the button is shown locked, with no arrow and no reward
				// preview.
				m_BlockedMask.SetActive (true);
				m_AnimatedArrow.SetActive (false);
				m_RewardImage.gameObject.SetActive (false);
				m_RewardRender.gameObject.SetActive (false);
			}
		}

		//Mask panel pressed - handle input
		public void BlockedMaskPressed()
		{
			AudioController.Play ("errorBeep");
			MenuManager.instance.CameraArtifact ();
			// The event uses the zero-based id, so the button labelled "05" logs
			// "Mission_4_Blocked".
			AnalyticsHelper.instance.LogEvent("MissionReducedView", "MissionPressed", "Mission_" + (m_MissionId) + "_Blocked", 0);
			MenuManager.instance.ShowWarningMessage (Language.Get ("BLOCKED_MISSION"), 2f);
		}
	}
}
