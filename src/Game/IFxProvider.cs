/*
 * Exposes the effect GameObject instance that the implementer holds.
 */
using UnityEngine;

namespace Game {
    public interface IFxProvider {
        GameObject fxInstance { get; }
    }
}
