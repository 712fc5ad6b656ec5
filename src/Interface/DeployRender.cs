/*
 * Shows the hint text only while GameArea lists at most one target for the given player.
 */
using UnityEngine;
using UnityEngine.UI;
using Data;
using Game;

namespace Interface
{
    public class DeployRender : MonoBehaviour
    {
        [SerializeField]
        private Text m_Hint;

        public void UpdateRender(PlayerType player)
        {
            m_Hint.gameObject.SetActive(Core.PunSingleton<GameArea>.instance.GetTargets(player).Count <= 1);
        }
    }
}
