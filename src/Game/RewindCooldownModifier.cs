/*
 * A CooldownModifier that also listens to rewind phases. Three inspector flags decide which of
 * begin, apply and end call UpdateCooldown, and the modifier reports "rewind" as its name.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game
{
    //Rewind but modifies a cooldown (Rewind frigate weapon)
    public class RewindCooldownModifier : CooldownModifier, IRewind
    {
        /// <summary>
        /// The flags are independent. Leaving all three false means rewinds never change the
        /// cooldown.
        /// </summary>
        [SerializeField]
        private bool m_Begin;
        [SerializeField]
        private bool m_Apply;
        [SerializeField]
        private bool m_End;


        void IRewind.OnRewindBegin(RewindEventData data)
        {
            if (m_Begin)
            {
                UpdateCooldown();
            }
        }

        void IRewind.OnRewindApply(RewindEventData data)
        {
            if (m_Apply)
            {
                UpdateCooldown();
            }
        }

        void IRewind.OnRewindEnd(RewindEventData data)
        {
            if (m_End)
            {
                UpdateCooldown();
            }
        }

        protected override string GetCooldownModifierName()
        {
            return "rewind";
        }


    }
}
