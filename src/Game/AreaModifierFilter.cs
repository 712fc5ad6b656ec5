/*
 * Ranking step for AreaModifier: ApplyFilter runs the overridable Filter, which here returns its
 * input unchanged, and then keeps only the first m_Amount results when m_Amount is positive.
 */
using System.Linq;
using Data;

namespace Game
{
  public class AreaModifierFilter : UnityEngine.MonoBehaviour, IDataBind
  {
    /// <summary>
    /// Sort direction read by subclasses.
    /// </summary>
    [UnityEngine.SerializeField]
    protected bool m_Descendent;

    [UnityEngine.SerializeField]
    protected int m_Amount;

    System.Collections.Generic.IEnumerable<PropertyDefinition> IDataBind.ExportProperties()
    {
      return ExportAdditionalProperties();
    }

    protected virtual System.Collections.Generic.IEnumerable<PropertyDefinition> ExportAdditionalProperties()
    {
      yield break;
    }

    protected virtual System.Collections.Generic.IEnumerable<Entity> Filter(System.Collections.Generic.IEnumerable<Entity> entities)
    {
      return entities;
    }

    public System.Collections.Generic.IEnumerable<Entity> ApplyFilter(System.Collections.Generic.IEnumerable<Entity> entities)
    {
      var results = Filter(entities);
      // An amount of zero or less sets no limit.
      var prunned = m_Amount > 0 ? results.Take(m_Amount) : results;

      return prunned;
    }
  }
}
