using System;
using UnityEngine;

namespace Interface
{
    /// <summary>
    /// A sprite looked up by name in inspector arrays, such as the upgrade attribute icons.
    /// </summary>
    [Serializable]
    public class NamedImage
    {
        public string name;
        public Sprite image;
    }
}
