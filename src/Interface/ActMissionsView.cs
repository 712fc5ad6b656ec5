using UnityEngine;
using UnityEngine.UI;
using Game;

namespace Interface
{
    /// <summary>
    /// The missions of one story act: a button per mission and the detail of the selected one.
    /// The act opens on the player's furthest unlocked mission when it is the current act.
    /// </summary>
    public class ActMissionsView : MonoBehaviour
    {
        [SerializeField] private Text m_LblAct;
        [SerializeField] private MissionReducedView[] m_Missions;
        [SerializeField] private MissionDetailedView m_MissionDetailedView;

        private int m_ActId;

        public void InitActMissionView(int act)
        {
            m_ActId = act;
            m_LblAct.text = Language.Get("ACT") + " " + (m_ActId + 1).ToString("00");

            int nMissions = DataManager.Instance.gameDatabase.storyActs[m_ActId].actMissions.Count;
            for (int i = 0; i < m_Missions.Length; i++)
            {
                m_Missions[i].gameObject.SetActive(i < nMissions);
                if (i < nMissions)
                {
                    m_Missions[i].InitMissionReducedView(m_ActId, i);
                }
            }

            if (m_ActId == PlayerManager.Instance.maxUnlockedAct)
            {
                SelectMission(Mathf.Min(PlayerManager.Instance.maxUnlockedMission, nMissions - 1));
            }
            else
            {
                SelectMission(0);
            }
        }

        /// <summary>
        /// Mission button handler; locked missions are covered by their blocked mask.
        /// </summary>
        public void MissionPressed(int missionId)
        {
            AudioController.Play("soundbeep");
            MenuManager.instance.CameraArtifact();
            SelectMission(missionId);
        }

        private void SelectMission(int missionId)
        {
            for (int i = 0; i < m_Missions.Length; i++)
            {
                m_Missions[i].SetToogleState(i == missionId);
            }
            m_MissionDetailedView.InitMissionDetailedView(m_ActId, missionId);
        }
    }
}
