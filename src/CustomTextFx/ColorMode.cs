/*
 * Color modes numbered by position: Override 0, Additive 1, Multiply 2.
 */
namespace CustomTextFx
{
	public enum ColorMode {
        Override,
        Additive,
        Multiply,
    }
}
