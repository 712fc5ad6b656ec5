/*
 * Floating health display for a battle entity. Bind points the Follow component at the entity
 * through the UI camera, sets the level label, and picks hull sprites for the entity's player, or
 * hides the hull group when the entity has no Target. Each frame the hull, heal and poison images
 * are filled with hp over baseHp, while a second loss bar eases toward the hull fill and leaves a
 * trailing strip after damage. NotifyHeal and NotifyPoison flash their overlay images with alpha
 * tweens.
 */
using Core;
using Game;
using Data;
using UnityEngine;
using UnityEngine.UI;
using Prime31.ZestKit;

namespace Interface
{
    [RequireComponent(typeof(Follow))]
    public class EntityHUD : MonoBehaviour
    {
        [SerializeField]
        private Text m_Level;

        [Header("Hull")]
        [SerializeField]
        private Transform m_HullParent;
        [SerializeField]
        private Image m_Hull;
        [SerializeField]
        private Image m_HullLoss;
        [SerializeField]
        private float m_LossSmooth;
        /// <summary>
        /// Both sprite arrays are indexed by the integer value of the entity's player type, so each
        /// needs one sprite per player type that is bound.
        /// </summary>
        [SerializeField]
        private Sprite[] m_HullLossSprites;
        [SerializeField]
        private Sprite[] m_HullSprites;

        [SerializeField]
        private Image m_HealImage;
        [SerializeField]
        private Image m_PoisonImage;
        [SerializeField]
        private float m_FxTimeHeal;
        [SerializeField]
        private EaseType m_FxEaseTypeHeal;
        [SerializeField]
        private float m_FxTimePoison;
        [SerializeField]
        private EaseType m_FxEaseTypePoison;

        private ITween<float> m_HealTween;
        private ITween<float> m_PoisonTween;

        private Target m_Target;
        public Follow follow { get { return m_Follow; } }
        private Follow m_Follow;
        public Target target { get { return m_Target; } }

        private void Awake()
        {
            m_Follow = GetComponent<Follow>();
        }

        public void Bind(Entity entity)
        {
            m_Follow.followCamera = GameArea.instance.uiCamera;
            m_Follow.target = entity.transform;
            // The offset is scaled by the field direction returned for the entity's player.
            m_Follow.worldOffset *= GameArea.instance.GetFieldDirection(entity.player);
            if (PlayerManager.Instance.gameMode == Data.GameMode.WeeklyEvent && entity.player == PlayerType.Human)
            {
                m_Level.text = "??";
            }
            else
            {
                // Level is stored zero-based, so level 0 shows as 1.
                m_Level.text = (entity.level + 1).ToString();
            }
            m_Target = entity.GetComponent<Target>();
            if (m_Target)
            {
                // Both bars start empty. The next Update sets the hull to the current ratio, and
                // the loss bar then climbs toward it.
                m_Hull.fillAmount = m_HullLoss.fillAmount = 0f;
                m_Hull.sprite = m_HullSprites[(int)entity.player];
                m_HullLoss.sprite = m_HullLossSprites[(int)entity.player];
            }
            else
            {
                m_HullParent.gameObject.SetActive(false);
            }


        }

        private void UpdateHull()
        {
            // This runs before the target check, so the loss bar keeps easing even after the
            // target is gone. With m_LossSmooth 5 at 60 fps, each frame closes about 8% of the
            // gap.
            m_HullLoss.fillAmount = Mathf.Lerp(m_HullLoss.fillAmount, m_Hull.fillAmount, Time.deltaTime * m_LossSmooth);

            if (!m_Target)
            {
                return;
            }
            float normalizedHP = m_Target.hp / m_Target.baseHp;

            m_PoisonImage.fillAmount = normalizedHP;
            m_HealImage.fillAmount = normalizedHP;
            m_Hull.fillAmount = normalizedHP;
        }

        private void Update()
        {
            UpdateHull();
        }

        public void NotifyHeal()
        {
            if (m_HealTween != null)
            {
                // Stopping the previous tween first keeps two tweens from driving the same image
                // alpha.
                m_HealTween.stop(true);
            }
            // Ping-pong with one loop fades the overlay up to full alpha and back.
            m_HealTween = m_HealImage.ZKalphaTo(1f, m_FxTimeHeal).setLoops(LoopType.PingPong, 1).setEaseType(m_FxEaseTypeHeal);
            m_HealTween.start();
        }

        public void NotifyPoison()
        {
            if (m_PoisonTween != null)
            {
                m_PoisonTween.stop(true);
            }
            m_PoisonTween = m_PoisonImage.ZKalphaTo(1f, m_FxTimePoison).setLoops(LoopType.PingPong, 1).setEaseType(m_FxEaseTypePoison);
            m_PoisonTween.start();
        }
    }
}
