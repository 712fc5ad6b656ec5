/*
 * Shows or hides the in-game pause button once at start, based on the player's game mode and
 * tutorial state.
 */
using UnityEngine;
using Game;
using Data;

namespace Interface
{
    public class InGameMenuBtn : MonoBehaviour
    {
        [SerializeField] GameObject m_PauseBtn;

        
        private void Start()
        {
            // Training and offline campaign show the pause button except during the tutorial,
            // while online campaign and versus always hide it. Any other mode leaves the button as
            // the scene set it.
            switch(PlayerManager.Instance.gameMode)
            {
                case GameMode.Training:
                case GameMode.OfflineCampaign:
                    if(PlayerManager.Instance.inTutorial)
                    {
                        m_PauseBtn.SetActive(false);
                    }
                    else
                    {
                        m_PauseBtn.SetActive(true);
                    }
                    break;

                case GameMode.OnlineCampaign:
                case GameMode.Versus:
                    m_PauseBtn.SetActive(false);
                    break;
            }
        }
    }
}
