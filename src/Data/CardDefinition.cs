namespace Data
{
    /// <summary>
    /// A field card's definition; its entities load from Resources/Entities/Default.
    /// </summary>
    [System.Serializable]
    public class CardDefinition : PropertyProvider
    {
    }
}
