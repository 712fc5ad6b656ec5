/*
 * Source of buffs: a buff time plus named values, with the names listed by GetBuffProperties.
 */
using System.Collections.Generic;

namespace Game {
    public interface IBuffProvider {
        float buffTime { get; }
        float GetBuff(string name);
        IEnumerable<string> GetBuffProperties();
    }
}
