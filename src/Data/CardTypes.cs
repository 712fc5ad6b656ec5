namespace Data
{
    /// <summary>
    /// Values of a card definition's "type" property. Three sets of names share the four values:
    /// the deck roles, the combat styles and the range renders.
    /// </summary>
    public enum CardType
    {
        ThreeLaner = 0,
        Laner = 1,
        Titan = 2,
        Instant = 3,

        Aggressive = 0,
        Defensive = 1,
        Ranged = 2,
        Support = 3,

        OFFENSIVE = 0,
        TURRET = 1,
        FIELD = 2,
    }

    /// <summary>
    /// Deck slots: a "type" 1 card goes to slot 0, type 0 to 1, type 3 to 2 and type 2 to 3.
    /// </summary>
    public enum CardPosition
    {
        Laner = 0,
        ThreeLaner = 1,
        Instant = 2,
        Artifact = 3,
    }

    /// <summary>
    /// Morphology sprite indexes; 0 to 3 belong to the card types, so these follow them.
    /// </summary>
    public enum CardMorphology
    {
        Frigate = 4,
        Turret = 5,
    }

    /// <summary>
    /// The "type" property seen as the enemy preview slots.
    /// </summary>
    public enum SlotType
    {
        Attack = 0,
        Defense = 1,
        Special = 2,
        SoulFire = 3,
    }

    /// <summary>
    /// Values of the "area_target" property.
    /// </summary>
    public enum TargetType
    {
        ALLY = 0,
        ENEMY = 1,
        ALLY_AND_ENEMIES = 2,
    }

    /// <summary>
    /// Ids of MenuManager.ShowStatusBarTooltip.
    /// </summary>
    public enum TooltipsType
    {
        FreeCrates = 7,
    }

    public static class FieldCardData
    {
        /// <summary>
        /// The collection's four tabs, valued as the "type" property.
        /// </summary>
        public enum FieldCardTypes
        {
            INFANTRY = 0,
            SOLDIER = 1,
            TANK = 2,
            ARTILLERY = 3,
        }
    }
}
