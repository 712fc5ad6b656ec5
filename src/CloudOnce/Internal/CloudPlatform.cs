/*
 * Lists the cloud platforms; NotSupported comes first and has the value zero.
 */
namespace CloudOnce.Internal {
	public enum CloudPlatform {
		NotSupported,
		iOS,
		GooglePlay,
		Amazon
	}
}
