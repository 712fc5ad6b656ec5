/*
 * Defines event payload types for area effects and four area modifiers. Each modifier turns the
 * base class's begin, apply and end callbacks into calls on the Events helper; every callback
 * receives lists of the entities that entered, stayed in or left the area. Rewind, Halver and Fog
 * keep their own list of the entities currently inside: they add entrants and drop leavers, so the
 * end callback can still reach everyone tracked. Rewind and Morph read their tuning from the spawn
 * definition in OnAfterSpawn, which must run before the first modifier callback. Morph acts only
 * on entry and keeps no list.
 */
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace Game
{
    /// <summary>
    /// Each payload passes null for the EventSystem to BaseEventData, so it is bound to no event
    /// system instance; the classes below follow the same pattern.
    /// </summary>
    public class RewindEventData : BaseEventData
    {
        public RewindEventData() : base(null) { }
        public RewindAreaModifier sender { get; set; }
        public Entity receiver { get; set; }
        public float time { get; set; }
    }

    public class HalverEventData : BaseEventData
    {
        public HalverEventData() : base(null) { }
        public HalverAreaModifier target { get; set; }
    }

    public class ModifierEventData : BaseEventData
    {
        public ModifierEventData() : base(null) { }
        public AreaModifier sender { get; set; }
    }

    public class EqualizeHullEventData : BaseEventData
    {
        public EqualizeHullEventData() : base(null) { }
        public float hp { get; set; }
        public bool relative { get; set; }
    }

    public class HealEventData : BaseEventData
    {
        public HealEventData() : base(null) { }
        public float amount { get; set; }
        public HealAreaModifier sender { get; set; }
    }

    public class ProtectEventData : BaseEventData
    {
        public ProtectEventData() : base(null) { }
        public ProtectAreaModifier sender { get; set; }
        public Entity receiver { get; set; }
        public float time { get; set; }
    }

    public class FreezeEventData : BaseEventData
    {
        public FreezeEventData() : base(null) { }
        public FreezeAreaModifier sender { get; set; }
    }

    public class MorphEventData : BaseEventData
    {
        public MorphEventData() : base(null) { }
        public int troopId { get; set; }
    }

    public class FogEventData : BaseEventData
    {
        public FogEventData() : base(null) { }
        public FogAreaModifier sender { get; set; }
    }

    public class RewindAreaModifier : AreaModifier
    {
        float m_Time;
        /// <summary>
        /// Entities inside the area that have received RewindBegin and not yet RewindEnd.
        /// </summary>
        List<Entity> m_Affected = new List<Entity>();

        protected override IEnumerable<Data.PropertyDefinition> ExportAdditionalProperties()
        {
            return new Data.PropertyDefinition[] {
                new Data.PropertyDefinition("area_rewind_time", Data.PropertyValueType.Float)
            };
        }

        public float time { get { return m_Time; } }

        protected override void OnAfterSpawn(SpawnEventData data)
        {
            var def = data.definition;
            var db = GameManager.instance.database;
            var attr = db.GetUpgradeAttributes(m_Entity);
            m_Time = def.GetProperty("area_rewind_time").floatValue;
            // The upgrade attribute scales with the entity level and is added to the base value,
            // e.g. base 3, attribute 0.5 and level 4 give 3 + 0.5 * 4 = 5.
            m_Time += attr.GetAttribute("area_rewind_time") * m_Entity.level;
        }

        protected override void OnModifierBegin(List<Entity> enter, List<Entity> stay, List<Entity> exit)
        {
            Apply(enter, stay, exit);
        }

        protected override void OnModifierApply(List<Entity> enter, List<Entity> stay, List<Entity> exit)
        {
            Apply(enter, stay, exit);
        }

        protected override void OnModifierEnd(List<Entity> enter, List<Entity> stay, List<Entity> exit)
        {
            End(enter, stay, exit);
        }

        /// <summary>
        /// Order matters: entrants get RewindBegin and are tracked, leavers get RewindEnd and are
        /// dropped, then every tracked entity gets RewindApply. An entity entering in this call
        /// therefore receives Begin and Apply in the same pass. The stay list is not read;
        /// membership comes from m_Affected.
        /// </summary>
        void Apply(List<Entity> enter, List<Entity> stay, List<Entity> exit)
        {
            foreach(var i in enter)
            {
                Events.RewindBegin(i, m_Time, this);
                m_Affected.Add(i);
            }

            foreach(var i in exit)
            {
                Events.RewindEnd(i, m_Time, this);
                m_Affected.Remove(i);
            }

            foreach(var i in m_Affected)
            {
                // Skips entries whose Unity object has been destroyed while still in the list;
                // they are not removed here.
                if (!i) continue;
                Events.RewindApply(i, m_Time, this);
            }

            // The modifier's own entity also receives RewindApply on every call, whether or not it
            // is inside the area.
            Events.RewindApply(m_Entity, m_Time, this);
        }

        /// <summary>
        /// Ends the effect for everyone still tracked, ignoring the lists passed in, then empties
        /// the list so a later begin starts fresh.
        /// </summary>
        void End(List<Entity> enter, List<Entity> stay, List<Entity> exit)
        {
            foreach(var i in m_Affected)
            {
                if (!i) continue;
                Events.RewindEnd(i, m_Time, this);
            }
            m_Affected.Clear();
        }
    }

    public class HalverAreaModifier : AreaModifier
    {
        /// <summary>
        /// Entities inside the area; Fetch fills it and only End empties it.
        /// </summary>
        List<Entity> m_Affected = new List<Entity>();

        /// <summary>
        /// Begin only records the entrants and sends no Halver event; the first one goes out on the
        /// next apply callback.
        /// </summary>
        protected override void OnModifierBegin(List<Entity> enter, List<Entity> stay, List<Entity> exit)
        {
            Fetch(enter, stay, exit);
        }

        protected override void OnModifierApply(List<Entity> enter, List<Entity> stay, List<Entity> exit)
        {
            Fetch(enter, stay, exit);
            Apply();
        }

        protected override void OnModifierEnd(List<Entity> enter, List<Entity> stay, List<Entity> exit)
        {
            End();
        }

        void Fetch(List<Entity> enter, List<Entity> stay, List<Entity> exit)
        {
            foreach(var i in enter)
                m_Affected.Add(i);
            foreach (var i in exit)
                m_Affected.Remove(i);
        }

        void Apply()
        {
            foreach(var i in m_Affected)
            {
                if (!i) continue;
                Events.Halver(i, this);
            }
        }

        /// <summary>
        /// Clears the list without sending any event to the tracked entities.
        /// </summary>
        void End()
        {
            m_Affected.Clear();
        }
    }

    public class MorphAreaModifier : AreaModifier
    {
        int m_MorphId;

        protected override IEnumerable<Data.PropertyDefinition> ExportAdditionalProperties()
        {
            return new Data.PropertyDefinition[]
            {
                new Data.PropertyDefinition("area_morph_id", Data.PropertyValueType.Int)
            };
        }

        public int morphId { get { return m_MorphId;} }

        protected override void OnAfterSpawn(SpawnEventData data)
        {
            var def = data.definition;
            m_MorphId = def.GetProperty("area_morph_id").intValue;
        }

        /// <summary>
        /// Each entering entity is sent Morph with the id read at spawn; stayers and leavers are
        /// ignored, and nothing is undone on end.
        /// </summary>
        protected override void OnModifierBegin(List<Entity> enter, List<Entity> stay, List<Entity> exit)
        {
            foreach (var i in enter)
            {
                Events.Morph(i, m_MorphId);
            }
        }
    }

    public class FogAreaModifier : AreaModifier
    {
        /// <summary>
        /// Entities that have received FogBegin and not yet FogEnd.
        /// </summary>
        List<Entity> m_Hidden = new List<Entity>();

        protected override void OnModifierBegin(List<Entity> enter, List<Entity> stay, List<Entity> exit)
        {
            Apply(enter, stay, exit);
        }

        protected override void OnModifierApply(List<Entity> enter, List<Entity> stay, List<Entity> exit)
        {
            Apply(enter, stay, exit);
        }

        protected override void OnModifierEnd(List<Entity> enter, List<Entity> stay, List<Entity> exit)
        {
            End(enter, stay, exit);
        }

        /// <summary>
        /// Only transitions produce events: entrants get FogBegin, leavers get FogEnd, and entities
        /// that stay get nothing further.
        /// </summary>
        void Apply(List<Entity> enter, List<Entity> stay, List<Entity> exit)
        {
            foreach (var i in enter)
            {
                Events.FogBegin(i, this);
                m_Hidden.Add(i);
            }

            foreach (var i in exit)
            {
                Events.FogEnd(i, this);
                m_Hidden.Remove(i);
            }
        }

        /// <summary>
        /// Sends FogEnd to each tracked entity that still exists, then clears the list.
        /// </summary>
        void End(List<Entity> enter, List<Entity> stay, List<Entity> exit)
        {
            foreach (var i in m_Hidden)
            {
                if(i) Events.FogEnd(i, this);
            }
            m_Hidden.Clear();
        }
    }
}
