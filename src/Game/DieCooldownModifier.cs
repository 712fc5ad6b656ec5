/*
 * Changes deck cooldowns when its entity dies, reading properties named
 * "cooldown_modifier_die_...".
 */
using UnityEngine;

namespace Game
{
    public class DieCooldownModifier : CooldownModifier, IDie
    {
        void IDie.OnDead()
        {
            UpdateCooldown();
        }

        protected override string GetCooldownModifierName()
        {
            return "die";
        }
    }
}
