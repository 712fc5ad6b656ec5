// Stand-in for the namespaces src imports and uses no type of: one type each of UnityEngine.Events, .Rendering, .AI and .Serialization.
using System;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0 }
}

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete = 0 }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}
