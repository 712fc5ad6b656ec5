/*
 * Updates one player's shield bar every frame from the target of that player's frigate. The entity
 * and its base shield are cached on the first frame, and a base of zero or less shows a no-shield
 * label with empty bars. While shield points remain, the bar shows normalized points. The
 * under-attack sprite pulses its alpha whenever the target is being targeted. At zero points, the
 * bar shows regeneration progress and the sprite stays opaque.
 */
using Prime31.ZestKit;
using UnityEngine;
using UnityEngine.UI;

namespace Interface
{
    public class Shield : MonoBehaviour
    {
        [SerializeField]
        private Data.PlayerType m_Player;

        [SerializeField]
        private Image m_ShieldBar;

        [SerializeField]
        private Image m_ShieldUnderAttackSprite;

        [SerializeField]
        private EaseType m_AttackStateEase;

        [SerializeField]
        private float m_AttackStateTime;

        [SerializeField]
        private Text m_ShieldPoints;

        /// <summary>
        /// Last beingTargeted value seen while the shield is up, compared each frame so the pulse
        /// tween is started or stopped only on a change.
        /// </summary>
        private bool m_LastState;
        private Game.Entity m_Entity;
        private float m_BaseSp;

        private ITween<float> m_AlphaTween;

        void Start()
        {
            // initial state of objects
            m_ShieldUnderAttackSprite.gameObject.SetActive(false);
        }

        void Update()
        {
            var lTarget = Core.PunSingleton<Game.GameArea>.instance.GetFrigate(m_Player).target;
            // Caches the entity once; m_BaseSp comes from the definition's shield property, not
            // the live target, and is never refreshed.
            if(m_Entity == null)
            {
                m_Entity = lTarget.entity;
                m_BaseSp = m_Entity.definition.GetProperty("shield").floatValue;                
            }

            var lFrontUI = m_ShieldBar;
			var lBackUI = m_ShieldUnderAttackSprite;

            if(m_BaseSp <= 0)
            {
                m_ShieldPoints.text = Language.Get("NO_SHIELD");
                // Both images always get the same fill amount in this method.
                m_ShieldUnderAttackSprite.fillAmount = lFrontUI.fillAmount = 0;
                return;
            }

            if(lTarget.sp > 0)
            {
                m_ShieldPoints.text = string.Format("{0}/{1}", (int)lTarget.sp, (int)lTarget.baseSp);
            }            
            else
            {
                m_ShieldPoints.text = Language.Get("REGENERATING_SHIELD");
            }

            // On depletion, any pulse stops and the sprite is forced opaque. m_LastState is
            // cleared so that, when the shield returns, a target still under attack counts as a
            // change and the pulse restarts.
            if(lTarget.sp <= 0)
            {
                // stop tween
                if(m_AlphaTween != null) m_AlphaTween.stop(true, true);
                m_AlphaTween = null;    

                var lColor = lBackUI.color;
                // force alpha
                lColor.a = 1f;
                lBackUI.color = lColor;

                m_ShieldUnderAttackSprite.fillAmount = lFrontUI.fillAmount = lTarget.shieldFixTimeNormalized;

                m_LastState = false;
                m_ShieldUnderAttackSprite.gameObject.SetActive(lTarget.beingTargeted);
            }
            else
            {
                m_ShieldUnderAttackSprite.fillAmount = lFrontUI.fillAmount = lTarget.spNormalized;

                var lChanged = lTarget.beingTargeted;
                if(m_LastState != lChanged)
                {
                    // stop tween
                    if(m_AlphaTween != null) m_AlphaTween.stop(true, true);
                    m_AlphaTween = null;

                    if(lChanged)
                    {
                        var lColor = lBackUI.color;
                        // force alpha
                        lColor.a = 1f;
                        lBackUI.color = lColor;
                        // make it alpha tween on
                        m_AlphaTween =  m_ShieldUnderAttackSprite.ZKalphaTo(0f,m_AttackStateTime)
                            .setEaseType(m_AttackStateEase)
                            .setLoops( LoopType.PingPong,500 );
                        m_AlphaTween.start();
                    }

                    m_ShieldUnderAttackSprite.gameObject.SetActive(lChanged);
                    m_LastState = lChanged;
                }
            }
        }

        void OnDestroy()
        {
            // The tween is stopped only while the ZestKit instance still exists.
            if( !Prime31.ZestKit.ZestKit.instance )
                return;
            
            if(m_AlphaTween != null) m_AlphaTween.stop(false, false);
            m_AlphaTween = null;
        }
    }
}
