/*
 * Every frame, reads the hull of the frigate for m_Player from the game area and shows it as a
 * fill bar, a trailing loss bar and an "hp/baseHp" label.
 */
using Data;
using UnityEngine;
using UnityEngine.UI;

namespace Interface
{
    public class Hull : MonoBehaviour
    {
        [SerializeField] private PlayerType m_Player;
        [SerializeField] private Image m_HullBar;
        [SerializeField] private Image m_HullLossBar;
        [SerializeField] private Text m_HullPoints;
        [SerializeField] private float m_LossSmooth;

        void Update()
        {
            Game.Target target = Core.PunSingleton<Game.GameArea>.instance.GetFrigate(m_Player).target;
            m_HullBar.fillAmount = target.hpNormalized;
            // Each frame the loss bar closes the fraction deltaTime × m_LossSmooth of its gap to
            // the hull bar, so damage shows as a trailing strip.
            m_HullLossBar.fillAmount = Mathf.Lerp(m_HullLossBar.fillAmount,m_HullBar.fillAmount , Time.deltaTime * m_LossSmooth);
            m_HullPoints.text = target.hp + "/" + target.baseHp ;
        }
    }
}
