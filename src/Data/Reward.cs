/*
 * Serializable reward type with no fields and an empty constructor.
 */
namespace Data {
    [System.Serializable]
    public class Reward
    {
        public Reward()
        {
            
        }
    }
}
