using UnityEngine;
using UnityEngine.UI;
using Game;

namespace Interface
{
    /// <summary>
    /// Announces the story mission that has just been unlocked. Its buttons close it through
    /// MenuManager.HideUnlockedPopUp, back to the act missions, to the mode selection, or to the
    /// campaign crate.
    /// </summary>
    public class UnlockedPopUp : MonoBehaviour
    {
        [SerializeField] private Text m_LblAct;
        [SerializeField] private Text m_LblMissionTitle;

        public void InitUnlockedPopUp()
        {
            int act = PlayerManager.Instance.maxUnlockedAct;
            int mission = PlayerManager.Instance.maxUnlockedMission;
            m_LblAct.text = Language.Get("ACT") + " " + (act + 1).ToString("00");
            m_LblMissionTitle.text = Language.Get(string.Format("ACT_{0}_MISSION_{1}_TITLE", act, mission));
        }

        public void ContinueBtnClicked()
        {
            AudioController.Play("soundbeep");
            MenuManager.instance.HideUnlockedPopUp();
        }

        public void MainMenuBtnClicked()
        {
            AudioController.Play("soundbeep");
            MenuManager.instance.HideUnlockedPopUp(true);
        }

        public void OpenCrateBtnClicked()
        {
            AudioController.Play("soundbeep");
            MenuManager.instance.HideUnlockedPopUp(false, true);
        }
    }
}
