/*
 * Bit flags for field cells that can be combined; for example, Deploy|Empty is 5.
 */
namespace Game {
    [System.Flags]
    public enum FieldConstraint {
        None = 0,
        Deploy = 1,
        Extra = 2,
        Empty = 4,
        No = 8
    }
}
