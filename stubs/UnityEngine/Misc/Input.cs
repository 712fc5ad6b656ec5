// Stand-in for UnityEngine.Input and KeyCode: no keyboard, touch or motion device; a key is only released for a frame
// by Engine.ReleaseKey.
namespace UnityEngine
{
    public enum KeyCode
    {
        Tab = 9,
        Return = 13,
        Escape = 27,
        Alpha1 = 49,
        Alpha2 = 50,
    }

    public static class Input
    {
        internal static KeyCode? s_KeyUp;

        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 acceleration { get { return Vector3.zero; } }

        public static bool GetKeyDown(KeyCode key) { return false; }
        public static bool GetKeyDown(string name) { return false; }
        public static bool GetKeyUp(KeyCode key) { return s_KeyUp == key; }
    }
}
