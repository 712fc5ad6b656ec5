/*
 * Persistence choices held in a 16-bit short: Latest 0, Highest 1, Lowest 2.
 */
namespace CloudOnce {
	public enum PersistenceType : short {
		Latest = 0,
		Highest = 1,
		Lowest = 2
	}
}
