using System;
using Game;
using UnityEngine;

namespace Data
{
    /// <summary>
    /// A field card held by the player or a deck: its level (counted from 0), the units collected
    /// towards the next level and, in battle, its cooldown. Cards sort by rarity, then id.
    /// </summary>
    [Serializable]
    public class Card : IComparable<Card>
    {
        #region Attributes
        [SerializeField] private int m_Id;
        [SerializeField] private int m_Level;
        [SerializeField] private int m_Units;
        [SerializeField] private bool m_Unlocked;

        private CardDefinition m_Definition;
        private float m_CurrentTime;
        private float m_WeeklyEventCooldownBoost = 1f;
        #endregion

        private Card() { }

        #region Properties
        public int id { get { return m_Id; } }
        public int level { get { return m_Level; } }
        public int unitsForLvlUp { get { return m_Units; } }
        public bool unlocked { get { return m_Unlocked; } set { m_Unlocked = value; } }

        /// <summary>
        /// Looked up by id in the game database when none was assigned, e.g. for deck cards stored
        /// in the database asset.
        /// </summary>
        public CardDefinition definition
        {
            get
            {
                if (m_Definition == null)
                    m_Definition = database.GetCardDefinition(m_Id);
                return m_Definition;
            }
        }

        /// <summary>
        /// The cooldown in seconds: the "cost" property plus its upgrade per level.
        /// </summary>
        public float time
        {
            get
            {
                DataProperty cost = definition.GetProperty("cost");
                if (cost == null)
                    return 0f;
                return cost.floatValue + database.GetUpgradesAttributesFromACard(m_Id).GetAttribute("cost") * m_Level;
            }
        }

        public float buffedTime { get { return time * m_WeeklyEventCooldownBoost; } }
        public float currentTime { get { return m_CurrentTime; } }
        public float normalizedTime { get { float t = buffedTime; return t > 0f ? Mathf.Clamp01(m_CurrentTime / t) : 1f; } }
        public bool ready { get { return m_CurrentTime >= buffedTime; } }

        private static Database database { get { return DataManager.Instance.gameDatabase; } }
        #endregion

        #region Methods
        public static Card CreateACard(int id)
        {
            return new Card() { m_Id = id };
        }

        public void AssignDefinition(CardDefinition definition)
        {
            m_Definition = definition;
        }

        public void SetDefinition(CardDefinition definition)
        {
            m_Definition = definition;
        }

        public void InitWithCardData(CardData data)
        {
            m_Level = data.cardLvl;
            m_Units = data.unitsForLvlUp;
            m_Unlocked = data.unlocked;
        }

        /// <summary>
        /// The "type" property, or -1 when the definition has none.
        /// </summary>
        public int GetCardType()
        {
            DataProperty type = definition.GetProperty("type");
            return type != null ? type.intValue : -1;
        }

        public int CompareTo(Card other)
        {
            if (other == null)
                return -1;
            int cmp = ((int)definition.rarity).CompareTo((int)other.definition.rarity);
            return cmp != 0 ? cmp : m_Id.CompareTo(other.m_Id);
        }
        #endregion

        #region Level and units
        /// <summary>
        /// Units needed to go from the current level to the next, from the rarity's table.
        /// </summary>
        public int GetUnitsForLvlUp()
        {
            return database.GetUnitsNeededForLvlUp(definition.rarity, m_Level);
        }

        public bool MaxLevelReached()
        {
            return m_Level >= database.GetMaxCardLvl(definition.rarity);
        }

        public bool EnoughUnitsForLvlUp()
        {
            return !MaxLevelReached() && m_Units >= GetUnitsForLvlUp();
        }

        /// <summary>
        /// Levels up only with enough units, and spends them; nothing happens otherwise.
        /// </summary>
        public void IncrementCardLevel()
        {
            if (!EnoughUnitsForLvlUp())
                return;
            m_Units -= GetUnitsForLvlUp();
            m_Level++;
        }

        public void DecrementCardLevel()
        {
            if (m_Level > 0)
                m_Level--;
        }

        public void ForceLevel(int level)
        {
            m_Level = level;
        }

        /// <summary>
        /// Gives the card exactly the units its next level needs.
        /// </summary>
        public void ForceCardUnits()
        {
            m_Units = GetUnitsForLvlUp();
        }

        public void SetUnitsForLvlUp(int units)
        {
            m_Units = units;
        }

        public void UpdateCardUnits(int amount)
        {
            m_Units = Mathf.Max(0, m_Units + amount);
        }

        /// <summary>
        /// Collected units as a share of those needed; above 1 when the card can level up.
        /// </summary>
        public float GetCardLvlCoef()
        {
            return GetIncrementCoef(m_Units);
        }

        public float GetIncrementCoef(int amount)
        {
            int needed = GetUnitsForLvlUp();
            return needed > 0 ? (float)amount / needed : 1f;
        }

        public int GetCurrentLvlUpperLimit()
        {
            return GetUnitsForLvlUp();
        }

        /// <summary>
        /// "collected/needed", e.g. "3/10".
        /// </summary>
        public string GetCardLvlProgression()
        {
            return m_Units + "/" + GetUnitsForLvlUp();
        }
        #endregion

        #region Cooldown
        /// <summary>
        /// Starts the battle with the cooldown running from 0 and no weekly event boost.
        /// </summary>
        public void Init(Player player)
        {
            m_CurrentTime = 0f;
            m_WeeklyEventCooldownBoost = 1f;
        }

        /// <summary>
        /// Runs the cooldown at the player's boost speed; it stops once the card is ready.
        /// </summary>
        public void Update()
        {
            m_CurrentTime = Mathf.Min(m_CurrentTime + Time.deltaTime * PlayerManager.Instance.cooldownBoost, buffedTime);
        }

        /// <summary>
        /// Moves the cooldown by amount seconds: forward when positive, back (below 0 too) when
        /// negative.
        /// </summary>
        public void UpdateCooldown(float amount)
        {
            m_CurrentTime = Mathf.Min(m_CurrentTime + amount, buffedTime);
        }

        /// <summary>
        /// Scales the cooldown: 1 keeps it, 0.8 makes it 20% shorter.
        /// </summary>
        public void ModifyWeeklyEventCooldownBoost(float amount)
        {
            m_WeeklyEventCooldownBoost *= amount;
        }

        public void MarkReady()
        {
            m_CurrentTime = buffedTime;
        }

        /// <summary>
        /// A card deploys once ready, or within the card views' time-left threshold of it (GameArea then
        /// delays the spawn by the cooldown left); the cooldown then starts over.
        /// </summary>
        public bool Deploy()
        {
            if (!ready && normalizedTime < 1f - Core.Singleton<Interface.CardViewManager>.instance.timeLeftThreshold)
                return false;
            m_CurrentTime = 0f;
            return true;
        }
        #endregion
    }
}
