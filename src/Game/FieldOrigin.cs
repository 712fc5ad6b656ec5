/*
 * Which edge a field starts from: Bottom 0, Top 1.
 */
namespace Game {
    public enum FieldOrigin {
        Bottom,
        Top
    }
}
