/*
 * Distance units in implicit order: Pixels 0, Centimeters 1, Inches 2.
 */
namespace Core {
	public enum DistanceUnit {
		Pixels,
		Centimeters,
		Inches
	}
}
